namespace Fitness.Shared.Models.Watch
{
    /// <summary>
    /// Property names are single letters; the meaning of each is noted beside it.
    /// </summary>
    public class Exercise
    {
        public int d { get; set; } // display order
        public int i { get; set; } // id
        public string n { get; set; } // name
        public string s { get; set; } // sets reps weight
        public bool c { get; set; } // has completed watch timer
    }
}
