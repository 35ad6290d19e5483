/*
 * Reads lookup lists (mechanic types, force types, exercise categories) through the AkavacheDB
 * cache helpers and decides when feedback may be sent. Each list method picks a language code,
 * then loads either remotely via CacheFromAzure or from local cache via CacheFromLocal, and
 * returns the sorted result. Exercise categories are also kept in the shared
 * CacheExerciseCategories member, so a sync call refreshes what later local calls return. An empty
 * local result is passed to AkavacheDB.ThrowNotFound, while an empty sync result is simply
 * returned.
 */
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;
using Fitness.Shared.Database.Sqlite.Exercise;
using Xamarin.Forms;
using Fitness.Shared.Components;

namespace Fitness.Shared.Database
{
    public class WorkoutDBbase : AkavacheDB
    {
        public WorkoutDBbase() : base()
        {
            Dispose(false);
        }

        /// <summary>
        /// True when no feedback time is recorded or the app is not the free version; the free
        /// version must wait 24 hours from FeedbackTime, so feedback at 10:00 checked at 09:00 next
        /// day (23 hours) gives false.
        /// </summary>
        internal async Task<bool> CanSendFeedback()
        {
            var rm = await Get<RatingModal>("RatingModal", true);

            if (!rm.FeedbackTime.HasValue)
                return true;

            return (Settings.IsFreeVersion ? (DateTime.Now - rm.FeedbackTime.Value).TotalHours >= 24 : true);
        }


        #region ModeTypes

