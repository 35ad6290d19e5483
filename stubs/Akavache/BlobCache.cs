// Stands in for Akavache's BlobCache, IBlobCache and JsonSerializationMixin: the app's cache, kept in a folder named after ApplicationName.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using Akavache.Sqlite3;

namespace Akavache
{
    public static class BlobCache
    {
        public static string ApplicationName { get; set; }

        public static IBlobCache UserAccount { get; set; }

        public static void EnsureInitialized()
        {
            if (UserAccount != null)
                return;
            var data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            var folder = Path.Combine(data, ApplicationName);
            Directory.CreateDirectory(folder);
            UserAccount = new SQLitePersistentBlobCache(Path.Combine(folder, "userblobs.db"));
        }
    }

    public interface IBlobCache : IDisposable
    {
        IObservable<Unit> Flush();
    }

    public static class JsonSerializationMixin
    {
        /// <summary>
        /// Each extension here casts to SQLitePersistentBlobCache, so it throws
        /// InvalidCastException for any other IBlobCache, unlike Akavache, whose mixin works over
        /// any cache.
        /// </summary>
        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value) => ((SQLitePersistentBlobCache)cache).Insert(key, value);

        public static IObservable<T> GetObject<T>(this IBlobCache cache, string key) => ((SQLitePersistentBlobCache)cache).Get<T>(key);

        public static IObservable<IEnumerable<T>> GetAllObjects<T>(this IBlobCache cache) => ((SQLitePersistentBlobCache)cache).GetAll<T>();

        public static IObservable<Unit> InvalidateObject<T>(this IBlobCache cache, string key) => ((SQLitePersistentBlobCache)cache).Invalidate(key);

        public static IObservable<Unit> InvalidateAllObjects<T>(this IBlobCache cache) => ((SQLitePersistentBlobCache)cache).InvalidateAll<T>();
    }
}
