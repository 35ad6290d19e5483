/*
 * Stores typed objects under string keys in Akavache's UserAccount blob cache, and builds a
 * read-through cache over a remote API on top of it. Save and SaveAsync check their input and hand
 * off to Insert, which reports failures and returns false instead of throwing. Reads and deletes
 * also catch every exception and return default, null or false. CacheFromLocal reads the cached
 * value and falls back to CacheFromAzure, which fetches through GetAzureListDataAsync and stores a
 * non-empty result under the same key. The API helpers resolve IApiMaster through
 * DependencyService, set its Parameter before each request, and pass any last-modified time they
 * get back to SyncInfo.
 */
using Akavache;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Components;
using Fitness.Shared.Resx;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using SQLiteRaw = global::Akavache.Sqlite3.Internal;
using System.Reactive.Subjects;

namespace Fitness.Shared.Database.Akavache {
    public class CacheRepository : ICacheRepository {
        protected CacheRepository() {
            // Setup is skipped when UserAccount already exists, so constructing several
            // repositories sets the name and initializes the cache only once.
            if (BlobCache.UserAccount != null)
                return;

            // The name is assigned before EnsureInitialized so the cache is created under it.
            BlobCache.ApplicationName = "ixvaTec";
            BlobCache.EnsureInitialized();
           
        }      
        /// <summary>
        /// A null key or null row returns false without touching the cache; unlike SaveAsync, no
        /// timestamp is changed.
        /// </summary>
        public async Task<bool> Save<T>(T row, string key, bool isUserAccount=true) {
            if (key == null)
                return false;

            if (row == null)
                return false;
            
            return await Insert(row, key, isUserAccount);
        }

        public async Task<bool> SaveAsync<T>(T row, string key, bool isUserAccount = true) where T : class, ITable {
            if (key == null)
                return false;

            if (row == null)
                return false;
            
            // Only these four types get DateModified set to local now before insert; any other
            // ITable row keeps the DateModified it already carries.
            if (typeof(T) == typeof(WorkoutLog) || typeof(T) == typeof(Workout) || typeof(T) == typeof(Model.Program) || typeof(T) == typeof(BodyStats))
                row.DateModified = DateTime.Now;
            
            return await Insert(row, key, isUserAccount);
        }

