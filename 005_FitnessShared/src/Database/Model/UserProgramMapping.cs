/*
 * Links a user to a program by ids, with an auto-incremented primary key and navigation objects
 * for both.
 */
using Newtonsoft.Json;
using Akavache.Sqlite3.Internal;

namespace Fitness.Shared.Database.Model
{
    public class UserProgramMapping
    {
        [PrimaryKey, AutoIncrement, Unique, NotNull]
        public int id { get; set; }
        public int Userid { get; set; }
        public int Programid { get; set; }
        public Program Program { get; set; }
        public User User { get; set; }
    }

}
