/*
 * Exercise record stored in the Exercise table, with ids for its category, level, force type and
 * mechanic type, and lists of muscles, equipment, images and gifs. Its category object is fetched
 * from WorkoutDBbase by ExerciseCategoryid on first read and then cached on the instance.
 */
using Akavache.Sqlite3.Internal;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fitness.Shared.Database.Model;
using Newtonsoft.Json;

namespace Fitness.Shared.Database.Model
{
    [Table(nameof(Exercise))]
    public class Exercise : BaseDynamic
    {

        #region Fields
        private bool isFavorite;
        private double rating;
        private int totalUsers;
        private ExerciseCategory exerciseCategory;

        #endregion


        public bool IsCustom { get; set; }
        public string nameEN { get; set; }

        /// <summary>
        /// These three values are left out of JSON, and writes go through the base SetProperty
        /// instead of a plain setter.
        /// </summary>
        [JsonIgnore]
        public bool IsFavorite
        {
            get => isFavorite;
            set => SetProperty(ref isFavorite, value);
        }
        [JsonIgnore]
        public double Rating
        {
            get => rating;
            set => SetProperty(ref rating, value);
        }
        [JsonIgnore]
        public int TotalUsers
        {
            get => totalUsers;
            set => SetProperty(ref totalUsers, value);
        }
        public bool IsCountable { get; set; }
        public int LevelId { get; set; }
        public bool TimeOnly { get; set; }
        public string description { get; set; }

        [Indexed]
        public int ExerciseCategoryid { get; set; }
        public int ForceTypeId { get; set; }
        public int MechanicTypeId { get; set; }
        public int status { get; set; }
        public List<WorkoutExerciseMapping> workoutExerciseMappings { get; set; }

        [JsonIgnore]
        [Ignore]
        public ExerciseCategory ExerciseCategory
        {
            get
            {
                // A cached category skips the database. A null lookup result is not cached, so the
                // next read queries again.
                if(exerciseCategory!=null)
                {
                    return exerciseCategory;
                }

                // The first read blocks the caller on .Result until the async lookup, run on a
                // pool thread, finishes.
                var db = new WorkoutDBbase();
                exerciseCategory = Task.Run(async () =>
                {
                    return await db.GetExerciseCategoryAsync(ExerciseCategoryid);
                }).Result;

                return exerciseCategory;
            }
        }

        public List<Muscle> Muscles { get; set; }
        public List<Muscle> SecondaryMuscles { get; set; }
        public List<Equipment> Equipments { get; set; }
        /// <summary>
        /// These two lists start empty, while Muscles, SecondaryMuscles and Equipments start null.
        /// </summary>
        public List<ExerciseImage> ExerciseImages { get; set; } = new List<ExerciseImage>();
        public List<ExerciseGif> Gifs { get; set; } = new List<ExerciseGif>();
    }

}
