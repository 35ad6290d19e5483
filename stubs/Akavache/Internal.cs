// Stands in for Akavache.Sqlite3.Internal: the sqlite-net style attributes the app's models carry (inert: objects are stored as JSON) and SQLiteException.
using System;

namespace Akavache.Sqlite3.Internal
{
    public class TableAttribute : Attribute
    {
        public TableAttribute(string name) => Name = name;

        public string Name { get; }
    }

    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string name) => Name = name;

        public string Name { get; }
    }

    public class MaxLengthAttribute : Attribute
    {
        public MaxLengthAttribute(int length) => Value = length;

        public int Value { get; }
    }

    public class PrimaryKeyAttribute : Attribute { }

    public class AutoIncrementAttribute : Attribute { }

    public class IgnoreAttribute : Attribute { }

    public class NotNullAttribute : Attribute { }

    public class IndexedAttribute : Attribute { }

    public class UniqueAttribute : IndexedAttribute { }

    /// <summary>
    /// Holds only a message, while sqlite-net's SQLiteException also carries the SQLite result code
    /// that caused it.
    /// </summary>
    public class SQLiteException : Exception
    {
        internal SQLiteException(string message) : base(message) { }
    }
}
