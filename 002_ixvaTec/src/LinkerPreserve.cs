/*
 * Names the Akavache SQLite blob cache type inside a static constructor that throws if it ever
 * runs, and declares a Preserve attribute.
 */
using System;

namespace ixvaTec
{
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
        }
    }

    public class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }

        public PreserveAttribute()
        {
        }
    }
}