        /// <summary>
        /// Shared by every Insert call on this instance: once it is nonzero, a later
        /// ArgumentNullException is reported instead of retried.
        /// </summary>
        int attempt;
        async Task<bool> Insert<T>(T row, string key, bool isUserAccount=true) {
            try {
                await BlobCache.UserAccount.InsertObject(key, row);
                return true;
            } catch (SQLiteRaw.SQLiteException ex) {
                // Storage-full is recognised by text in the exception string and shown as a red
                // toast; other SQLite errors return false without a report.
                if (ex.ToString().Contains("database or disk is full")) {
                    NotificationComponent.ShowToast(AppRes.StorageFull, true, "#FF0000");
                }
                return false;
            } catch (ArgumentNullException ex) {
                // An ArgumentNullException is taken as an uninitialized cache: initialize and
                // retry once; the method then returns what the retry returned.
                if (attempt == 0) {
                    BlobCache.ApplicationName = "ixvaTec";
                    BlobCache.EnsureInitialized();
                    attempt++;
                    
                    return await Insert(row, key, isUserAccount);
                } else {
                    ExceptionComponent.Report(ex, key, row);
                    return false;
                }
            } catch (Exception ex) {
                ExceptionComponent.Report(ex, key, row);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null key, a missing key and any other failure all yield default(T); only the last is
        /// reported, so callers cannot tell an absent entry from a failed read.
        /// </summary>
        public async Task<T> Get<T>(string key, bool isUserAccount = true) {
            try {
                if (key == null)
                    return default;

                return await BlobCache.UserAccount.GetObject<T>(key);
            } catch (KeyNotFoundException ) {
                return default;
            } catch (Exception ex) {
                ExceptionComponent.Report(ex, key, typeof(T).ToString());
                return default;
            }
        }

        /// <summary>
        /// Failure yields null rather than an empty sequence, so callers must check for null.
        /// </summary>
        public async Task<IEnumerable<T>> GetAll<T>(bool isUserAccount = true) {
            try {
                return await BlobCache.UserAccount.GetAllObjects<T>();
            } catch (KeyNotFoundException ) {
                return null;
            } catch (Exception ex) {
                ExceptionComponent.Report(ex, "type", typeof(T).ToString());
                return null;
            }
        }

        /// <summary>
        /// A missing key is reported just like other failures, and both return false.
        /// </summary>
        public async Task<bool> Delete<T>(string key, bool isUserAccount = true) {
            try {
                if (key == null)
                    return false;

                await BlobCache.UserAccount.InvalidateObject<T>(key);
                return true;
            } catch (KeyNotFoundException ex) {
                ExceptionComponent.Report(ex, key, default(T));
                return false;
            } catch (Exception ex) {
                ExceptionComponent.Report(ex, key, default(T));
                return false;
            }
        }

        /// <summary>
        /// Invalidates every entry stored as type T; any failure is reported under the type name.
        /// </summary>
        public async Task<bool> DeleteAll<T>(bool isUserAccount = true) {
            try {
                await BlobCache.UserAccount.InvalidateAllObjects<T>();
                return true;
            } catch (KeyNotFoundException ex) {
                ExceptionComponent.Report<string>(ex, typeof(T).ToString(), null);
                return false;
            } catch (Exception ex) {
                ExceptionComponent.Report<string>(ex, typeof(T).ToString(), null);
                return false;
            }
        }

        /** Core Caching functions */
        protected async Task<T> CacheFromLocal<T>(string key, string action, string param = null) {
            if (key == null)
                return default;

            // Example: a cached non-empty List<T> is returned directly, while a cached empty list
            // or a cache miss falls through to the API fetch below.
            T result = await Get<T>(key, false);
            if (result != null) {
                // A T that is a collection is returned only when it is not empty; otherwise
                // the value is refreshed from the API.
                if (result is System.Collections.ICollection) {
                    if (result is System.Collections.ICollection lstValue && lstValue?.Count > 0) {
                        return result;
                    }
                } else {
                    return result;
                }
            }

            // No last-modified value is passed, so the API is asked without one.
            return await CacheFromAzure<T>(key, action, default, param);
        }

        /// <summary>
        /// A null response or an empty collection is neither stored nor returned: the method gives
        /// default(T) and leaves any existing cached entry in place.
        /// </summary>
        protected async Task<T> CacheFromAzure<T>(string key, string action, DateTimeOffset? lastModified = default, string param = null) {
            if (key == null)
                return default;

            T newObj = default;
            T response = await GetAzureListDataAsync<T>(action, param, lastModified);
            if (response == null)
                return newObj;

            if (response is System.Collections.ICollection lstValue && lstValue?.Count <= 0)
                return newObj;

            newObj = (T)response;
            // Save's result is not checked, so newObj is returned even when storing it failed.
            await Save(newObj, key, false);

            return newObj;
        }
                
        /** Core API function */
        protected async Task<T> GetAzureDataAsync<T>(string action, DateTimeOffset? lastModified,
                                                                         string param = null,
                                                                            CancellationToken ct = default) {
            T result;
            // The service is resolved on every call, and param travels on its Parameter property
            // rather than as an argument to GetItemAsync.
            IApiMaster api = DependencyService.Get<IApiMaster>();
            try {
                api.Parameter = param;
                
                (T data, DateTimeOffset? lastModofied) apiResult = await api.GetItemAsync<T>(action, default(string),ct, lastModified);
                
                //SyncInfo
                if (apiResult.lastModofied != null) {
                    // A last-modified time from the server is passed to SyncInfo for type T.
                    await SyncInfo.UpdateAsync<T>(apiResult.lastModofied);
                }

                //Response Data
                result = apiResult.data;
            } catch (Exception ex) {
                // Failures from the request or from the SyncInfo update land here, and the caller
                // gets default(T).
                ExceptionComponent.Report(ex, "action", action);
                result = default;
            }
            return result;
        }

        async Task<T> GetAzureListDataAsync<T>(string action, string param = null,
                                                                DateTimeOffset? lastModified = default) {
            T result;
            IApiMaster api = DependencyService.Get<IApiMaster>();
            try {
                api.Parameter = param;
                
                (T data, DateTimeOffset? lastModified, bool success) response = await api.GetItemsAsync<T>(action, default(string), default, lastModified);
                
                //SyncInfo
                if (response.success && response.lastModified != null) {
                    await SyncInfo.UpdateAsync<T>(response.lastModified);
                }
               
                //Response Data
                result = response.data;
            } catch (Exception ex) {
                ExceptionComponent.Report(ex, "action", action);
                result = default;
            }
            return result;
        }
    }
}
