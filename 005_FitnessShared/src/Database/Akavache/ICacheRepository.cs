/*
 * Declares an async cache keyed by type and string key: save, read one or all, and delete one or
 * all. Every member takes an isUserAccount flag that defaults to true, and SaveAsync accepts only
 * classes implementing ITable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Fitness.Shared.Database.Model;

namespace Fitness.Shared.Database.Akavache
{
    public interface ICacheRepository
    {
        Task<bool> Save<T>(T row, string key, bool isUserAccount = true);
        Task<bool> SaveAsync<T>(T row, string key, bool isUserAccount = true) where T : class, ITable;
        Task<T> Get<T>(string key, bool isUserAccount = true);
        Task<IEnumerable<T>> GetAll<T>(bool isUserAccount = true);
        Task<bool> Delete<T>(string key, bool isUserAccount = true);
        Task<bool> DeleteAll<T>(bool isUserAccount = true);
    }
}
