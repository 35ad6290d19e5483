/*
 * Supplement entity with benefit, dose and timing text, optional rating and a category given as id
 * and navigation object. SupplementCategory is an id-name pair; UserSupplement adds nothing to
 * BaseDynamic.
 */
using Fitness.Shared.Database.Sqlite;
using Newtonsoft.Json;

namespace Fitness.Shared.Database.Model
{
    public class Supplement : BaseDynamic
    {
   
        public string Benefits { get; set; }
        public string CommonDose { get; set; }
        public string UsageTiming { get; set; }
        public int? Rating { get; set; }
        public int? SupplementCategoryId { get; set; }
        public virtual SupplementCategory SupplementCategory { get; set; }



    }
    public class SupplementCategory
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    public class UserSupplement : BaseDynamic
    {

    }
}
