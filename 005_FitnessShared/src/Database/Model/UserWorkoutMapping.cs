/*
 * Join row linking a user to a workout by ids, with navigation properties for both. Its id is an
 * auto-incremented, unique primary key.
 */
namespace Fitness.Shared.Database.Model
{
    using global::Akavache.Sqlite3.Internal;

    /// <summary>
    /// Defines the <see cref="UserWorkoutMapping" />
    /// </summary>
  public   class UserWorkoutMapping 
    {
        [PrimaryKey]
        [AutoIncrement]
        [Unique]
        [NotNull]
        public int id { get; set; }
        public int Userid { get; set; }
        public int Workoutid { get; set; }
        public Workout Workout { get; set; }
        public User User { get; set; }
    }
}