        /// <summary>
        /// azureSync chooses the remote fetch, with lastModified passed on; otherwise local cache
        /// is read. CacheMechanicTypes only supplies its name as the cache key, and the result
        /// stays in a local list.
        /// </summary>
        public async Task<List<MechanicType>> GetAllMechanicTypesAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {

            var cacheMechanicTypes = new List<MechanicType>();

            try
            {

                try
                {
                    List<MechanicType> entities;
                    if (azureSync)
                    {
                        // Preferred language code when not blank, otherwise the culture's
                        // two-letter name in lower case, e.g. "de".
                        var param = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ?
                      Settings.PreferredLanguageCode : Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
                        entities = await this.CacheFromAzure<List<MechanicType>>(nameof(CacheMechanicTypes), "MechanicTypes", lastModified, param);
                    }
                    else
                    {
                        var param = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ?
                      Settings.PreferredLanguageCode : Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
                        entities = await this.CacheFromLocal<List<MechanicType>>(nameof(CacheMechanicTypes), "MechanicTypes", param);
                    }
                    // Sorted by name with id breaking ties; a null or empty fetch leaves the list
                    // empty.
                    if (entities?.Count > 0)
                        cacheMechanicTypes = entities
                            .OrderBy(e => e.name)
                            .ThenBy(s => s.id)
                            .ToList();

                }
                catch (Exception ex)
                {
                    // Load errors are reported and swallowed so the empty-result check below still
                    // runs.
                    ExceptionComponent.Report<string>(ex, "MechanicTypes");
                }

                if (cacheMechanicTypes?.Count > 0)
                {
                    return cacheMechanicTypes;
                }
                else
                {
                    // Only a local read treats an empty list as missing data; an empty sync
                    // returns the empty list.
                    if (!azureSync)
                        AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No Key", $"MechanicTypes cache key not found! azureSync:false lang:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown above, including from the first ThrowNotFound call, and
                // passes it on with azureSync and language in the message.
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"MechanicTypes cache key not found! azureSync:{azureSync}lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }
            return cacheMechanicTypes;
        }

        #endregion

        #region ForceTypes

        /// <summary>
        /// Same flow as GetAllMechanicTypesAsync, except a load error goes straight to
        /// ThrowNotFound instead of being swallowed.
        /// </summary>
        public async Task<List<ForceType>> GetAllForceTypesAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {

            var cacheForceTypes = new List<ForceType>();

            try
            {
                try
                {
                    List<ForceType> entities;
                    if (azureSync)
                    {
                        var param = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ?
                      Settings.PreferredLanguageCode : Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
                        entities = await this.CacheFromAzure<List<ForceType>>(nameof(CacheForceTypes), "ForceTypes", lastModified, param);
                    }
                    else
                    {
                        var param = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ?
                      Settings.PreferredLanguageCode : Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
                        entities = await this.CacheFromLocal<List<ForceType>>(nameof(CacheForceTypes), "ForceTypes", param);
                    }
                    // The second OrderBy re-sorts by id; being stable, it keeps name order only
                    // among equal ids.
                    if (entities != null && entities.ToList().Count > 0)
                        cacheForceTypes = entities
                            .OrderBy(e => e.name)
                            .OrderBy(s => s.id)
                            .ToList();
                }
                catch (Exception ex)
                {
                    AkavacheDB.ThrowNotFound(ex, "No key", $"ForceTypes cache key not found! azureSync:{azureSync}lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
                }
                if (cacheForceTypes?.Count > 0)
                {
                    return cacheForceTypes;
                }
                else
                {
                    if (!azureSync)
                        AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No key", $"ForceTypes cache key not found! azureSync:false lang:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"ForceTypes cache key not found! azureSync:{azureSync}lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }

            return cacheForceTypes;


        }

        #endregion

        #region exercisecategories

        /// <summary>
        /// Searches the list from the default local path; SingleOrDefault gives null when no
        /// category has the id and throws InvalidOperationException if two share it.
        /// </summary>
        public async Task<ExerciseCategory> GetExerciseCategoryAsync(int id)
        {

            ExerciseCategory category = null;

            var list = await GetAllExerciseCategoriesAsync();
            if (list?.Count > 0)
            {
                category = list.SingleOrDefault(c => c.id == id);
            }
            return category;

        }

        /// <summary>
        /// Unlike the lists above, the result is stored in the shared CacheExerciseCategories
        /// member, sorted by name only.
        /// </summary>
        public async Task<List<ExerciseCategory>> GetAllExerciseCategoriesAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {
            try
            {
                try
                {

                    List<ExerciseCategory> entities;
                    if (azureSync)
                    {
                        var param = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ?
                      Settings.PreferredLanguageCode : Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
                        // A sync always fetches, even with a filled in-memory list, and replaces
                        // that list only when items come back.
                        entities = await this.CacheFromAzure<List<ExerciseCategory>>(nameof(CacheExerciseCategories), "exercisecategories", lastModified, param);
                    }
                    else
                    {
                        // A filled in-memory list is returned without reading local storage, so
                        // after one successful load later local calls skip I/O.
                        if (CacheExerciseCategories?.Count > 0)
                        {
                            return CacheExerciseCategories;
                        }
                        var param = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ?
                      Settings.PreferredLanguageCode : Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
                        entities = await this.CacheFromLocal<List<ExerciseCategory>>(nameof(CacheExerciseCategories), "exercisecategories", param);
                    }

                    if (entities != null && entities.ToList().Count > 0)
                        CacheExerciseCategories = entities
                            .OrderBy(e => e.name)
                            .ToList();
                }
                catch (Exception ex)
                {
                    // Errors are reported and swallowed, leaving the previous in-memory list in
                    // place.
                    ExceptionComponent.Report<string>(ex, "CacheExerciseCategories");
                }

                if (CacheExerciseCategories?.Count > 0)
                {
                    return CacheExerciseCategories;
                }
                else
                {
                    if (!azureSync)
                        AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No key", $"Exercise Categories cache key not found! azureSync:false lang:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"Exercise Categoriev cache key not found! azureSync:{azureSync}lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }


            // Reached after an empty sync or when ThrowNotFound returns; yields whatever the
            // shared list currently holds.
            return CacheExerciseCategories;
        }


        #endregion
    }

}
