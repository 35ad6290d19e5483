/*
 * Caches the app's fitness data through the base CacheRepository's Get, Save, CacheFromLocal,
 * CacheFromAzure and GetAzureDataAsync calls, keyed by fixed names. Static fields hold data shared
 * by every instance: user preferences, the current workout and program log keys, and reference
 * lists such as set types and exercises. The purchase methods always reload their list from the
 * cache before reading or changing it, then write the whole list back. Most failures are reported
 * through ExceptionComponent and turned into a default result instead of being rethrown.
 */
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Sqlite.Exercise;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;

namespace Fitness.Shared.Database
{
    public class AkavacheDB : CacheRepository, IDisposable
    {
        /// <summary>
        /// Static, so one loaded preference object is shared by all instances.
        /// </summary>
        static User userPreferences;
        /// <summary>
        /// Static keys of the active workout and program logs, each also saved to the cache when
        /// set.
        /// </summary>
        static string currentWorkoutLogKey, currentProgramLogKey;
        bool disposed = false;

        public AkavacheDB()
        {
            Dispose(false);
        }
        /// <summary>
        /// Lazily loads the stored user once and keeps it in the static field; later reads return
        /// that object without touching the cache.
        /// </summary>
        public static User UserPreferences
        {
            get
            {
                if (userPreferences != null)
                {
                    return userPreferences;
                }

                var db = new AkavacheDB();
                // Blocks on the async read via Task.Run(...).Result; a missing entry yields a
                // fresh User, which is cached but not saved.
                userPreferences = Task.Run(() => db.Get<User>(nameof(UserPreferences), true)).Result ?? new User();
                return userPreferences;
            }

            set
            {
                // Only replaces the in-memory object; nothing is written to the cache here.
                userPreferences = value;
            }
        }

        public List<WorkoutLog> CacheWorkoutLogs { get; set; }

        public static string CurrentWorkoutLogKey
        {
            get
            {
                return currentWorkoutLogKey;
            }
            set
            {
                currentWorkoutLogKey = value;
                var db = new AkavacheDB();
                // Fire-and-forget save under the "CurrentWorkoutLog" key, so the setter returns
                // before the write finishes and any failure is not observed here.
                _ = Task.Run(async () => await db.Save<string>(currentWorkoutLogKey, "CurrentWorkoutLog", true));
            }
        }


        public static string CurrentProgramLogKey
        {
            get
            {
                return currentProgramLogKey;
            }
            set
            {
                currentProgramLogKey = value;
                var db = new AkavacheDB();
                _ = Task.Run(async () => await db.Save<string>(currentProgramLogKey, "CurrentProgramLog", true));
            }
        }

        public async Task<InfoPopup> GetInfoPopupAsync()
        {
            var db = new AkavacheDB();
            // A missing entry yields a default InfoPopup instead of null.
            return await db.Get<InfoPopup>(nameof(InfoPopup), true) ?? new InfoPopup();
        }

