/*
 * Adds level and gender, each kept as text plus a numeric id derived from that text on read.
 */
using Akavache.Sqlite3.Internal;
using Fitness.Shared.Resx;

namespace Fitness.Shared.Database.Model.Shared
{
    public class BaseProps : BaseDynamic
    {
        /// <summary>
        /// 1-beginners level
        /// 2-intermediats
        /// 3-advanced
        /// </summary>
        public int LevelId { get { if (levelId == 0 && level != null && level != AppRes.AllLevels) { if (level == AppRes.Beginner) { levelId = 1; } else if (level == AppRes.Intermediate) { levelId = 2; } else if (level == AppRes.Advanced) { levelId = 3; } else { levelId = 0; } } return levelId; } set { levelId = value; } }
        /// <summary>
        /// Zero means the id has not been derived yet. LevelId maps the AppRes Beginner,
        /// Intermediate and Advanced strings to 1, 2 and 3 and caches the result, and any other
        /// text stays 0.
        /// </summary>
        private int levelId;

        [MaxLength(50)]
        public string level { get; set; } = "Beginner";

        public string gender { get; set; }
        /// <summary>
        /// Same scheme as the level: "man" gives 1, "woman" gives 2, and anything else gives 0.
        /// </summary>
        public int GenderId { get { if (genderId == 0 && gender != null) { if (gender == "man") { genderId = 1; } else if (gender == "woman") { genderId = 2; } else { genderId = 0; } } return genderId; } set { genderId = value; } }
        private int genderId;
    }
}
