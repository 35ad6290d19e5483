using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Helpers;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using ixvaTec.Authentication;
using ixvaTec.Models.Sync;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;

namespace ixvaTec.Database.Azure
{
    public static class SyncService
    {
        /// <summary>
        /// Checks the license information asynchronously.
        /// This method sends user license information to a remote API to validate whether the user has a valid license for the app.
        /// It first checks the device platform and appends this information in the request.
        /// </summary>
        /// <param name="licenseTypeId">The license type identifier.</param>
        /// <param name="isNewExpires">Indicates whether the license is a new one that does not expire.</param>
        /// <returns>A boolean indicating whether the license check was successful.</returns>
        public static async Task<bool> CheckLicenseInformationAsync(int licenseTypeId, bool isNewExpires = false)
        {
            bool success = false;
            try
            {
                // Check if the device is online
                bool isConnected = Settings.IsOnline();
                if (isConnected)
                {
                    // Verify if the user exists
                    isConnected = await FireBaseAuthService.VerifyIfUserExist();
                }
                if (isConnected)
                {
                    // Verify if the user exists
                    isConnected = await FireBaseAuthService.VerifyIfUserExist();
                    // Success requires being online and having a verified user.
                    success = isConnected;
                }

                if (success)
                {
                    int platformId = 0;

                    // Determine the platform ID
                    switch (Device.RuntimePlatform)
                    {
                        case "Android":
                            // The platform id depends on the store and device flags. Platforms not
                            // listed keep 0.
                            platformId = Settings.IsAmazonApp ? 3 : 2;
                            break;
                        case "UWP":
                            platformId = Settings.IsXbox ? 6 : 4;
                            break;
                        case "iOS":
                            platformId = 5;
                            break;
                        default:
                            break;
                    }

                    // Create the user license
                    var userLicense = new Fitness.Shared.Database.Model.UserLicense()
                    {
                        AppId = 1,
                        Email = App.CurrentUser.FirebaseAuth.User.Email,
                        Name = App.CurrentUser.FirebaseAuth.User.FirstName,
                        Lastname = App.CurrentUser.FirebaseAuth.User.LastName,
                        IsNeverExpires = isNewExpires,
                        PlatformId = platformId,
                        LicenceTypeId = licenseTypeId,
                        NotificationUserId = App.OneSignalPlayerId,
                        LangCode = Settings.CurrentCultureInfo.TwoLetterISOLanguageName
                    };

                    // Call the API to request a license
                    await RequestLicense("post", userLicense, null);
                }
            }
            catch (Exception ex)
            {
                // Report any exceptions that occur
                ExceptionComponent.Report(ex, nameof(licenseTypeId), licenseTypeId);
            }
            // True even when the license request itself returns null or fails.
            return success;
        }