        public static List<SetType> CacheSetTypes { get; set; }
        public static List<MechanicType> CacheMechanicTypes { get; set; }
        public static List<ForceType> CacheForceTypes { get; set; }
        public static List<Exercise> CacheExercises { get; set; }
        public static List<ExerciseCategory> CacheExerciseCategories { get; set; }
        public List<ProgramLog> CacheProgramLogs { get; set; }
        public List<int> CacheExerciseFavs { get; set; }
        public List<int> WorkoutPurchases { get; set; }
        public List<int> ProgramPurchases { get; set; }
        public List<Workout> CacheWorkouts { get; set; }
        public async Task<bool> FindWorkoutPurchase(int workoutId)
        {
            // Refreshes WorkoutPurchases from the cache so the check sees the latest stored list.
            await GetWorkoutPurchases();
            return WorkoutPurchases?.Count > 0 && WorkoutPurchases.Contains(workoutId);
        }
        public async Task<bool> FindProgramPurchase(int ProgramId)
        {
            await GetProgramPurchases();
            return ProgramPurchases?.Count > 0 && ProgramPurchases.Contains(ProgramId);
        }
        /// <summary>
        /// Returns true when the id was already present or was added and saved, and false only
        /// after a reported exception. Duplicates are never added.
        /// </summary>
        public async Task<bool> NewWorkoutPurchase(int workoutId)
        {
            try
            {
                await GetWorkoutPurchases();
                var found = await GetWorkoutPurchase(workoutId);
                if (found)
                {
                    return true;
                }

                // Safe to Add because GetWorkoutPurchases replaces a missing list with an empty
                // one; the whole list is saved back under the "WorkoutPurchases" key.
                WorkoutPurchases.Add(workoutId);
                await Save<List<int>>(WorkoutPurchases, nameof(WorkoutPurchases), true);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "WorkoutId", workoutId, Severity.Critical);
                return false;
            }
            return true;
        }
        public async Task<List<int>> GetWorkoutPurchases()
        {
            // Overwrites the instance list with the stored one on every call, discarding any
            // unsaved in-memory changes.
            WorkoutPurchases = await Get<List<int>>(nameof(WorkoutPurchases), true);
            if (WorkoutPurchases == null)
            {
                WorkoutPurchases = new List<int>();
            }
            return WorkoutPurchases;
        }
        /// <summary>
        /// Unlike FindWorkoutPurchase, reports exceptions and returns false instead of letting them
        /// propagate.
        /// </summary>
        public async Task<bool> GetWorkoutPurchase(int workoutId)
        {
            var found = false;
            try
            {
                WorkoutPurchases = await GetWorkoutPurchases();
                if (WorkoutPurchases?.Count > 0)
                {
                    found = WorkoutPurchases.Contains(workoutId);
                }
            }
            catch (Exception ex)
            {

                ExceptionComponent.Report(ex, "workoutId:", workoutId);
            }
            return found;
        }

