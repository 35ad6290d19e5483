/*
 * Settings-screen view model that loads the user's preferences and the option lists for units,
 * language, theme colour and sync frequency, then applies each choice as soon as the bound
 * selection property is set. Loading runs when the view appears. The user record is written back
 * when the view disappears or a save command fires, but only while IsPageLoad is true. Backup and
 * restore are both gated by a license check: backup copies cached collections to named files, and
 * restore reads them back. Restore merges each file with what is currently cached, keeping one
 * entry per key, before saving the result to the Akavache store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers.File;
using Fitness.Shared.Resx;
using ixvaTec.Components;
using ixvaTec.Database;
using ixvaTec.Helpers;
using ixvaTec.Helpers.Controls;
using PopupEssentials;
using Xamarin.Forms;
using FitnessNotificationComponent = Fitness.Shared.Components.NotificationComponent;

namespace ixvaTec
{
    /// <summary>
    /// Selection setters call commands or helpers directly, so assigning a property from code, as
    /// GetData does, triggers the same side effects as a user pick.
    /// </summary>
    public class SettingsPageModel : BasePageModel
    {
        #region Private

        private UnitSystem selectedUnit;
        private Language selectedLanguage;
        private AppColor selectedColor;
        private SyncFreq selectedSyncFreq;

        #endregion

        #region INavigationParams

        /// <summary>
        /// Used only by SetPreferredColor to tint the status bar; it may be null, which that call
        /// tolerates with a null-conditional.
        /// </summary>
        public INavigationBarColor _navigationBarColor;

        #endregion

        #region Public
        public List<UnitSystem> Units { get; set; } = new List<UnitSystem>();

        public UnitSystem SelectedUnit
        {
            get => selectedUnit;
            // A null or id-0 selection is stored but neither copied to User nor saved. SaveClick
            // ends in SaveData, which writes only while IsPageLoad is true, so the assignment made
            // inside GetData during loading does not persist the user.
            set
            {
                selectedUnit = value;
                if (selectedUnit?.id > 0)
                {
                    // User must already be loaded here; GetData only assigns SelectedUnit inside
                    // its User null check.
                    User.UnitSystemId = selectedUnit.id;
                    SaveClick.Execute(selectedUnit);
                }
            }
        }

        public List<Language> Languages { get; set; } = new List<Language>();

        /// <summary>
        /// Filled by GetData; SaveData, the unit setter and BackupCachesToLocal all dereference it,
        /// so it must be loaded before any of them run.
        /// </summary>
        public Fitness.Shared.Database.Model.User User { get; set; }


        public List<AppColor> Colors { get; set; } = new List<AppColor>();

        public AppColor SelectedColor
        {
            get => selectedColor;
            set
            {
                selectedColor = value;
                // SetPreferredColor ignores null and the colour already stored, so the assignment
                // in GetData that restores the saved colour changes nothing.
                SetPreferredColor(SelectedColor);
            }
        }

        public Language SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                selectedLanguage = value;
                if (selectedLanguage?.id > 0)
                {
                    // The command ignores this argument and reads SelectedLanguage itself;
                    // SetPreferredCulture returns early when the code equals the stored one, which
                    // is the case when GetData restores the current language.
                    PreferredCultCommand.Execute(selectedLanguage);
                }
            }
        }

        public SyncInfo SyncInfo { get; set; }

        public List<SyncFreq> SyncFreqs { get; set; } = new List<SyncFreq>();

        public SyncFreq SelectedSyncFreq
        {
            get => selectedSyncFreq;
            set
            {
                selectedSyncFreq = value;
                if (selectedSyncFreq?.id > 0)
                {
                    // SetSyncFreq does not check IsPageLoad, so the assignment in GetData writes
                    // SyncInfo back to the store on every load, including the id-2 default when
                    // nothing valid was stored.
                    SyncFreqCommand.Execute(selectedSyncFreq);
                }
            }
        }

        #endregion

        public void GetUnits()
        {
            // Builds the list only once per instance, so later calls keep the same items that
            // SelectedUnit was matched against.
            if (Units != null && Units.Count > 0)
                return;

            // Ids 1 and 2 are compared with User.UnitSystemId in GetData.
            Units = new List<UnitSystem>
            {
                new UnitSystem{id=1, name= AppRes.MetricUnits },
                new UnitSystem{id=2, name= AppRes.ImperialUnits}
            };

            RaisePropertyChanged(nameof(Units));
        }

        public void GetLanguages()
        {
            // Replaces the list on each call, so any previous selection must be matched again;
            // GetSelectedLanguage does this by language code.
            ixvaTecDB db = new ixvaTecDB();
            Languages = db.GetLanguages();
            RaisePropertyChanged(nameof(Languages));
        }

        private void GetColors()
        {
            // Each Code is a hex string that is compared with Settings.PreferredColor to pick
            // SelectedColor and later passed to Color.FromHex; FirstOrDefault takes the first
            // entry if two codes match.
            Colors = new List<AppColor>
            {
                new AppColor(){ Name = AppRes.Blue, Code ="#2196F3"}
                ,new AppColor(){ Name= AppRes.Green, Code ="#3CB371" }
                ,new AppColor(){ Name= AppRes.Pink, Code="#FFC0CB" }
                ,new AppColor(){Name = AppRes.Red, Code="#FF0000" }
                ,new AppColor(){Name = AppRes.Violet, Code="#EE82EE"}
                ,new AppColor(){Name= AppRes.Brown, Code="#CD853F" }
            };

            RaisePropertyChanged(nameof(Colors));
        }


        private void GetSyncFreqs()
        {
            // These ids are what SyncInfo.SyncFreqId stores; GetData falls back to id 2 when no
            // positive id is stored.
            SyncFreqs = new List<SyncFreq>
            {
                new SyncFreq{ id = 1, name = AppRes.OnlyManual},
                new SyncFreq{ id = 2, name = AppRes.OnWifi},
                new SyncFreq{ id = 3, name = AppRes.Always }
            };

            RaisePropertyChanged(nameof(SyncFreqs));
        }

        /// <summary>
        /// Gates SaveData: true only between the end of the appearing load and the disappearing
        /// save.
        /// </summary>
        public bool IsPageLoad { get; set; }

        #region Public Constructors

        public SettingsPageModel(INavigationBarColor navigationBarColor)
        {
            _navigationBarColor = navigationBarColor;
        }

        #endregion

        #region Events

        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // IsPageLoad is set only after the awaited load, so setters fired while loading cannot
            // persist the user.
            AssignButton = true;
            await GetInitialData();
            IsPageLoad = true;
        }

        protected async override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            // The save must run before the flag is cleared, because SaveData writes the user only
            // while IsPageLoad is true; swapping these lines would drop the save.
            await SaveData();
            IsPageLoad = false;
        }

        #endregion

        #region Methods

        private void GetSelectedLanguage()
        {
            // SingleOrDefault yields null when no language has the stored code, which skips
            // PreferredCultCommand in the setter, and it throws if two languages share that code.
            SelectedLanguage = Languages?.SingleOrDefault(l => l.Code == Fitness.Shared.Helpers.Settings.PreferredLanguageCode);
            RaisePropertyChanged(nameof(SelectedLanguage));
        }

        public override async Task GetData()
        {
            // Order matters here: User is loaded first so the unit can be matched, and each option
            // list is built before its selection is matched against it.
            User = await UserComponent.GetUserPreferences();
            RaisePropertyChanged(nameof(User));

            GetLanguages();
            GetColors();
            GetSyncFreqs();

            GetSelectedLanguage();

            SelectedColor = Colors?.FirstOrDefault(l => l.Code == Fitness.Shared.Helpers.Settings.PreferredColor);

            RaisePropertyChanged("SelectedColor");

            if (User != null)
            {
                GetUnits();
                // Single requires User.UnitSystemId to be 1 or 2; any other value throws out of
                // GetData.
                SelectedUnit = Units.Single(u => u.id == User.UnitSystemId);
                RaisePropertyChanged(nameof(SelectedUnit));
            }

            var akavache = new AkavacheDB();
            SyncInfo = await akavache.Get<SyncInfo>("SyncInfo");
            // Example: a stored SyncFreqId of 3 selects Always, while a missing SyncInfo or an id
            // of 0 selects id 2, OnWifi.
            SelectedSyncFreq = SyncInfo?.SyncFreqId > 0 ? SyncFreqs.SingleOrDefault(s => s.id == SyncInfo.SyncFreqId) : SyncFreqs.SingleOrDefault(s => s.id == 2);
            RaisePropertyChanged(nameof(SelectedSyncFreq));
        }

        /// <summary>
        /// Each read of this property builds a new Command. An unlicensed result opens the purchase
        /// page and stops; otherwise the user must confirm before the backup runs.
        /// </summary>
        public Command BackupClick => new Command(async () =>
        {
            var islicensed = await LicenseComponent.CheckIfTrialAndReturnMessage(this.TotalCount, Fitness.Shared.Helpers.PageType.pagename.DataBackup);
            if (!islicensed)
            {
                await CoreMethods.PushPageModel<BuyProPageModel>(null, true);
                return;
            }

            if (await CoreMethods.DisplayAlert("", AppRes.DeleteMessage, AppRes.Backup, AppRes.Cancel))
            {
                await BackupCachesToLocal();
            }
        });

        /// <summary>
        /// Same DataBackup license gate and confirmation as BackupClick, followed by the restore.
        /// </summary>
        public Command RestoreClick => new Command(async () =>
        {
            var islicensed = await LicenseComponent.CheckIfTrialAndReturnMessage(this.TotalCount, Fitness.Shared.Helpers.PageType.pagename.DataBackup);
            if (!islicensed)
            {
                await CoreMethods.PushPageModel<BuyProPageModel>(null, true);
                return;
            }

            if (await CoreMethods.DisplayAlert("", AppRes.DeleteMessage, AppRes.Restore, AppRes.Cancel))
            {
                await RestoreFromLocalFile();
            }
        });

        /// <summary>
        /// Any parameter passed to Execute is ignored; SaveData runs with isAutoBackup null, so
        /// AutoBackup is left unchanged.
        /// </summary>
        public Command SaveClick => new Command(async () =>
        {
            await SaveData();
        });


        public Command PurchasesCommand => new Command(async () =>
        {
            await CoreMethods.PushPageModel<PurchasesPageModel>(null, true);
        });


        /// <summary>
        /// Runs SetSyncFreq, which reads SelectedSyncFreq rather than the command parameter.
        /// </summary>
        public Command SyncFreqCommand => new Command(async () =>
        {
            await SetSyncFreq();
        });

        public Command PreferredCultCommand => new Command(async () =>
        {
            await SetPreferredCulture(SelectedLanguage);
        });


        public async Task<bool> GetBackup<T>(string fileName, T list)
        {
            // Passes the value, file name and CoreMethods to FileOperations.Backup;
            // BackupCachesToLocal does not read the returned flag.
            return await FileOperations.Backup<T>(list, fileName, CoreMethods);
        }

        public async Task BackupCachesToLocal()
        {
            // The loading dialog is disposed when the using block exits, on success and after the
            // catch. The file names written here are the ones RestoreFromLocalFile reads, so
            // renaming one side means that data is not restored.
            using (await PopupEssentials.Dialogs.Create(AppRes.Loading, _navigation))
            {
                try
                {
                    using (var db = new ixvaTecDB())
                    {
                        //Workouts
                        var workouts = await db.GetAllLocalWorkouts();
                        // Each collection is written only when it has items; the user preferences
                        // are written only when not null.
                        if (workouts?.Count > 0)
                            await GetBackup("workouts", workouts);

                        //Workout Logs
                        var workoutlogs = await db.GetAllWorkoutLogs();
                        if (workoutlogs?.Count > 0)
                            await GetBackup("workoutlogs", workoutlogs);

                        //Programs
                        var programs = await db.GetAllLocalPrograms_async();
                        if (programs?.Count > 0)
                            await GetBackup("programs", programs);

                        //Schedules
                        var schedules = await db.GetAllWorkoutSchedules();
                        if (schedules?.Count > 0)
                            await GetBackup("schedules", schedules);

                        //BodyStats
                        var bodystats = await db.GetBodyStats();
                        if (bodystats?.Count > 0)
                            await GetBackup("bodystats", bodystats);

                        //ProgramLogs
                        var programlogs = await db.GetAllProgramLogs();
                        if(programlogs?.Count > 0)
                            await GetBackup("programlogs", programlogs);

                        //UserRatings
                        var userexercisesratedlist = await db.Get<List<EntityRating>>("UserExercisesRated");
                        if (userexercisesratedlist?.Count > 0)
                            await GetBackup("ratedexercises", userexercisesratedlist);

                        //Favorite Exercises
                        var favoriteexercises = await db.Get<List<int>>("CacheExerciseFavs");
                        if (favoriteexercises?.Count > 0)
                            await GetBackup("favoriteexercises", favoriteexercises);
                        
                        //Custom Exercises
                        var customexercises = await db.GetExercisesAsync(true);
                        if (customexercises?.Count>0)
                            await GetBackup("customexercises", customexercises);

                        //UserPreferences
                        var userpreferences = await db.Get<Fitness.Shared.Database.Model.User>("UserPreferences");
                        if (userpreferences != null)
                            await GetBackup("userpreferences", userpreferences);

                        // LastBackupDate reaches storage only through SaveData, which writes only
                        // while IsPageLoad is true.
                        User.LastBackupDate = DateTime.Now;

                        await SaveData();

                        FitnessNotificationComponent.ShowToast(AppRes.Backup + " " + AppRes.Saved, false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from any step skips every later collection and shows the
                    // failure toast instead of the saved one.
                    ex.Report();

                    FitnessNotificationComponent.ShowToast(AppRes.Backup + " " + AppRes.SaveFailed, false);

                }
            }
        }

        private async Task RestoreFromLocalFile()
        {
            // success becomes false only when an exception reaches this catch; the helpers return
            // booleans that are not read here.
            bool success = false;

            using (await PopupEssentials.Dialogs.Create(AppRes.Restore + " " + AppRes.Loading, _navigation))
            {

                try
                {
                    using (var db = new ixvaTecDB())
                    {
                        //Restore WorkoutLog
                        await RestoreGeneric<WorkoutLog>("workoutlogs");
                        //Restore BodyStats
                        await RestoreGeneric<BodyStats>("bodystats");
                        //Restore ProgramLogs
                        await RestoreGeneric<ProgramLog>("programlogs");
                        //Restore Custom Exercises
                        await RestoreGeneric<Exercise>("customexercises");

                        //Restore Programs
                        await Restore<Program>("programs");
                        //Restore WorkoutSchedules
                        await Restore<WorkoutSchedule>("schedules");
                        //Restore Workouts
                        await Restore<Workout>("workouts");

                        //Restore User
                        await RestoreNonList<Fitness.Shared.Database.Model.User>("userpreferences");
                        // Restore User Ratings
                        await RestoreNonList<List<EntityRating>>("ratedexercises");
                        // Restore Favorite Exercises
                        await RestoreNonList<List<int>>("favoriteexercises");

                    }


                    success = true;
                }
                catch (Exception ex)
                {
                    ex.Report();
                }
            }
            // Runs after the using block, so the loading dialog is disposed before either outcome
            // is reported.
            FitnessNotificationComponent.ShowToast(AppRes.Restore + " " + (success ? AppRes.Saved : AppRes.SaveFailed), false);
        }


        /// <summary>
        /// Reads one value from the named file and stores it under a cache key chosen by its
        /// runtime type. A null read returns false. A type that no case matches is read but not
        /// stored, and the method still returns true.
        /// </summary>
        private async Task<bool> RestoreNonList<T>(string fileName)
        {
            bool success = false;

            // This read sits outside the try, so an exception from it propagates to
            // RestoreFromLocalFile and stops the remaining restores.
            var restored = await FileOperations.Restore<T>(fileName, CoreMethods);

            try
            {
                if (restored != null)
                {
                    using (var db = new ixvaTecDB())
                    {
                        switch (restored)
                        {
                            case Fitness.Shared.Database.Model.User user:
                                // User preferences from the file replace the cached ones outright,
                                // with no merge.
                                await db.Save(restored, "UserPreferences");
                                break;

                            case List<int> intList:
                                // intList is the same object as restored, so local favourite ids
                                // appended to it are included in the save. Example: file [3,5] and
                                // cache [5,8]: 5 is found and skipped, 8 is not found and is
                                // appended, and [3,5,8] is saved.
                                var favexercises = await db.Get<List<int>>("CacheExerciseFavs");
                                if (favexercises?.Count > 0)
                                {
                                    foreach (var i in favexercises)
                                    {
                                        if (intList.SingleOrDefault(r => r == i) == 0)
                                            intList.Add(i);
                                    }
                                }
                                await db.Save(restored, "CacheExerciseFavs");
                                await db.UpdateExercisesWithFavoriteAndRating(null, true);
                                break;

                            case List<EntityRating> ratings:            

                                var ratedexercises = await db.Get<List<EntityRating>>("UserExercisesRated");
                                if (ratedexercises?.Count > 0)
                                {
                                    foreach(var r in ratedexercises)
                                    {
                                        // A local rating is kept only when the file has no rating
                                        // with the same EntityId and EntityTypeId; on a match the
                                        // file's rating wins. Duplicates in the file make
                                        // SingleOrDefault throw, which ends in the catch with a
                                        // false result.
                                        if(ratings.SingleOrDefault(q=>q.EntityId==r.EntityId && q.EntityTypeId==r.EntityTypeId)==null)
                                            ratings.Add(r);
                                    }
                                }
                                await db.Save(restored, "UserExercisesRated");

                                break;
                        }
                    }

                    success = true;

                }
                else
                    success = false;

            }
            catch (Exception ex)
            {
                // The restored value is attached to the report, and the method returns false.
                ex.Report(restored);
            }

            return success;

        }


        /// <summary>
        /// Merges a restored list of workouts, schedules or programs with the cached items of the
        /// same type and saves each item under its Key. Cached items whose key is absent from the
        /// file are appended. Only Workout, WorkoutSchedule and Program are handled by the
        /// switches; for any other T, nothing is merged or saved, yet the result is true.
        /// </summary>
        private async Task<bool> Restore<T>(string fileName)
        {
            bool success = false;

            // As in the other helpers, this read is outside the try, so its exceptions reach the
            // caller instead of the catch below.
            var restored = await FileOperations.Restore<List<T>>(fileName, CoreMethods);

            try
            {
                if (restored?.Count > 0)
                {
                    using (var akavache = new AkavacheDB())
                    {
                        //Get what is currently stored into akavache
                        var currentStorage = (await akavache.GetAll<T>()).ToList();
                        if (currentStorage.Any())
                        {
                            foreach (var item in currentStorage)
                            {
                                switch (item)
                                {
                                    case Workout item1:
                                        var localWorkout = item1;
                                        // The cast through object views the generic list as
                                        // List<Workout>; this works because T is Workout whenever
                                        // this case matches.
                                        var exists = ((object)restored as List<Workout>).SingleOrDefault(r => r.Key == localWorkout.Key);
                                        if (exists == null) //dodati nov zapis, ako ne postoji vo listata
                                            restored.Add(item);
                                        else if (exists.DateCreatedLocal > localWorkout.DateCreatedLocal)
                                        {
                                            ((object)restored as List<Workout>).Remove(localWorkout);
                                            ((object)restored as List<Workout>).Add(exists);
                                        }

                                        break;
                                    case WorkoutSchedule item2:
                                        var localSchedule = item2;
                                        // Schedules have no date comparison: when the key is
                                        // already in the file, the file's version is kept.
                                        if (((object)restored as List<WorkoutSchedule>).SingleOrDefault(r => r.Key == localSchedule.Key) == null)
                                            restored.Add(item);
                                        break;
                                    case Program item3:
                                        var localProgram = item3;
                                        var existsProg = ((object)restored as List<Program>).SingleOrDefault(r => r.Key == localProgram.Key);
                                        if (existsProg == null)
                                            restored.Add(item);
                                        else if (existsProg.DateCreatedLocal > localProgram.DateCreatedLocal)
                                        {
                                            ((object)restored as List<Program>)?.Remove(localProgram);
                                            ((object)restored as List<Program>)?.Add(existsProg);
                                        }

                                        break;
                                }
                            }
                        }


                        //Update current Akavache with restored files
                        foreach (var o in restored)
                        {
                            // Each item is saved under its own Key, so a restored item overwrites
                            // the cached entry with the same key.
                            switch (o)
                            {
                                case Workout item:
                                    await akavache.Save(o, item.Key);
                                    break;
                                case Program item:
                                    await akavache.Save(o, item.Key);
                                    break;
                                case WorkoutSchedule item:
                                    await akavache.Save(o, item.Key);
                                    break;
                            }
                        }
                    }

                    success = true;

                }
                else
                    success = false;

            }
            catch (Exception ex)
            {
                ex.Report(restored);
            }

            return success;
        }


        /// <summary>
        /// Merges by DateModified for ITable types. For each cached item, a key missing from the
        /// file is appended, and a file entry older than the cached one is replaced by it. Example:
        /// file entry with Key A modified on day 1 and cached entry with Key A modified on day 5
        /// means the cached one is saved; with the days reversed, the file's entry is kept.
        /// </summary>
        private async Task<bool> RestoreGeneric<T>(string fileName) where T : class, ITable
        {
            bool success = false;

            var restored = await FileOperations.Restore<List<T>>(fileName, CoreMethods);

            try
            {
                if (restored?.Count > 0)
                {
                    using (var akavache = new AkavacheDB())
                    {
                        //Get what is currently stored into akavache
                        var currentStorage = (await akavache.GetAll<T>()).ToList();
                        if (currentStorage.Any())
                        {
                            foreach (var currentObj in currentStorage)
                            {
                                // SingleOrDefault throws when the file holds two entries with the
                                // same key, which sends control to the catch and returns false.
                                var oldobj = restored.SingleOrDefault(r => r.Key == currentObj.Key);
                                if (oldobj == null)
                                    restored.Add(currentObj);
                                else if (oldobj.DateModified < currentObj.DateModified)
                                {
                                    restored.Remove(oldobj);
                                    restored.Add(currentObj);
                                }
                            }
                        }

                        //Update current Akavache with restored files
                        foreach (var o in restored)
                        {
                            // The whole merged list is written back, including cached items that
                            // were unchanged.
                            await akavache.Save(o, o.Key);
                        }
                    }

                    success = true;

                }
                else
                    success = false;

            }
            catch (Exception ex)
            {
                ex.Report(restored);
            }

            return success;
        }

        private void SetPreferredColor(AppColor colorSelected)
        {
            try
            {
                // Returning early for null or for the colour already stored means reselecting the
                // current colour tracks no event and touches no resources.
                if (colorSelected == null)
                    return;
                if (colorSelected.Code == Fitness.Shared.Helpers.Settings.PreferredColor)
                    return;

                EventComponent.TrackEvent("SelectedColor", "Color", selectedColor.Name);

                Fitness.Shared.Helpers.Settings.PreferredColor = colorSelected.Code;
                // The shared resource receives the hex string itself, while the status bar gets
                // the parsed colour with its luminosity reduced by 0.01.
                Application.Current.Resources["backgroundColor"] = colorSelected.Code;
                var color = Color.FromHex(colorSelected.Code);
                AppSettings.SetGradientColors();
                _navigationBarColor?.SetStatusBarColor(color.AddLuminosity(-0.01));
            }
            catch (Exception e)
            {
                // The error is reported with the chosen colour and is not rethrown to the setter.
                e.Report(colorSelected);
            }
        }

        private async Task<bool> SetSyncFreq()
        {
            // Returns false without writing when nothing is selected. Otherwise it creates
            // SyncInfo if none was loaded, stores the selected id and returns the save result, or
            // false after a reported exception.
            if (SelectedSyncFreq == null)
                return false;

            bool success = false;

            try
            {
                if (SyncInfo == null)
                    SyncInfo = new SyncInfo();

                SyncInfo.SyncFreqId = SelectedSyncFreq.id;

                using (var db = new AkavacheDB())
                {
                    success = await db.Save(SyncInfo, "SyncInfo");
                }
            }
            catch (Exception ex)
            {
                ex.Report(SyncInfo);
            }

            return success;
        }

        private async Task SetPreferredCulture(Language selectedLanguage)
        {
            try
            {
                // If reading the field throws, for example with no language selected, the method
                // returns without changes. A code equal to the stored one also returns, which
                // keeps GetData's restore from prompting.
                if (this.selectedLanguage.Code == Fitness.Shared.Helpers.Settings.PreferredLanguageCode)
                    return;
            }
            catch (Exception)
            {
                return;
            }

            try
            {
                if (await CoreMethods.DisplayAlert("", AppRes.DeleteMessage, AppRes.OK, AppRes.Cancel))
                {
                    bool cancelled = false;
                    using (await PopupEssentials.Dialogs.Create(AppRes.Loading, _navigation))
                    {

                        while (!cancelled)
                        {
                            // The code comes from the parameter, but the full name is read from
                            // the SelectedLanguage property; both refer to the same language when
                            // called through PreferredCultCommand.
                            Fitness.Shared.Helpers.Settings.PreferredLanguageCode = selectedLanguage.Code;
                            Fitness.Shared.Helpers.Settings.PreferredLanguageName = SelectedLanguage.Fullcode;

                            var db = new ixvaTec.Database.ixvaTecDB();
                            await db.GetAzureData(true);

                            cancelled = true;

                            await CoreMethods.DisplayAlert("", AppRes.AppLanguageInfo, AppRes.OK);

                        } 
                    }
                    
                }
                else
                {
                    // Declining re-selects the stored language, resetting the picker; because its
                    // code equals the stored one, the command this re-triggers returns at once.
                    GetSelectedLanguage();
                }

            }
            catch (Exception e)
            {
                e.Report(selectedLanguage);
            }
        }

        /// <summary>
        /// isAutoBackup true turns auto backup on only after a license check; an unlicensed user
        /// gets AutoBackup false and the purchase page, and the method returns without saving. null
        /// or false leave AutoBackup unchanged. The same User instance is returned on every path.
        /// </summary>
        public async Task<Fitness.Shared.Database.Model.User> SaveData(bool? isAutoBackup = null)
        {
            try
            {

                if (isAutoBackup != null && isAutoBackup == true)
                {
                    var islicensed = await LicenseComponent.CheckIfTrialAndReturnMessage(this.TotalCount, Fitness.Shared.Helpers.PageType.pagename.DataBackup);
                    if (!islicensed)
                    {
                        User.AutoBackup = false;
                        await CoreMethods.PushPageModel<BuyProPageModel>(null, true);
                        return User;
                    }
                    User.AutoBackup = isAutoBackup.Value;
                }

                // Writing only while the page is loaded keeps the selection setters fired during
                // GetData from saving a user that is still being set up.
                if (IsPageLoad)
                    await UserComponent.SaveUser(User);
            }
            catch (Exception e)
            {
                // Failures are reported with AkavacheDB.UserPreferences, and User is still
                // returned.
                e.Report(AkavacheDB.UserPreferences);
            }

            return User;
        }

        #endregion

    }
}