        /// <summary>
        /// Syncs a user score between local and remote databases asynchronously.
        /// </summary>
        /// <param name="localUserScore">The local user score to be synced.</param>
        /// <param name="param">An optional parameter for the API request.</param>
        /// <returns>A boolean indicating whether the sync was successful.</returns>
        public static async Task<bool> SyncUserScore(UserScore localUserScore, string param = null)
        {
            // Create an instance of the API
            var azureApi = DependencyService.Get<IApiMaster>();
            bool success = false;

            // Check if the device is online
            bool isConnected = Settings.IsOnline();
            if (isConnected)
            {
                // Verify if the user exists
                isConnected = await FireBaseAuthService.VerifyIfUserExist();
            }

            if (isConnected)
            {
                try
                {
                    UserScore serverUserScore;

                    // Get the user score from the remote database
                    serverUserScore = await azureApi.CoreDataWithAuthAsync<UserScore>(
                        apiRoute: param != null
                            ? "UserScore" + param
                            : "UserScores",
                        accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken,
                        verb: "get",
                        isServerless: false,
                        body: localUserScore) ?? null;

                    // If the remote user score exists and is not older than the local one, keep it locally; otherwise send the local one
                    if (serverUserScore != null)
                    {
                        // Server wins when the local score is missing, has no UpdatedAt, or is
                        // strictly older. When the times are equal, the local score is posted.
                        if (localUserScore is null ||
                            localUserScore.UpdatedAt == null ||
                            serverUserScore.UpdatedAt > localUserScore.UpdatedAt)
                        {
                            // Update the local user score with the remote user score
                            using (var db = new AkavacheDB())
                                await db.Save<UserScore>(serverUserScore, "UserScore");
                        }
                        else
                        {
                            // Send the local user score to the remote database
                            await azureApi.CoreDataWithAuthAsync<UserScore>(
                                apiRoute: param != null
                                    ? "UserScore" + param
                                    : "UserScores",
                                accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken,
                                verb: "post",
                                isServerless: false,
                                body: localUserScore);
                        }
                    }
                    else
                    {
                        // Add the local user score to the remote database
                        await azureApi.CoreDataWithAuthAsync<UserScore>(
                            apiRoute: param != null
                                ? "UserScore" + param
                                : "UserScores",
                            accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken,
                            verb: "post",
                            isServerless: false,
                            body: localUserScore);
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    // Report any exceptions that occur
                    ExceptionComponent.Report(ex, nameof(UserScore), localUserScore);
                    success = false;
                }
            }
            else
            {
                // Being offline or having no verified user counts as success. When online, success
                // is true only when the sync completes without error.
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Syncs local caches to Azure.
        /// </summary>
        /// <param name="localCacheObjs">The local cache objects.</param>
        /// <param name="canSync">Indicates if sync is allowed.</param>
        /// <param name="syncAll">Indicates if all objects should be synced.</param>
        /// <param name="isPushOnly">Indicates if only push should be performed.</param>
        /// <param name="isPullOnly">Indicates if only pull should be performed.</param>
        /// <returns>True if the sync was successful, false otherwise.</returns>
        public static async Task<bool> SyncCachesToAzure<T, S>(List<T> localCacheObjs, bool canSync = false, bool syncAll = false, bool isPushOnly = false, bool isPullOnly = false, CancellationToken ct = default(CancellationToken))
        where T : class, ITable
        where S : class, ISync, new()
        {
            var success = false;
            DateTimeOffset? dateTime = null;
            ixvaTecDB db = new ixvaTecDB(true);
            // The route comes from the type name plus "s", so WorkoutLog becomes "WorkoutLogs".
            // Renaming a model class changes the server route.
            var controller = typeof(T).Name + "s";
            try
            {
                var viaAutoSync = await AllowSync(canSync);

                if (!viaAutoSync)
                {
                    return false;
                }

                if (localCacheObjs != null && localCacheObjs.Count > 0)
                {
                    // Get the Sync timestamps from local cache
                    var syncInfo = await db.Get<SyncInfo>("SyncInfo");

                    // Get the datetime to use for Sync
                    dateTime = GetSyncDateTime<T>(syncAll, syncInfo);

                    // PUSH Upload local obj to remote DB
                    success = await PushItemsAsync<T, S>(localCacheObjs, db, dateTime, controller);

                    if (success)
                    {
                        if (syncInfo == null)
                        {
                            syncInfo = new SyncInfo();
                        }

                        // Save the sync datetime to the local cache
                        if (typeof(T) == typeof(WorkoutLog))
                        {
                            // The sync time is stamped only after a successful push and before the
                            // pull. On the next sync, only items modified after this moment, or
                            // not yet on the server, are pushed again.
                            syncInfo.WorkoutLogs = DateTimeOffset.UtcNow;
                        }
                        else if (typeof(T) == typeof(Fitness.Shared.Database.Model.Workout))
                        {
                            syncInfo.Workouts = DateTimeOffset.UtcNow;
                        }
                        else if(typeof(T) == typeof(Fitness.Shared.Database.Model.BodyStats))
                        {
                            syncInfo.Bodystats = DateTimeOffset.UtcNow;
                        }
                        else if (typeof(T) == typeof(Fitness.Shared.Database.Model.Program))
                        {
                            syncInfo.Programs = DateTimeOffset.UtcNow;
                        }
                        // SyncInfo is saved for any type T, but only the four known types get a
                        // new timestamp.
                        await db.Save<SyncInfo>(syncInfo, "SyncInfo");
                    }
                }
                else
                {
                    // With nothing local to push, the push counts as successful so that the pull
                    // can still run.
                    success = true;
                }

                // PULL Get latest from remote DB.
                if (success && !isPushOnly)
                {
                    // With an empty local cache, nothing can be compared, so every row is pulled.
                    if (localCacheObjs == null || localCacheObjs.Count == 0)
                    {
                        // there are no local objects so get everything.
                        syncAll = true;
                    }
                    else
                    {
                        // For an incremental pull, the filter is the newest DateCreated among the
                        // local objects. It is not the stored sync time, so server rows created
                        // before that point but changed later are not pulled by this filter.
                        dateTime = (DateTimeOffset)localCacheObjs.Max(s => s.DateCreated);

                    }
                    success = await PullItemsAsync<T, S>(localCacheObjs, db, dateTime, controller, syncAll, 1, ct);
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "ObjToSync", localCacheObjs);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Determines whether sync is allowed.
        /// </summary>
        /// <param name="canSync">Indicates if the user can sync.</param>
        /// <returns>True if sync is allowed, false otherwise.</returns>
        public static async Task<bool> AllowSync(bool canSync)
        {
            // An explicit canSync of true skips the auto-sync settings. Otherwise CanAutoSync must
            // agree before anything else is checked.
            bool viaAutoSync = !canSync;

            // If user cannot sync, check if they can auto-sync
            if (viaAutoSync)
            {
                viaAutoSync = !await CanAutoSync();
            }

            if (viaAutoSync)
            {
                return false;
            }

            // Check if the device is online
            if (!Settings.IsOnline())
            {
                // Only the offline case shows a toast. The other refusals return false silently.
                NotificationComponent.ShowToast(AppRes.NoInternet, false);
                return false;
            }

            // Verify if the user exists
            if (!await FireBaseAuthService.VerifyIfUserExist())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pulls partial items asynchronously from the remote API and updates the local cache.
        /// </summary>
        /// <param name="localCacheObjs">The list of local cache objects.</param>
        /// <param name="datetime">The datetime filter for pulling items.</param>
        /// <param name="controller">The API controller name.</param>
        /// <param name="pullAll">Indicates whether to pull all items or only the ones modified after the datetime filter.</param>
        /// <param name="pageNo">The page number to pull.</param>
        /// <param name="canSync">Indicates whether the user has sync permission.</param>
        /// <returns>The pulled items, or null if nothing was pulled or the pull failed.</returns>
        public static async Task<List<T>> PullPartialItemsAsync<T, S>(List<T> localCacheObjs, DateTimeOffset? datetime, string controller, bool pullAll = false, int pageNo = 1, bool canSync = false, CancellationToken ct = default(CancellationToken))
        where T : class, ITable
        where S : class, ISync, new()
        {
            var viaAutoSync = await AllowSync(canSync);

            if (!viaAutoSync)
            {
                return null;
            }

            var azureApi = DependencyService.Get<IApiMaster>();
            var db = new ixvaTecDB(false);
            // Uses the same prefix rule as PullItemsAsync. WorkoutLog keeps its name, and other
            // types get "User" in front.
            controller = (typeof(T) == typeof(WorkoutLog) ? "" : "User") + controller;

            try
            {
                // This single page asks for 20 rows, unlike the 10 per page in PullItemsAsync. The
                // since value is DateTimeOffset.ToFileTime(), which counts 100-nanosecond ticks
                // since 1601 UTC.
                var apiRoute = string.Format("{0}/Pull?page={1}&count=20", controller, pageNo) +
                    (!pullAll && datetime != null
                        ? string.Format("&since={0}", datetime.Value.ToFileTime())
                        : "");

                var serverRows = await azureApi.CoreDataWithAuthAsync<List<S>>(
                    apiRoute: apiRoute,
                    accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken,
                    verb: "get",
                    isServerless: false, ct: ct);

                // fill in our local cache on the device for offline use.
                var results = await UpdateLocalCache<T, S>(localCacheObjs, db, serverRows);
                return results;

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }
            return null;
        }

        /// <summary>
        /// Sends deleted data for a specific item or all items for a given class type to the server.
        /// </summary>
        /// <param name="objToSync">The item to be synced, or null if deleteAll is true.</param>
        /// <param name="deleteAll">Whether to sync all items for the given class type or just the specified item.</param>
        /// <returns>True if the operation was successful, otherwise false.</returns>
        public static async Task<bool> SendDeletedData<T, S>(T objToSync, bool deleteAll = false) where T : class, ITable where S : class, ISync, new()
        {
            // Deletions need a Firebase token. Without one nothing is sent and the result is
            // false.
            if (App.CurrentUser == null || App.CurrentUser.FirebaseAuth == null || string.IsNullOrWhiteSpace(App.CurrentUser.FirebaseAuth.FirebaseToken))
            {
                return false;
            }

            var controller = typeof(T).Name + "s";
            var success = false;
            try
            {
                // Call the API Controller Delete function
                var deletedRows = new List<S>();
                var azureApi = DependencyService.Get<IApiMaster>();
                var db = new AkavacheDB();

                // Delete everything
                if (deleteAll)
                {
                    // Retrieve all items of class type S from the local database
                    deletedRows = (await db.GetAll<S>())?.ToList();
                }
                else
                {
                    // A single deletion sends only the key and the deleted flag, without any JSON.
                    var deletedObj = new S()
                    {
                        LogKey = objToSync.Key,
                        Deleted = true
                    };
                    deletedRows.Add(deletedObj);
                }
                // If the object has a non-empty key, delete the server-side data
                if (deletedRows?.Count > 0)
                {
                    foreach (var obj in deletedRows)
                    {
                        // Being offline counts as a failed delete for this item.
                        if (Settings.IsOnline())
                        {
                            success = await azureApi.SyncCoreDataWithAuthAsync<S>(
                                apiRoute: controller + "/" + obj.LogKey,
                                body: obj,
                                accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken,
                                verb: "delete");
                        }
                        else
                        {
                            success = false;
                        }
                        if (!success)
                        {
                            // look it up in cache to see if it still exists.
                            if (!string.IsNullOrWhiteSpace(obj.LogKey) && await db.Get<S>(obj.LogKey) != null)
                            {
                                await db.Save<S>(obj, obj.LogKey);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
                success = false;
            }
            // With several rows, the result reflects only the last one sent.
            return success;
        }

        /// <summary>
        /// Retrieves items of type T from a specified controller endpoint asynchronously.
        /// Optionally filters the items by a provided DateTimeOffset and supports pagination using a page number.
        /// </summary>
        /// <param name="datetime">The DateTimeOffset used to filter the items.</param>
        /// <param name="controller">The controller endpoint to retrieve the items from.</param>
        /// <param name="pageNo">The page number for paginated results. Defaults to 1.</param>
        /// <returns>A Task that resolves with a List of type T retrieved from the specified controller endpoint.</returns>
        public static async Task<List<T>> GetItemsAsync<T, S>(DateTimeOffset? datetime, string controller, int pageNo = 1)
        where T : class, ITable
        where S : class, ISync, new()
        {
            List<T> listOfRows = null;
            var viaAutoSync = await AllowSync(true);

            if (!viaAutoSync)
            {
                return listOfRows;
            }

            var azureApi = DependencyService.Get<IApiMaster>();

            try
            {
                controller = datetime != null
                    ? string.Format("{0}?since={1}&page={2}&count=10", controller, datetime.Value.ToFileTime(), pageNo)
                    : string.Format("{0}?page={1}&count=10", controller, pageNo);

                var serverRows = await azureApi.CoreDataWithAuthAsync<List<S>>(
                    apiRoute: controller,
                    accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken,
                    verb: "get",
                    isServerless: false);

                if (serverRows?.Count > 0)
                {
                    listOfRows = new List<T>();
                    foreach (var remoteRow in serverRows)
                    {
                        try
                        {
                            // A row that cannot be decoded is reported or skipped, and the rest of
                            // the page is still processed.
                            var remoteobj = JsonComponent.DeserializeObject<T>(remoteRow.JsonData);
                            if (remoteobj == null)
                            {
                                continue;
                            }
                            remoteobj.Owner = remoteRow.UserName;
                            remoteobj.LangCode = remoteRow.LangCode;
                            listOfRows.Add(remoteobj);
                        }
                        catch (Exception ex)
                        {
                            ExceptionComponent.Report(ex, "RemoteRow", remoteRow);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }

            // Returns null when sync is refused, the request fails or no rows come back.
            return listOfRows;
        }

        public static async Task<T> GetItemAsync<T>(string route)
        {
            var viaAutoSync = await AllowSync(true);

            if (!viaAutoSync)
            {
                return default(T);
            }

            var azureApi = DependencyService.Get<IApiMaster>();

            try
            {
                // A null route is sent as an empty route.
                route = route ?? "";

                T result = await azureApi.CoreDataWithAuthAsync<T>(
                    apiRoute: route,
                    accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken,
                    verb: "get",
                    isServerless: true);

                return result;

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }

            return default(T);
        }

        public static async Task<bool> PostItemAsync<T>(string route, T postObj)
        {
            var viaAutoSync = await AllowSync(true);

            if (!viaAutoSync)
            {
                return false;
            }

            var azureApi = DependencyService.Get<IApiMaster>();

            try
            {
                // A null route is sent as an empty route.
                route = route ?? "";

                bool result = await azureApi.PostDataAsync(
                    apiRoute: route,
                    body: postObj,
                    authType: "Bearer",
                    accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken);

                return result;

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }

            return false;
        }

        internal static async Task<int?> GetTotalCount(string controller)
        {
            var azureApi = DependencyService.Get<IApiMaster>();
            
            try
            {
                // Asks the "<controller>/count" route. The result is null when the request fails.
                controller = controller + "/count";
                
                var total = await azureApi.CoreDataWithAuthAsync<int?>(
                    controller, 
                    accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken, 
                    verb: "get");

                return total;
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }

            return null;
        }


        /// <summary>
        /// Asynchronously pulls items of type T from a remote server via an API and updates the local cache with the pulled items.
        /// </summary>
        /// <param name="localCacheObjs">List of items of type T currently stored in local cache</param>
        /// <param name="db">Database instance of ixvaTecDB for saving data to local cache</param>
        /// <param name="datetime">DateTimeOffset that specifies the point in time at which pulled items should be compared to local cache</param>
        /// <param name="controller">String representing the API endpoint to pull data from</param>
        /// <param name="pullAll">If true, pull all items from the remote server. If false, only pull new items since last pull.</param>
        /// <param name="pageNo">Integer representing the current page number of the pulled data, used for paginated APIs</param>
        /// <returns>A Task with a boolean indicating if the pull was successful or not</returns>
        private static async Task<bool> PullItemsAsync<T, S>(List<T> localCacheObjs, ixvaTecDB db, DateTimeOffset? datetime, string controller, bool pullAll = false, int pageNo = 1, CancellationToken ct = default(CancellationToken))
        where T : class, ITable
        where S : class, ISync, new()
        {
            bool success = true;
            var azureApi = DependencyService.Get<IApiMaster>();
            if (db == null)
            {
                db = new ixvaTecDB(false);
            }
            // WorkoutLog uses its controller name as it is. Every other type gets a "User" prefix,
            // so "Workouts" becomes "UserWorkouts".
            controller = (typeof(T) == typeof(WorkoutLog) ? "" : "User") + controller;
            List<S> serverRows = null;
            try
            {
                do
                {
                    try
                    {
                        // Now get any updates from REMOTE_DB
                        var apiRoute = string.Format("{0}/Pull?page={1}&count=10", controller, pageNo) +
                            ((!pullAll && datetime != null)
                                ? string.Format("&since={0}", datetime.Value.ToFileTime())
                                : "");

                        serverRows = await azureApi.CoreDataWithAuthAsync<List<S>>(
                            apiRoute: apiRoute,
                            accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken,
                            verb: "get",
                            isServerless: false, ct: ct);

                        // fill in our local cache on the device for offline use.
                        await UpdateLocalCache<T, S>(localCacheObjs, db, serverRows);
                        // The page number moves on only after the page has been written to the
                        // local cache.
                        pageNo++;
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex);
                        success = false;
                        serverRows = null;
                    }
                } while (serverRows?.Count == 10);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Asynchronously pushes a list of locally changed items to the server to sync with the server items.
        /// </summary>
        /// <typeparam name="T">Type of the item to be synced.</typeparam>
        /// <param name="objToSync">List of items to be synced with the server.</param>
        /// <param name="db">Local database object used to save data locally.</param>
        /// <param name="dateTime">DateTimeOffset object used to filter synced items, only pushing items which were
        /// updated after this date.</param>
        /// <param name="controller">Name of the server-side API controller for the items being synced.</param>
        /// <returns>A Task that represents the asynchronous operation.</returns>
        private static async Task<bool> PushItemsAsync<T, S>(List<T> objToSync, ixvaTecDB db, DateTimeOffset? dateTime, string controller)
        where T : class, ITable
        where S : class, ISync, new()
        {
            var success = false;
            try
            {
                var logsToSave = new List<S>();
                var azureApi = Xamarin.Forms.DependencyService.Get<IApiMaster>();
                if (db == null)
                {
                    db = new ixvaTecDB(false);
                }

                // Don't send items that have not been updated since last Sync
                if (dateTime != null)
                {
                    // Keeps items changed after the last sync and items the server has never
                    // received. When DateModified is null, the lifted comparison is false, so only
                    // IsInRemote decides.
                    objToSync = objToSync.Where(w =>
                    (DateTimeOffset?)w.DateModified > dateTime || !w.IsInRemote).ToList();
                }

                // Send locally changed items to the server.
                if (objToSync?.Count > 0)
                {
                    foreach (var obj in objToSync)
                    {
                        bool objIsShared = false;
                        var serializedObjToSync = JsonComponent.SerializeObject(obj);

                        if (obj is Fitness.Shared.Database.Model.Workout workout)
                        {
                            objIsShared = workout.IsShared;
                        }
                        else if (obj is Fitness.Shared.Database.Model.Program program)
                        {
                            objIsShared = program.IsShared;
                        }

                        // Each item is wrapped as its key, its JSON and its modified time.
                        // IsShared is set only for Workout and Program. All other types send
                        // false.
                        logsToSave.Add(new S
                        {
                            LogKey = obj.Key,
                            JsonData = serializedObjToSync,
                            UpdatedAt = obj.DateModified,
                            IsShared = objIsShared
                        });
                    }

                    if (logsToSave?.Count > 0)
                    {
                        // All changed items go in one batch request. Success depends on that
                        // single call.
                        success = await azureApi.SyncCoreDataWithAuthAsync<List<S>>(controller + "/Push", logsToSave, App.CurrentUser.FirebaseAuth.FirebaseToken, "post");
                    }
                }
                else
                {
                    // Having nothing to push is not a failure, so the caller goes on to pull.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
                success = false;
            }
            return success;
        }


        /// <summary>
        /// Updates the local cache with the latest items from the remote API.
        /// This also checks and updates their Synced status by comparing to remote items.
        /// </summary>
        private static async Task<List<T>> UpdateLocalCache<T, S>(List<T> localCacheObjs, ixvaTecDB db, List<S> remoteRows)
        where T : class, ITable
        where S : class, ISync, new()
        {
            if (remoteRows?.Count > 0)
            {
                var results = new List<T>();
                foreach (var remoteRow in remoteRows)
                {
                    // Rows with empty JSON are skipped and are not added to the results.
                    if (!string.IsNullOrWhiteSpace(remoteRow.JsonData))
                    {
                        // Update the local DB cache
                        try
                        {
                            T cacheEntry = null;
                            var remoteobj = JsonComponent.DeserializeObject<T>(remoteRow.JsonData);
                            if (remoteobj == null)
                            {
                                continue;
                            }
                            // Every decoded row is returned, including those that did not replace
                            // a local copy.
                            results.Add(remoteobj);

                            if (localCacheObjs != null && localCacheObjs.Count > 0)
                            {
                                // Local and remote items are matched by Key.
                                cacheEntry = localCacheObjs.FirstOrDefault(w => w.Key == remoteobj.Key);
                            }

                            // does not exists, or it exists and is older
                            if (cacheEntry == null || (remoteobj.DateModified > cacheEntry.DateModified))
                            {
                                cacheEntry = remoteobj;
                                // Saved rows are marked as present on the server and take owner
                                // and language from the server row.
                                cacheEntry.IsInRemote = true;
                                cacheEntry.Owner = remoteRow.UserName;
                                cacheEntry.LangCode = remoteRow.LangCode;
                                await db.Save(cacheEntry, cacheEntry.Key);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionComponent.Report(ex, nameof(remoteRow.LogKey), remoteRow.LogKey);
                        }
                    }
                }

                // Update all the local Cache's with their remote status.
                if (localCacheObjs?.Count > 0)
                {
                    foreach (var cacheObj in localCacheObjs)
                    {
                        try
                        {
                            // SingleOrDefault throws if the page holds two rows with the same
                            // LogKey. The catch below reports it and moves on to the next item.
                            var cacheEntry = remoteRows.SingleOrDefault(w => w.LogKey == cacheObj.Key);

                            // skip items that the server did not return.
                            if (cacheEntry == null)
                            {
                                continue;
                            }
                            // Only local items found in this page are flagged as present on the
                            // server. Items on other pages are left unchanged.
                            cacheObj.IsInRemote = true;
                            await db.Save(cacheObj, cacheObj.Key);
                        }
                        catch (Exception ex)
                        {
                            ExceptionComponent.Report(ex, nameof(cacheObj), cacheObj);
                        }
                    }
                }
                return results;
            }
            return null;
        }

        /// <summary>
        /// Requests a license from the server using the provided user license and parameter.
        /// </summary>
        /// <param name="requestType">The type of request to be made - "post", "get", or "delete".</param>
        /// <param name="userLicense">The user license to be used for the request.</param>
        /// <param name="param">An optional parameter to be added to the route.</param>
        /// <returns>The requested user license.</returns>
        private static async Task<UserLicense> RequestLicense(string requestType, UserLicense userLicense = null, string param = null)
        {
            var azureApi = DependencyService.Get<IApiMaster>();
            if (Settings.IsOnline())
            {
                if (App.CurrentUser?.FirebaseAuth != null && !string.IsNullOrWhiteSpace(App.CurrentUser.FirebaseAuth.FirebaseToken))
                {
                    try
                    {
                        UserLicense user = await azureApi.CoreDataWithAuthAsync<UserLicense>(
                            apiRoute: param != null
                                ? "UserLicenses" + param
                                : "UserLicenses",
                            accessToken: App.CurrentUser.FirebaseAuth.FirebaseToken,
                            verb: requestType,
                            isServerless: false,
                            body: userLicense);

                        if (user != null)
                        {
                            // This only ever clears the free-version flag. It is never set back to
                            // true here.
                            if (user.IsAdmin || user.LicenceTypeId == 1)
                            {
                                Settings.IsFreeVersion = false;
                            }
                        }

                        return user;
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex, nameof(userLicense), userLicense);
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get the Sync datetime for a specific type of object.
        /// </summary>
        /// <typeparam name="T">The type of object.</typeparam>
        /// <param name="syncInfo">The sync information.</param>
        /// <returns>The sync datetime for the specified type of object.</returns>
        private static DateTimeOffset? GetSyncDateTime<T>(bool syncAll, SyncInfo syncInfo) where T : class, ITable
        {
            DateTimeOffset? dateTime;
            // A null syncInfo falls through to the one-month window.
            if (!syncAll && syncInfo != null)
            {
                // get the datetime so we only process new or modified rows
                dateTime = GetSyncDatetime<T>(syncInfo);
            }
            else
            {
                // Refresh everything in case something changed on the server.
                syncAll = true;
                // Without stored sync info, or when a full sync is asked for, the window reaches
                // back one month from now in UTC.
                dateTime = DateTimeOffset.UtcNow.AddMonths(-1);
            }
            return dateTime;
        }

        /// <summary>
        /// Checks if automatic sync is enabled.
        /// </summary>
        private static async Task<bool> CanAutoSync()
        {
            var db = new AkavacheDB();
            int syncFreq = (int)Enums.SyncFreq.Wifi;
            // A free-version user without a subscription never auto-syncs.
            if (Settings.IsFreeVersion && !Settings.IsSubscribed)
            {
                return false;
            }

            // get the Sync frequency.
            syncFreq = (await db.Get<SyncInfo>("SyncInfo"))?.SyncFreqId ?? syncFreq;

            // Returns false when the frequency is Off or lower, or when the device is offline.
            // With Wifi chosen, a WiFi connection profile is required. Any other frequency above
            // Off syncs on any connection.
            return (syncFreq > (int)Enums.SyncFreq.Off) ?
                                (Settings.IsOnline() ?
                                    syncFreq == (int)Enums.SyncFreq.Wifi ?
                                        Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi) : true
                                        : false)
                                : false;
        }

        /// <summary>
        /// Gets the sync datetime for a specific type T from the SyncInfo class.
        /// </summary>
        private static DateTimeOffset? GetSyncDatetime<T>(SyncInfo syncInfo) where T : class, ITable
        {
            DateTimeOffset? dateTime = null;
            // The checks are not chained with else, but the types are distinct, so at most one
            // branch matches. Any other type returns null, and then PushItemsAsync sends every
            // item without filtering.
            if (typeof(T) == typeof(WorkoutLog))
            {
                if (syncInfo.WorkoutLogs != null)
                {
                    dateTime = syncInfo.WorkoutLogs;
                }
            }
            if (typeof(T) == typeof(Fitness.Shared.Database.Model.Workout))
            {
                if (syncInfo.Workouts != null)
                {
                    dateTime = syncInfo.Workouts;
                }
            }
            if (typeof(T) == typeof(Fitness.Shared.Database.Model.BodyStats))
            {
                if (syncInfo.Bodystats != null)
                {
                    dateTime = syncInfo.Bodystats;
                }
            }
            if (typeof(T) == typeof(Fitness.Shared.Database.Model.Program))
            {
                if (syncInfo.Programs != null)
                {
                    dateTime = syncInfo.Programs;
                }
            }
            return dateTime;
        }
    }
}