        public async Task<List<int>> GetProgramPurchases()
        {
            ProgramPurchases = await Get<List<int>>(nameof(ProgramPurchases), true);
            if (ProgramPurchases == null)
            {
                ProgramPurchases = new List<int>();
            }
            return ProgramPurchases;
        }
        public async Task<bool> GetProgramPurchase(int programId)
        {
            var found = false;
            try
            {
                ProgramPurchases = await GetProgramPurchases();
                if (ProgramPurchases?.Count > 0)
                {
                    found = ProgramPurchases.Contains(programId);
                }
            }
            catch (Exception ex)
            {

                ExceptionComponent.Report(ex, "programId:", programId);
            }
            return found;
        }
        /// <summary>
        /// Same flow as NewWorkoutPurchase, using the "ProgramPurchases" key.
        /// </summary>
        public async Task<bool> NewProgramPurchase(int programId)
        {
            try
            {
                await GetProgramPurchases();
                var found = await GetProgramPurchase(programId);
                if (found)
                {
                    return true;
                }

                ProgramPurchases.Add(programId);
                await Save<List<int>>(ProgramPurchases, nameof(ProgramPurchases), true);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "ProgramId", programId, Severity.Critical);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Without AzureSync, a non-empty static cache is returned directly. Otherwise the list is
        /// loaded for the preferred language, or the lower-cased two-letter culture name (for
        /// example "de") when no preference is set.
        /// </summary>
        public async Task<List<SetType>> GetAllSetTypesAsync(bool AzureSync = false, DateTimeOffset? lastModified = null)
        {
            var listResult = new List<SetType>();
            try
            {
                if (CacheSetTypes?.Count > 0 && !AzureSync)
                {
                    return CacheSetTypes;
                }
                if (AzureSync)
                {
                    listResult = await CacheFromAzure<List<SetType>>(nameof(CacheSetTypes), "SetTypes",
                    lastModified, !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? Settings.PreferredLanguageCode : Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower());
                    // An empty Azure result leaves the existing static cache in place.
                    if (listResult?.Count > 0)
                    {
                        CacheSetTypes = listResult;
                    }
                }
                else
                {
                    listResult = await CacheFromLocal<List<SetType>>(nameof(CacheSetTypes), "SetTypes", !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? Settings.PreferredLanguageCode : Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower());
                }

                if (listResult?.Count > 0)
                {
                    CacheSetTypes = listResult;
                }
                else if (!AzureSync)
                {
                    ThrowNotFound(new KeyNotFoundException(), "No key", "SetTypes cache key not found! AzureSync:" + AzureSync + "lan:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                }
            }
            catch (Exception ex)
            {
                ThrowNotFound(ex, "No key", "SetTypes cache key not found! AzureSync:" + AzureSync + "lan:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
            }

            // Returns the empty list created above, or whatever the load call returned, when
            // nothing was cached or loading failed.
            return listResult;
        }

        /// <summary>
        /// Despite the name, it does not throw; it only reports the exception as Critical with the
        /// given text.
        /// </summary>
        public static void ThrowNotFound(Exception ex, string name, string text)
        {
            ExceptionComponent.Report(ex, $"{name} text:{text}", null, Severity.Critical);
        }

      
        /// <summary>
        /// Fixed ids: 1 is kilograms and 2 is pounds, with localized display signs.
        /// </summary>
        public List<WeightUnit> GetWeightUnits()
        {
            return new List<WeightUnit>
                {
                    new WeightUnit {id=1, name=AppRes.kgSign },
                    new WeightUnit{  id= 2,name=AppRes.lbsSign  }

                };
        }

        public async Task GetAppVersionFromAzure(int appId, DateTimeOffset? lastModified = null)
        {
            try
            {
                string version;
                int appType;
                // Maps the platform to an app type: Android gives 0, or 1 when IsAmazonApp; UWP
                // gives 2; any other platform gives 3.
                switch (Xamarin.Forms.Device.RuntimePlatform)
                {
                    case Xamarin.Forms.Device.Android:
                        appType = Settings.IsAmazonApp ? 1 : 0;
                        break;
                    case Xamarin.Forms.Device.UWP:
                        appType = 2;
                        break;
                    default:
                        appType = 3;
                        break;
                }
                // For example, appId 7 on UWP requests "7/2" from the "Apps" endpoint.
                var url = $"{appId}/{appType}";
                version = await GetAzureDataAsync<string>("Apps", lastModified, url);
                // A blank response keeps the previously stored LatestAppVersion.
                if (!string.IsNullOrWhiteSpace(version))
                {
                    Settings.LatestAppVersion = version;
                }

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "AppId:", appId);
            }
        }

        /// <summary>
        /// Returns 0 when the list is empty, the id has no entry, or loading fails.
        /// </summary>
        public async Task<double> GetExerciseMetAsync(int exerciseId)
        {
            var result = 0d;

            try
            {
                var exerciseMets = await GetAllExerciseMetsAsync();

                if (exerciseMets?.Count > 0)
                {
                    // SingleOrDefault throws if two entries share the id; the catch below then
                    // reports it and 0 is returned.
                    var exerciseMet = exerciseMets.SingleOrDefault(e => e.ExerciseId == exerciseId);
                    if (exerciseMet != null)
                    {
                        result = exerciseMet.Met;
                    }
                }
            }
            catch (Exception ex)
            {

                ExceptionComponent.Report(ex, nameof(CacheExercises), CacheExercises);
            }

            return result;
        }
        /// <summary>
        /// The MET list is cached under "CacheExerciseMets" with no language code, unlike set
        /// types. The result is null when loading fails.
        /// </summary>
        public async Task<List<ExerciseMet>> GetAllExerciseMetsAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {
            List<ExerciseMet> result = null;
            try
            {
                if (azureSync)
                {
                    // No empty check on the Azure path, so an empty or null sync result is
                    // returned unreported.
                    result = await CacheFromAzure<List<ExerciseMet>>("CacheExerciseMets", "ExerciseMets", lastModified);
                }
                else
                {
                    result = await CacheFromLocal<List<ExerciseMet>>("CacheExerciseMets", "ExerciseMets");
                    if (result == null || result.ToList().Count == 0)
                    {
                        ThrowNotFound(new KeyNotFoundException(), "No key", "ExerciseMets cache key not found! AzureSync:" + azureSync + "lan:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                    }
                }
            }
            catch (Exception ex)
            {

                var errorProps = new Dictionary<string, object> { { nameof(azureSync), azureSync }, { nameof(lastModified), lastModified } };
                ExceptionComponent.Report(ex, errorProps);
            }
            return result;
        }

        #region IDispose

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                // Makes repeated calls a no-op once the flag is set.
                if (disposed)
                {
                    return;
                }

                if (disposing)
                {
                    CacheExerciseCategories = null;
                    CacheExerciseFavs = null;
                    CacheExercises = null;
                    CacheProgramLogs = null;
                    CacheWorkouts = null;
                    CacheWorkoutLogs = null;
                }

                // Indicate that the instance has been disposed.
                disposed = true;
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "disposing", disposing);
            }
        }
        #endregion

    }
}
