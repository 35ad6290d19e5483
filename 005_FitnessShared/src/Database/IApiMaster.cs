/*
 * Declares async backend calls that return tuples, bools or items; every method takes an optional
 * CancellationToken.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Fitness.Shared.Database
{
    /// <summary>
    /// The app's backend calls, as the shared code reaches them through DependencyService.
    /// </summary>
    public interface IApiMaster
    {
        string Parameter { get; set; }

        /// <summary>
        /// The item comes back paired with a LastModified stamp, of the same type as the
        /// lastModified argument.
        /// </summary>
        Task<(T item, DateTimeOffset? LastModified)> GetItemAsync<T>(string apiFunction, string url = null,
            CancellationToken ct = default(CancellationToken), DateTimeOffset? lastModified = null);

        /// <summary>
        /// Unlike GetItemAsync, the tuple also carries IsModified.
        /// </summary>
        Task<(T item, DateTimeOffset? LastModified, bool IsModified)> GetItemsAsync<T>(string apiFunction, string url = null,
            CancellationToken cancellationToken = default(CancellationToken), DateTimeOffset? lastModified = null);

        /// <summary>
        /// If a caller omits authType and accessToken, a Basic scheme and a fixed token are used.
        /// </summary>
        Task<bool> PostDataAsync<T>(string apiRoute, T body, CancellationToken ct = default(CancellationToken),
            string authType = "Basic", string accessToken = "<basic-auth-token>");

        Task<bool> SyncCoreDataWithAuthAsync<T>(string apiRoute, T body, string accessToken, string verb,
            CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// body defaults to default(T) and isServerless to false, so callers may omit both.
        /// </summary>
        Task<T> CoreDataWithAuthAsync<T>(string apiRoute, string accessToken, string verb, bool isServerless = false,
            T body = default(T), CancellationToken ct = default(CancellationToken));
    }
}
