// Stands in for Akavache.Sqlite3.SQLitePersistentBlobCache: each object is stored as JSON under its key, with its type name, in a sqlite-net table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;
using SQLite;

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache : IBlobCache
    {
        readonly SQLiteConnection db;

        public SQLitePersistentBlobCache(string databaseFile)
        {
            db = new SQLiteConnection(databaseFile);
            db.CreateTable<CacheElement>();
        }

        // Every write is committed when it is made, so there is nothing left to flush.
        public IObservable<Unit> Flush() => Observable.Return(Unit.Default);

        public void Dispose() => db.Close();

        internal IObservable<Unit> Insert<T>(string key, T value) => Run(() =>
            db.InsertOrReplace(new CacheElement { Key = key, TypeName = typeof(T).FullName, Value = JsonConvert.SerializeObject(value) }));

        internal IObservable<T> Get<T>(string key) => Run(() =>
        {
            var element = db.Find<CacheElement>(key) ?? throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
            return JsonConvert.DeserializeObject<T>(element.Value);
        });

        internal IObservable<IEnumerable<T>> GetAll<T>() => Run(() =>
        {
            var typeName = typeof(T).FullName;
            return (IEnumerable<T>)db.Table<CacheElement>().Where(e => e.TypeName == typeName).ToList()
                .Select(e => JsonConvert.DeserializeObject<T>(e.Value)).ToList();
        });

        internal IObservable<Unit> Invalidate(string key) => Run(() => db.Delete<CacheElement>(key));

        internal IObservable<Unit> InvalidateAll<T>() => Run(() => db.Execute("DELETE FROM CacheElement WHERE TypeName = ?", typeof(T).FullName));

        IObservable<Unit> Run(Func<int> work) => Run(() => { work(); return Unit.Default; });

        /// <summary>
        /// The work runs at once on the calling thread under a lock, and a failure comes back as an
        /// error observable; Akavache instead runs cache work off the calling thread.
        /// </summary>
        IObservable<TResult> Run<TResult>(Func<TResult> work)
        {
            try
            {
                lock (db)
                    return Observable.Return(work());
            }
            catch (global::SQLite.SQLiteException ex)
            {
                return Observable.Throw<TResult>(new Internal.SQLiteException(ex.Message));
            }
            catch (Exception ex)
            {
                return Observable.Throw<TResult>(ex);
            }
        }

        class CacheElement
        {
            [PrimaryKey]
            public string Key { get; set; }

            [Indexed]
            public string TypeName { get; set; }

            public string Value { get; set; }
        }
    }
}
