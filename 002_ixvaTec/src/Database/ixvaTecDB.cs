/*
 * Reads and writes the fitness app's data through key-based caches: reference content such as
 * exercises, workouts, programs, muscles and goals, plus the user's own logs, body stats,
 * schedules, favourites and ratings. GetAzureData refreshes every content set from the backend
 * when online, using the per-entity timestamps stored under "SyncInfo". After that it re-applies
 * favourites and ratings to the refreshed exercises and pushes pending deletions. The exercise
 * list is shared through AkavacheDB.CacheExercises and holds the bundled exercises followed by the
 * locally stored ones; most lookups read it and several mutate its objects in place. The content
 * getters all share one shape: a backend read when azureSync is true, a local read otherwise, and
 * ThrowNotFound when a local read comes back empty or fails.
 */
using ixvaTec.Database.Azure;
using ixvaTec.Models.Sync;
using FreshMvvm;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Helpers.File;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ixvaTec.Database
{
    /// <summary>
    /// Builds on WorkoutDBbase, whose Get, Save, GetAll, CacheFromAzure and CacheFromLocal do the
    /// storage and download work; this class chooses cache keys, entity names and language
    /// segments, and keeps the in-memory lists in step.
    /// </summary>
    public class ixvaTecDB : Fitness.Shared.Database.WorkoutDBbase
    {
        #region Constructors
        #endregion

        public ixvaTecDB(bool downloadRemoteContent = false)
        {
            Dispose(false);
        }
        #region Cache methods

        /// <summary>
        /// Runs the full content refresh in a fixed order and returns true once every step has been
        /// awaited; it returns false at once when offline, before anything is read.
        /// </summary>
        public async Task<bool> GetAzureData(bool resetAllData = false)
        {
            if (!Settings.IsOnline())
                return false;

            // A separate instance is used just to read the stored sync timestamps.
            ixvaTecDB myDB = new ixvaTecDB();

            // With resetAllData set, this stays null, so every per-entity lastModified passed
            // below is null.
            SyncInfo cacheSyncInfo = null;
            if (!resetAllData)
                cacheSyncInfo = await myDB.Get<SyncInfo>("SyncInfo");

            await GetAppVersionFromAzure(1);

            // This first set-type call reads the local cache, with azureSync left at its default
            // of false; the backend set-type refresh happens further down.
            await GetAllSetTypesAsync().ConfigureAwait(false);

            await GetAllGoalsAsync(true, cacheSyncInfo?.Goals);

            // Programs and workouts use a "1/<lang>" segment inside their getters, unlike the
            // plain language code of the other content types.
            await GetAllCacheWorkoutsAsync(true, false, cacheSyncInfo?.WorkoutTemplates);

            await GetAllCacheProgramsWithChildrenAsync(true, false, cacheSyncInfo?.ProgramTemplates);

            await GetAllSetTypesAsync(true, cacheSyncInfo?.SetTypes);

            await GetAllForceTypesAsync(true, cacheSyncInfo?.ForceTypes);

            await GetAllMechanicTypesAsync(true, cacheSyncInfo?.MechanicTypes);

            await GetAllMusclesAsync(true, cacheSyncInfo?.Muscles);

            await GetAllEquipmentsAsync(true, cacheSyncInfo?.Equipments);

            await GetAllExerciseCategoriesAsync(true, cacheSyncInfo?.ExerciseCategories);

            // The exercise refresh replaces AkavacheDB.CacheExercises, so favourites and ratings
            // must be applied after it (step 78); applying them earlier would mark objects that
            // are then discarded.
            await GetAllExercisesWithChildrenAsync(true, cacheSyncInfo?.Exercises);

            await GetAllExerciseStepsAsync(true, cacheSyncInfo?.ExerciseSteps);

            await GetAllExerciseCommentsAsync(true, cacheSyncInfo?.ExerciseComments);

            await GetAllExerciseMetsAsync(true, cacheSyncInfo?.ExerciseMets);

            await GetAllSupplementsAsync(true, cacheSyncInfo?.Supplements);

            // Refreshes CacheWorkoutLogs from local storage; nothing here uploads them.
            await GetAllWorkoutLogs();
            // With azureSync true, ratings come from the backend with their own timestamp and are
            // stored under "CacheEntityRatings".
            var listRatings = await GetAllRemoteEntityRatingsAsync(true, cacheSyncInfo?.EntityRatings);
            await UpdateExercisesWithFavoriteAndRating(listRatings);

            // Only deleteOnly is passed and type stays null, so the call sends pending deletions
            // and uploads no cached lists.
            await ixvaTecDB.AutoSyncAzureData(true);

            return true;
        }

        #region Sync Convenience

        //It assumes caller will check for connectivity
        public static async Task<bool> AutoSyncAzureData(bool deleteOnly = false, List<WorkoutLog> cacheWorkoutLogs = null
            , List<Workout> cacheWorkouts = null, List<Program> cachePrograms = null, List<BodyStats> cacheBodyStats = null
            , int? type = null)
        {
            // Stays false unless one of the four type cases runs, so a deletion-only call returns
            // false even when every deletion is sent.
            bool success = false;

            // The sync gate is checked before anything is sent; when it refuses, neither deletions
            // nor uploads happen.
            if (!await SyncService.AllowSync(false))
                return false;

            // A failure in any of the deletion sends is reported and swallowed, and control still
            // reaches the upload switch below.
            try
            {
                if (deleteOnly)
                {
                    // The four entity types are sent in this order, each as a separate awaited
                    // call; an exception in one skips the ones after it.
                    await SyncService.SendDeletedData<WorkoutLog, SyncObj>(null, true).ConfigureAwait(false);
                    await SyncService.SendDeletedData<Workout, SyncObj>(null, true).ConfigureAwait(false);
                    await SyncService.SendDeletedData<Program, SyncObj>(null, true).ConfigureAwait(false);
                    await SyncService.SendDeletedData<BodyStats, SyncObj>(null, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex);
            }
            // type picks the single list to upload: 1 workout logs, 2 workouts, 3 programs, 4 body
            // stats; any other value leaves success false.
            if (type.HasValue)
            {
                switch (type)
                {
                    case 1:
                        // Only logs with at least one exercise mapping are sent. For example,
                        // three logs with 2, 0 and null mappings send one log. A null list stays
                        // null through the ?. chain and is passed on as null.
                        success = await SyncService.SyncCachesToAzure<WorkoutLog, SyncObj>(cacheWorkoutLogs?.Where(w => w.workoutLogExerciseMappings?.Count > 0).ToList()).ConfigureAwait(false);
                        break;
                    case 2:
                        success = await SyncService.SyncCachesToAzure<Workout, SyncObj>(cacheWorkouts?.Where(w => w.workoutExerciseMappings?.Count > 0).ToList()).ConfigureAwait(false);
                        break;
                    case 3:
                        success = await SyncService.SyncCachesToAzure<Program, SyncObj>(cachePrograms?.Where(w => w.programWorkoutMappings?.Count > 0).ToList()).ConfigureAwait(false);
                        break;
                    case 4:
                        // Body stats are sent unfiltered, unlike the other three types.
                        success = await SyncService.SyncCachesToAzure<BodyStats, SyncObj>(cacheBodyStats).ConfigureAwait(false);
                        break;
                }
            }

            return success;
        }

        /// <summary>
        /// Searches the locally cached programs only; SingleOrDefault throws when two programs
        /// share the id, and the result is null when none matches or the cache is empty.
        /// </summary>
        internal async Task<Program> GetProgramByIdAsync(int programId)
        {
            var programs = await GetAllCacheProgramsWithChildrenAsync(false);
            if (programs?.Count > 0)
            {
                return programs.SingleOrDefault(p => p.id == programId);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Returns false only for the free version when the last feedback is under 24 hours old.
        /// Example: feedback at 10:00 and now 20:00 the same day gives 10 hours, so false; at 11:00
        /// the next day it is 25 hours, so true. With no stored record or no FeedbackTime it
        /// returns true.
        /// </summary>
        internal async Task<bool> CanSendFeedback()
        {
            var cacheRating = await this.Get<RatingModal>("RatingModal");
            if (cacheRating != null && cacheRating.FeedbackTime.HasValue)
            {
                if (Settings.IsFreeVersion)
                    return ((DateTime.Now - cacheRating.FeedbackTime.Value).TotalHours < 24) ? false : true;

                return true;
            }

            return true;
        }

        /// <summary>
        /// Mutates the shared exercise objects in place instead of returning copies. Any exception
        /// is reported and turns into false, and exercises handled before the failure keep their
        /// new values.
        /// </summary>
        public async Task<bool> UpdateExercisesWithFavoriteAndRating(List<EntityRating> listRatings, bool favoritesOnly = false)
        {
            try
            {
                // Favourite ids are reread from storage on every call, so a toggle saved by
                // NewFavoriteExercise is seen here.
                var cacheFavs = await this.Get<List<int>>("CacheExerciseFavs");
                if (AkavacheDB.CacheExercises?.Count > 0)
                {
                    foreach (var exercise in AkavacheDB.CacheExercises)
                    {
                        //Set Favourite
                        if (cacheFavs?.Count > 0)
                        {
                            exercise.IsFavorite = cacheFavs.Contains(exercise.id);
                        }

                        // favoritesOnly skips the rating step, so ratings already on the exercises
                        // stay unchanged.
                        if (!favoritesOnly)
                        {
                            if (listRatings?.Count > 0)
                            {
                                // SingleOrDefault throws when two rating entries match the same
                                // exercise, which sends the whole call to the catch.
                                var rating = listRatings.SingleOrDefault(r => r.EntityTypeId == (int)RatingEntityType.Exercise && r.EntityId == exercise.id);
                               
                                // The TotalUsers check avoids dividing by zero; an exercise with
                                // no matching entry keeps its previous Rating and TotalUsers.
                                if (rating != null && rating.TotalUsers  > 0)
                                {
                                    // The stored Rating is a running sum of all users' scores, so
                                    // the average is sum over count; for example 14 from 4 users
                                    // gives 3.5.
                                    exercise.Rating = (double)rating.Rating / (double)rating.TotalUsers;
                                    exercise.TotalUsers = rating.TotalUsers;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex, null, null, Severity.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Records the user's score for an exercise, updates the aggregate sum and count, saves
        /// both lists, refreshes the in-memory exercise, posts the rating and may back it up.
        /// Returns the new average, or 0 when the exercise cache is empty, the aggregate save fails
        /// or any step throws.
        /// </summary>
        public async Task<double> NewRatedExercise(int exerciseId, int rate, Page page)
        {
            double rating = 0;
            try
            {
                // Holds one entry per exercise the user has rated, each carrying that user's own
                // score.
                var userExercisesRated = await this.Get<List<EntityRating>>("UserExercisesRated");
                if (userExercisesRated == null) userExercisesRated = new List<EntityRating>();

                // Only entries with a positive score count as an earlier rating, so a stored 0 is
                // treated as not rated yet.
                var currentUserRating = userExercisesRated.FirstOrDefault(r => r.EntityId == exerciseId && r.Rating > 0);
                var cacheEntityRatings = await GetAllRemoteEntityRatingsAsync();
                var cacheEntityRating = cacheEntityRatings.FirstOrDefault(r => r.EntityId == exerciseId && r.Rating > 0);

                if (currentUserRating != null)
                {
                    // A re-rating moves the aggregate sum by the change only and leaves the user
                    // count alone. Example: an earlier 3 re-rated as 5 with an aggregate of 14
                    // from 4 users gives 16 from 4, average 4.0.
                    var difference = rate - currentUserRating.Rating;

                    
                    if (cacheEntityRating != null)
                    {
                        cacheEntityRating.Rating += difference;
                    }
                    currentUserRating.Rating = rate;
                    // This flag keeps the branch below from adding the score a second time and
                    // raising the user count.
                    currentUserRating.UserRatingUpdate = true;
                   
                }
                else
                {
                    // A first rating starts its own entry with TotalUsers 1, which lets it serve
                    // as the aggregate when no aggregate exists yet.
                    currentUserRating = new EntityRating() { EntityId = exerciseId, EntityTypeId = (int)RatingEntityType.Exercise, Rating = rate, TotalUsers = 1 };
                    userExercisesRated.Add(currentUserRating);
                }

                // First rating with an existing aggregate. Example: 14 from 4 users rated 4
                // becomes 18 from 5, average 3.6.
                if (cacheEntityRating != null && !currentUserRating.UserRatingUpdate)
                {
                    cacheEntityRating.Rating += rate;
                    cacheEntityRating.TotalUsers = cacheEntityRating.TotalUsers + 1;
                }
                else if (cacheEntityRating == null)
                {
                    // The same object is now in both the user list and the aggregate list, so
                    // later changes to one show in the other.
                    cacheEntityRating = currentUserRating;
                    cacheEntityRatings.Add(currentUserRating);
                }

                await Save(userExercisesRated, "UserExercisesRated");
                // The in-memory update, the post and the backup all depend on the aggregate save
                // succeeding; the user-list save result is not checked.
                var saved = await Save(cacheEntityRatings, "CacheEntityRatings", false);

                var api = DependencyService.Get<IApiMaster>();

                if (saved)
                {
                    if (AkavacheDB.CacheExercises?.Count > 0)
                    {
                        // Single throws if the exercise is not in the cache; the outer catch then
                        // reports it, the post and backup are skipped, and 0 is returned.
                        var exe = AkavacheDB.CacheExercises.Single(e => e.id == currentUserRating.EntityId);
                        rating = (double)cacheEntityRating.Rating / cacheEntityRating.TotalUsers;

                        exe.TotalUsers = cacheEntityRating.TotalUsers;
                        exe.Rating = rating;
                    }

                    // Posts the user's own rating entry, not the aggregate; the response is
                    // discarded.
                    _ = await api.PostDataAsync<EntityRating>("NewRating", currentUserRating, default(System.Threading.CancellationToken), "Basic", "<API_BASIC_AUTH_TOKEN>");

                    // The backup has its own try so a backup failure is reported without changing
                    // the returned average.
                    try
                    {
                        if (AkavacheDB.UserPreferences?.AutoBackup ?? false)
                            await FileOperations.Backup<List<EntityRating>>(userExercisesRated, "ratedexercises", (IPageModelCoreMethods)null, page);
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex, "AutoBackup Ratings", userExercisesRated);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "ExerciseId", exerciseId, Severity.Error);
            }
            return rating;
        }

        /// <summary>
        /// Toggles one exercise id in the stored favourites list and saves it; it returns false
        /// only when reading or saving throws. It changes no IsFavorite flags, which
        /// UpdateExercisesWithFavoriteAndRating sets from the saved list.
        /// </summary>
        public async Task<bool> NewFavoriteExercise(int exerciseId)
        {
            try
            {
                var cacheExerciseFavs = await this.Get<List<int>>("CacheExerciseFavs");
                // The list is reread from storage into the shared CacheExerciseFavs member, so the
                // toggle starts from the saved state. Example: stored [3, 7] and id 7 gives [3];
                // id 9 gives [3, 9].
                CacheExerciseFavs = cacheExerciseFavs ?? new List<int>();

                // The callers flip the favourite, so an id already stored is taken out again.
                if (!CacheExerciseFavs.Remove(exerciseId))
                    CacheExerciseFavs.Add(exerciseId);

                _ = await Save<List<int>>(CacheExerciseFavs, "CacheExerciseFavs");
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "ExerciseId", exerciseId, Severity.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a new list on each call; the list order is the display order and does not follow
        /// the ids.
        /// </summary>
        public List<Language> GetLanguages()
        {
            var languages = new List<Language>(){ new Language(){ id = 2, name = "English", Image = "resource://ixvaTec.Images.Flags.flag_UK.svg",Code="en",Fullcode = "en-US" },
                                                  new Language(){ id = 4, name = "Español",Image = "resource://ixvaTec.Images.Flags.flag_ES.svg",Code="es",Fullcode = "es-ES" },
                                                  new Language(){ id = 1, name = "Deutsch", Image = "resource://ixvaTec.Images.Flags.flag_DE.svg",Code="de",Fullcode = "de-DE" },
                                                  new Language(){ id = 7, name = "Português",Image = "resource://ixvaTec.Images.Flags.flag_BR.svg",Code="pt",Fullcode = "pt-BR" },
                                                  new Language(){ id = 5, name = "Русский",Image = "resource://ixvaTec.Images.Flags.flag_RU.svg",Code="ru",Fullcode = "ru-RU" },
                                                  new Language(){ id = 10, name = "Türkçe", Image = "resource://ixvaTec.Images.Flags.flag_TR.svg",Code="tr",Fullcode = "tr-TR" }};

            return languages;
        }

        /// <summary>
        /// Turns any exception from the base Delete into a report and a false result.
        /// </summary>
        public async Task<bool> DeleteObjfromCache<T>(string Key)
        {
            bool success = false;
            try
            {
                success = await Delete<T>(Key);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "Key", Key);
            }
            return success;
        }

        /// <summary>
        /// Replaces CacheProgramLogs with the stored logs minus nulls and entries created before
        /// 2017; a null result from GetAll sets the cache to null. Unlike GetAllWorkoutLogs,
        /// exceptions are not caught here.
        /// </summary>
        public async Task<List<ProgramLog>> GetAllProgramLogs()
        {
            var response = await this.GetAll<ProgramLog>();
            CacheProgramLogs = response?.Where(e => e != null && e.DateCreatedLocal.Year >= 2017).ToList();
            return CacheProgramLogs;
        }

        /// <summary>
        /// Returns the newest body-stat entry, since GetBodyStats sorts newest first; null when
        /// none exist or on failure.
        /// </summary>
        public async Task<BodyStats> GetBodyStat()
        {
            try
            {
                var response = await GetBodyStats();
                if (response?.Count > 0) return response[0];
                return null;
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex, "GetBodyStats");
            }
            return null;
        }

        /// <summary>
        /// Returns all stored body stats newest first, or null when the read fails.
        /// </summary>
        public async Task<List<BodyStats>> GetBodyStats()
        {
            List<BodyStats> bodyStats = null;
            try
            {
                var response = await this.GetAll<BodyStats>();
                bodyStats = response?.OrderByDescending(b => b.DateCreatedLocal).ToList();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex, "GetBodyStats");
            }
            return bodyStats;
        }

        /// <summary>
        /// Marks the log as in progress and makes it the current log before saving, so the current
        /// key is set even if the save fails. The same object is returned whatever the save result.
        /// </summary>
        public async Task<WorkoutLog> CreateNewWorkoutLog(WorkoutLog workoutLog)
        {
            workoutLog.ContinuePlay = true;
            AkavacheDB.CurrentWorkoutLogKey = workoutLog.Key;
            var success = !await SaveAsync<WorkoutLog>(workoutLog, workoutLog.Key) ? false : true;
            if (success)
            {
                // Appends only to a list that already holds logs; a null or empty list is left for
                // the next GetAllWorkoutLogs to fill, so the new log is not added twice.
                if (CacheWorkoutLogs?.Count > 0)
                {
                    CacheWorkoutLogs.Add(workoutLog);
                }
            }
            return workoutLog;
        }

        /// <summary>
        /// Same flow as CreateNewWorkoutLog for program logs, but without a ContinuePlay flag.
        /// </summary>
        public async Task<ProgramLog> CreateNewProgramLog(ProgramLog programLog)
        {
            AkavacheDB.CurrentProgramLogKey = programLog.Key;
            var success = await Save<ProgramLog>(programLog, programLog.Key);
            if (success)
            {
                if (CacheProgramLogs?.Count > 0)
                {
                    CacheProgramLogs.Add(programLog);
                }
            }
            return programLog;
        }

        /// <summary>
        /// Refreshes CacheWorkoutLogs with non-null logs created in 2017 or later; when the read
        /// fails, the previous contents of CacheWorkoutLogs are returned unchanged.
        /// </summary>
        public async Task<List<WorkoutLog>> GetAllWorkoutLogs()
        {
            IEnumerable<WorkoutLog> workoutLogs = null;
            try
            {
                workoutLogs = await this.GetAll<WorkoutLog>();
                CacheWorkoutLogs = workoutLogs?.Where(e => e != null && e.DateCreatedLocal.Year >= 2017).ToList();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "GetAllWorkoutLogs", workoutLogs, Severity.Error);
            }
            return CacheWorkoutLogs;
        }

        /// <summary>
        /// Reads the aggregate rating list from the backend when azureSync is true and from the
        /// local cache otherwise; on failure it returns the empty list it started with. Unlike the
        /// content getters, no language segment is passed.
        /// </summary>
        public async Task<List<EntityRating>> GetAllRemoteEntityRatingsAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {
            List<EntityRating> result = new List<EntityRating>(); ;
            try
            {
                try
                {
                    // Any failure from either read is caught by this inner handler, so the outer
                    // catch only receives exceptions thrown while reporting.
                    if (azureSync)
                    {
                        result = await CacheFromAzure<List<EntityRating>>("CacheEntityRatings", "EntityRatings", lastModified);
                    }
                    else
                    {
                        result = await CacheFromLocal<List<EntityRating>>("CacheEntityRatings", "EntityRatings");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionComponent.Report<string>(ex, "CacheEntityRatings");
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "No key", $"EntityRatings key not found! azureSync:{azureSync}" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}", Severity.Error);
            }
            return result;
        }

        /// <summary>
        /// Looks up the aggregate entry for one exercise in the local rating cache, matching both
        /// the id and the Exercise entity type; null when absent or on failure.
        /// </summary>
        public async Task<EntityRating> GetEntityRatingForExerciseAsync(int exerciseId)
        {
            EntityRating model = null;
            try
            {
                var entityRating = await GetAllRemoteEntityRatingsAsync();
                model = entityRating?.FirstOrDefault(e => e.EntityId == exerciseId && e.EntityTypeId == (int)RatingEntityType.Exercise);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "exerciseId", exerciseId);
            }
            return model;
        }

        /// <summary>
        /// Fills or reuses the shared exercise list, then looks up by Key when one is given,
        /// ignoring id; otherwise it looks up by id. Duplicate matches or a null list end in a
        /// report and a null result.
        /// </summary>
        public async Task<Exercise> GetExerciseAsync(int id, string Key = null)
        {
            Exercise model = null;
            try
            {
                // GetExercisesAsync returns the existing list when it is non-empty, so this
                // reassignment only loads data when the cache is empty.
                AkavacheDB.CacheExercises = await GetExercisesAsync();

                model = (Key != null) ? AkavacheDB.CacheExercises.SingleOrDefault(e => e.Key == Key) : AkavacheDB.CacheExercises.SingleOrDefault(e => e.id == id);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "CacheExercises", AkavacheDB.CacheExercises);
            }
            return model;
        }

        /// <summary>
        /// Loads the shared exercise list only when it is empty, then returns that category's
        /// exercises sorted by name; null on failure.
        /// </summary>
        public async Task<List<Exercise>> GetExerciseByCategoryIdAsync(int exerciseCategoryId)
        {
            List<Exercise> models = null;
            try
            {
                if (AkavacheDB.CacheExercises == null || AkavacheDB.CacheExercises.Count == 0)
                    AkavacheDB.CacheExercises = await GetExercisesAsync();

                models = AkavacheDB.CacheExercises.Where(i => i.ExerciseCategoryid == exerciseCategoryId)
                    .OrderBy(e => e.name).ToList();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "exerciseCategoryId", exerciseCategoryId);
            }
            return models;
        }

        /// <summary>
        /// Returns the locally stored workouts that are not read-only, newest first, or null on
        /// failure.
        /// </summary>
        public async Task<List<Workout>> GetAllLocalWorkouts()
        {
            List<Workout> localWorkouts = null;
            try
            {
                var response = await this.GetAll<Workout>();
                response = response?.Where(w => w != null && !w.IsReadOnly);
                localWorkouts = response?.OrderByDescending(w => w.DateCreatedLocal).ToList();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "localWorkouts", localWorkouts);
            }
            return localWorkouts;
        }

        /// <summary>
        /// Fetches one page of other users' workouts from the backend; pageNo selects the page.
        /// </summary>
        public async Task<List<Workout>> GetOtherWorkouts(int pageNo = 1, bool loadMore = false)
        {
            List<Workout> localWorkouts = null;
            try
            {

                var response = await SyncService.GetItemsAsync<Workout, SyncObj>(null, "UserWorkouts", pageNo);

                if (response != null)
                {
                    // The Select sets IsOthers on each kept workout as ToList runs; workouts
                    // without mappings are dropped before the flag is set.
                    localWorkouts = response.Where(w => w.workoutExerciseMappings?.Count > 0).Select(x => { x.IsOthers = true; return x; }).OrderByDescending(w => w.DateCreatedLocal).ToList();
                }

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "localWorkouts", localWorkouts);
            }
            return localWorkouts;
        }

        /// <summary>
        /// Loads the workout cache only when it is empty, then matches the id. The result is null
        /// when nothing matches. An empty Workout is returned only if an exception occurs before
        /// the lookup completes.
        /// </summary>
        public async Task<Workout> GetWorkoutByIdAsync(int id)
        {
            var model = new Workout();
            try
            {
                if (CacheWorkouts == null || CacheWorkouts.Count == 0)
                {
                    var workouts = await GetAllCacheWorkoutsAsync(false);
                    CacheWorkouts = workouts;
                }
                model = CacheWorkouts?.Where(w => w.id == id).SingleOrDefault();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "workout id: ", id);
            }
            return model;
        }

        public async Task<List<ExerciseComment>> GetExerciseCommentsByExerciseIdAsync(int exerciseId)
        {
            var model = new List<ExerciseComment>();
            try
            {
                // Reads every cached comment in the current language and filters locally on each
                // run.
                var allEntries = await GetAllExerciseCommentsAsync(false);
                if (allEntries?.Count > 0)
                    model = allEntries.Where(w => ((BaseStatic)w).id == exerciseId).ToList();

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, $"GetExerciseCommentbyNameAsync crash ExerciseId: {exerciseId}", "", Severity.Warning);
            }

            return model;
        }

        /// <summary>
        /// Reads every cached step in the current language and keeps the steps whose ExerciseId
        /// matches; on failure an empty list is returned.
        /// </summary>
        public async Task<List<ExerciseStep>> GetExerciseStepsByExerciseIdAsync(int exerciseId)
        {
            var model = new List<ExerciseStep>();
            try
            {
                
                var allSteps = await GetAllExerciseStepsAsync(false);
                if (allSteps?.Count > 0)
                    model = allSteps.Where(w => w.ExerciseId == exerciseId).ToList();

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, $"exerciseId: {exerciseId}", "", Severity.Warning);
            }

            return model;
        }

        /// <summary>
        /// Returns whatever Get yields for the key, which may be null; the empty Workout is
        /// returned only if Get throws.
        /// </summary>
        public async Task<Workout> GetWorkoutByKey(string key)
        {
            var model = new Workout();
            try
            {
                    model = await Get<Workout>(key);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, $"key: {key}", "", Severity.Warning);
            }
            return model;
        }

        /// <summary>
        /// Unlike GetWorkoutByKey, a missing key yields an empty schedule and an exception yields
        /// null.
        /// </summary>
        public async Task<WorkoutSchedule> GetWorkoutScheduleByName(string key)
        {
            var model = new WorkoutSchedule();
            try
            {
                var response = await Get<WorkoutSchedule>(key);
                if (response != null)
                {
                    model = response;
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex);
                return null;
            }
            return model;
        }

        /// <summary>
        /// Returns every stored schedule with no further filtering; because GetAllWorkoutSchedules
        /// catches its own errors, this yields an empty list rather than null on failure.
        /// </summary>
        public async Task<List<WorkoutSchedule>> GetAllActiveWorkoutSchedules()
        {
            var models = new List<WorkoutSchedule>();
            try
            {
                models = await GetAllWorkoutSchedules();

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex);
            }
            return models;
        }

        /// <summary>
        /// Copies the stored schedules into a list; the result is empty when nothing is stored or
        /// the read fails.
        /// </summary>
        public async Task<List<WorkoutSchedule>> GetAllWorkoutSchedules()
        {
            var models = new List<WorkoutSchedule>();
            try
            {
                var results = await GetAll<WorkoutSchedule>();
                if (results != null)
                {
                    models = results.ToList();
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex);
            }
            return models;
        }

        /// <summary>
        /// Returns the locally stored programs, or null when the read fails.
        /// </summary>
        public async Task<List<Program>> GetAllLocalPrograms_async()
        {
            IEnumerable<Program> entries;
            try
            {
                entries = await GetAll<Program>();
            }
            catch (Exception ex)
            {
                entries = null;
                ExceptionComponent.Report<string>(ex);
            }
            return entries?.ToList();
        }

        /// <summary>
        /// Loads the program content list from the backend or the local cache, keyed
        /// "CachePrograms". The language segment is "1/" plus the preferred code as stored, or plus
        /// the lower-cased culture code; with no preference and a German culture it is "1/de".
        /// </summary>
        public async Task<List<Program>> GetAllCacheProgramsWithChildrenAsync(bool azureSync = false, bool updatePurchases = false, DateTimeOffset? lastModified = null)
        {
            List<Program> result = new List<Program>();
            try
            {
                var le = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? $"1/{Settings.PreferredLanguageCode}" : $"1/{Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower()}";
                if (azureSync)
                {
                    result = await CacheFromAzure<List<Program>>("CachePrograms", "Programs", lastModified, le);
                    updatePurchases = true;
                }
                else
                {
                    result = await CacheFromLocal<List<Program>>("CachePrograms", "Programs", le);
                    // ThrowNotFound is called while still inside the try, so if it throws, the
                    // catch below receives that exception and reports it again with the azureSync
                    // flag.
                    if (result == null || result.Count() == 0)
                        AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No Key Exception", $"Programs cache key not found! azureSync:false lang:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"Programs cache key not found! azureSync:{azureSync}" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }

            return result;
        }

        /// <summary>
        /// Same pattern as the other content getters, with a plain language code, keyed
        /// "CacheExerciseComments".
        /// </summary>
        public async Task<List<ExerciseComment>> GetAllExerciseCommentsAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {
            List<ExerciseComment> allExerciseComments = new List<ExerciseComment>();

            try
            {
                var le = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? $"{Settings.PreferredLanguageCode}" : $"{Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower()}";
                if (azureSync)
                {
                    allExerciseComments = await CacheFromAzure<List<ExerciseComment>>("CacheExerciseComments", "ExerciseComments", lastModified, le);
                }
                else
                {
                    allExerciseComments = await CacheFromLocal<List<ExerciseComment>>("CacheExerciseComments", "ExerciseComments", le);
                    
                    // An empty backend result is returned without a not-found call; only an empty
                    // local read triggers one.
                    if (allExerciseComments == null || allExerciseComments.Count == 0)
                    {
                        if (!azureSync)
                            AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No Key", $"ExerciseComments cache key not found! azureSync:false lang:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                    }
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"ExerciseComments cache key not found! azureSync:{azureSync}" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }

            return allExerciseComments;
        }

        /// <summary>
        /// Collects every Exercise stored as its own entry, skipping nulls, newest first; these are
        /// the exercises appended after the bundled list.
        /// </summary>
        private async Task<List<Exercise>> GetCustomExercises()
        {
            List<Exercise> customExercises = null;
            try
            {
                var response = await GetAll<Exercise>();
                response = response?.Where(w => w != null);
                customExercises = response?.OrderByDescending(w => w.DateCreatedLocal).ToList();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "CustomExercises", customExercises);
            }
            return customExercises;
        }

        /// <summary>
        /// customOnly bypasses the shared list and reads the stored exercises directly, so appended
        /// objects are not duplicated into the result.
        /// </summary>
        public async Task<List<Exercise>> GetExercisesAsync(bool customOnly = false)
        {
            if (customOnly)
                return await GetCustomExercises();

            // The shared list instance is returned as is, so changes a caller makes to it are seen
            // by every other reader.
            if (AkavacheDB.CacheExercises?.Count > 0)
                return AkavacheDB.CacheExercises;

            // A local load followed by appending the stored exercises. For example, 300 bundled
            // plus 2 stored gives a shared list of 302; a second call then returns at the check
            // above without appending again.
            AkavacheDB.CacheExercises = await GetAllExercisesWithChildrenAsync();

            var cex = await GetCustomExercises();
            if (cex?.Count > 0 && AkavacheDB.CacheExercises != null)
            {
                AkavacheDB.CacheExercises.AddRange(cex);
            }

            return AkavacheDB.CacheExercises;
        }

        /// <summary>
        /// Loads the bundled exercise list and puts it into AkavacheDB.CacheExercises; it returns
        /// that shared list, or a new empty list when the cache is still empty. With azureSync and
        /// an empty download, the in-memory list is left as it was and is returned.
        /// </summary>
        async Task<List<Exercise>> GetAllExercisesWithChildrenAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {
            List<Exercise> allExercises = new List<Exercise>();

            try
            {
                var le = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? $"{Settings.PreferredLanguageCode}" : $"{Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower()}";
                List<Exercise> cachedEx;
                if (azureSync)
                {
                    cachedEx = await CacheFromAzure<List<Exercise>>("CacheExercises", "exercises", lastModified, le);
                }
                else
                {
                    cachedEx = await CacheFromLocal<List<Exercise>>("CacheExercises", "exercises", le);
                }

                    if (cachedEx?.Count > 0)
                {
                    // ToList makes a copy, so the shared list is a new instance and not the object
                    // held by the cache layer.
                    AkavacheDB.CacheExercises = cachedEx.ToList();
                    // A backend refresh keeps the custom exercises that GetExercisesAsync appends.
                    if (azureSync) AkavacheDB.CacheExercises.AddRange(await GetCustomExercises() ?? new List<Exercise>());
                }
                    else if(!azureSync)
                {
                    AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No Key", $"Exercises cache key not found! azureSync:false lang:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                }

                if (AkavacheDB.CacheExercises?.Count > 0)
                {
                    allExercises = AkavacheDB.CacheExercises;
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"Exercises cache key not found! azureSync:{azureSync}" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }

            return allExercises;
        }

        /// <summary>
        /// Loads exercise steps in the current language from the backend or the local cache; an
        /// empty local read triggers ThrowNotFound.
        /// </summary>
        public async Task<List<ExerciseStep>> GetAllExerciseStepsAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {
            List<ExerciseStep> allExerciseSteps = new List<ExerciseStep>();

            try
            {
                var le = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? $"{Settings.PreferredLanguageCode}" : $"{Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower()}";
                if (azureSync)
                {
                    allExerciseSteps = await CacheFromAzure<List<ExerciseStep>>("CacheExerciseSteps", "ExerciseSteps", lastModified, le);
                }
                else
                {
                    allExerciseSteps = await CacheFromLocal<List<ExerciseStep>>("CacheExerciseSteps", "ExerciseSteps", le);
                    if (allExerciseSteps == null || allExerciseSteps.Count == 0)
                        AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No Key Exception", $"ExerciseSteps cache key not found! azureSync:false lang:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"ExerciseSteps cache key not found! azureSync:{azureSync}" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }
            return allExerciseSteps;
        }

        /// <summary>
        /// Same pattern for supplements, keyed "CacheSupplements" with a plain language code.
        /// </summary>
        public async Task<List<Supplement>> GetAllSupplementsAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {
            List<Supplement> result = new List<Supplement>();
            try
            {
                var le = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? $"{Settings.PreferredLanguageCode}" : $"{Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower()}";
                if (azureSync)
                {
                    result = await CacheFromAzure<List<Supplement>>("CacheSupplements", "Supplements", lastModified, le);
                }
                else
                {
                    result = await CacheFromLocal<List<Supplement>>("CacheSupplements", "Supplements", le);
                    if (result == null || result.Count == 0)
                        AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No Key Exception", $"Supplements cache key not found! azureSync:false lang:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"Supplements cache key not found! azureSync:{azureSync}" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }


            return result;
        }

        /// <summary>
        /// Loads the workout content list with the same "1/&lt;lang&gt;" segment as programs. The
        /// result is returned without touching CacheWorkouts; GetWorkoutByIdAsync assigns it there.
        /// </summary>
        public async Task<List<Workout>> GetAllCacheWorkoutsAsync(bool azureSync = false, bool updatePurchases = false, DateTimeOffset? lastModified = null)
        {
            List<Workout> result = new List<Workout>();
            try
            {
                var le = $"1/{(!string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? $"{Settings.PreferredLanguageCode}" : $"{Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower()}")}";
                if (azureSync)
                {
                    result = await CacheFromAzure<List<Workout>>("CacheWorkouts", "Workouts", lastModified, le);
                    updatePurchases = true;
                }
                else
                {
                    result = await CacheFromLocal<List<Workout>>("CacheWorkouts", "Workouts", le);
                    if (result == null || result.Count == 0)
                        AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No Key Exception", $"Workouts cache key not found! azureSync:false lang:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"Workouts cache key not found! azureSync:{azureSync}" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }

            return result;
        }

        /// <summary>
        /// Wraps the single-workout download as an observable. The catch only sees exceptions
        /// raised while the task is being created; a fault inside the download reaches subscribers
        /// as OnError.
        /// </summary>
        public IObservable<Workout> GetWorkoutRemoteAsync(int workoutId, DateTimeOffset? lastModified = null)
        {
            try
            {
                return GetWorkoutAsync(workoutId, lastModified).ToObservable();
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"Workout:{workoutId} cache key not found!" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
                return null;
            }
        }

        /// <summary>
        /// /*Implemented in case user wants to Re-download it from main list show and doesnt want to sync all data*/
        /// </summary>
        public Task<Workout> GetWorkoutAsync(int workoutId, DateTimeOffset? lastModified)
        {
            var (id, entityName, lang) = GetWorkoutRqParams(workoutId);
            return CacheFromAzure<Workout>(id, entityName, lastModified, lang);
        }

        /// <summary>
        /// Example: workout 42 with no preferred language and a Spanish culture gives ("Workout42",
        /// "Workout", "42/es"); the workout id takes the place of the "1" used in list requests.
        /// </summary>
        static (string id, string entityName, string lang) GetWorkoutRqParams(int workoutId)
        {
            return ($"Workout{workoutId}", "Workout", $"{workoutId}/{(!string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? $"{Settings.PreferredLanguageCode}" : $"{Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower()}")}");
        }

        /// <summary>
        /// /*Implemented in case user wants to Re-download it from main list show and doesnt want to sync all data*/
        /// </summary>
        public async Task<Workout> GetCacheWorkoutAsync(int workoutId)
        {
            var (id, entityName, lang) = GetWorkoutRqParams(workoutId);
            return await CacheFromLocal<Workout>(id, entityName, lang);
        }

        /// <summary>
        /// Loads muscles in the current language; an empty local read triggers ThrowNotFound.
        /// </summary>
        public async Task<List<Muscle>> GetAllMusclesAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {
            List<Muscle> result = new List<Muscle>(); ;
            try
            {
                var le = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? $"{Settings.PreferredLanguageCode}" : $"{Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower()}";
                if (azureSync)
                {
                    result = await CacheFromAzure<List<Muscle>>("CacheMuscles", "Muscles", lastModified, le);
                }
                else
                {
                    result = await CacheFromLocal<List<Muscle>>("CacheMuscles", "Muscles", le);
                    if (result == null || result.Count == 0)                    
                            AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No key", $"Muscles cache key not found! azureSync:false lang:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"Muscles cache key not found! azureSync:{azureSync}" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }

            return result;
        }

        /// <summary>
        /// Loads goals in the current language; an empty local read triggers ThrowNotFound.
        /// </summary>
        public async Task<List<Goal>> GetAllGoalsAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {
            List<Goal> result = new List<Goal>();
            try
            {
                var le = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? $"{Settings.PreferredLanguageCode}" : $"{Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower()}";
                if (azureSync)
                {
                    result = await CacheFromAzure<List<Goal>>("CacheGoals", "Goals", lastModified, le);
                }
                else
                {
                    result = await CacheFromLocal<List<Goal>>("CacheGoals", "Goals", le);
                    if (result == null || result.Count == 0)
                            AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No key", $"Goals cache key not found! azureSync:false lang:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"Goals cache key not found! azureSync:{azureSync}" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }

            return result;
        }

        /// <summary>
        /// The entity name here is the lower-case "equipments".
        /// </summary>
        public async Task<List<Equipment>> GetAllEquipmentsAsync(bool azureSync = false, DateTimeOffset? lastModified = null)
        {
            List<Equipment> result = new List<Equipment>(); ;
            try
            {
                var le = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? $"{Settings.PreferredLanguageCode}" : $"{Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower()}";
                if (azureSync)
                {
                    result = await CacheFromAzure<List<Equipment>>("CacheEquipments", "equipments", lastModified, le);
                }
                else
                {
                    result = await CacheFromLocal<List<Equipment>>("CacheEquipments", "equipments", le);
                    // Only local results are sorted by name; a backend result is returned in the
                    // order received.
                    if (result != null && result.ToList().Count > 0)                    
                            result = result.OrderBy(e => e.name).ToList();
                    else
                            AkavacheDB.ThrowNotFound(new KeyNotFoundException(), "No key", $"Equipments cache key not found! azureSync:false lang:" + Settings.CurrentCultureInfo.TwoLetterISOLanguageName);
                }
            }
            catch (Exception ex)
            {
                AkavacheDB.ThrowNotFound(ex, "No Key Exception", $"Equipments cache key not found! azureSync:{azureSync}" + $"lan:{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            }

            return result;
        }
        #endregion
    }
}
