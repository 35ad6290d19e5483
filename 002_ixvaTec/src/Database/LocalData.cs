/*
 * Looks up the rating for one exercise in a list of ratings cached locally under a fixed key.
 */
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ixvaTec.Database
{
    public class LocalData
    {
        public static async Task<EntityRating> GetExerciseRating(int exerciseId)
        {
            var db = new AkavacheDB();
            var list = await db.Get<List<EntityRating>>("UserExercisesRated", true);

            // Returns null when nothing is cached or when no rating matches the id.
            return list?.Where(r => r.EntityId == exerciseId).FirstOrDefault();
        }
    }
}
