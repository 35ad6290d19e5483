/*
 * Base view model for list pages: it holds the filter lists (levels, genders, places, exercise
 * categories) and the selected filter values, matches search text against item names, and serves
 * shared commands for help, filtering, scheduling and back navigation. A page usually calls
 * GetDataAndFilters. That fills the lists, picks the first selections through LoadInitialFilters,
 * then loads data through GetInitialData, which wraps the overridable GetData. Changing a selected
 * filter through its setter starts the overridable FindAsync without awaiting it, so derived
 * models supply both the loading and the searching. The built-in lists put an "all" entry with id
 * 0 first.
 */
using ixvaTec.Database;
using ixvaTec.Models;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using PopupEssentials;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Fitness.Shared.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ixvaTec.Components;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using System.Threading;
using System.Threading.Tasks;

namespace ixvaTec
{
    public class BasePageModel : BaseSettingsModel
    {
        public CancellationToken Ct { get; set; }
        public CancellationTokenSource Cts { get; set; } = new CancellationTokenSource();
        public PageType.pagename pagename { get; set; }
        /// <summary>
        /// The getter builds a new Command on each read, as do the other command properties here,
        /// so bindings get a fresh instance every time they read it.
        /// </summary>
        public Command btnHelp_Clicked
        {
            get => new Command(async () => await ShowHelp());
        }

        bool isLoggedIn;
        /// <summary>
        /// GetLoggedIn is virtual, so an override runs from here before the derived constructor
        /// body has run.
        /// </summary>
        public BasePageModel()
        {
            GetLoggedIn();
        }
        public bool IsLoggedIn
        {
            get => isLoggedIn;
            set => SetProperty(ref isLoggedIn, value);
        }

        bool isTagVisible;
        public bool IsTagVisible
        {
            get => isTagVisible;
            set => SetProperty(ref isTagVisible, value);
        }

        /// <summary>
        /// Plain auto-property without change notification; it is only set around
        /// GetDataAndFilters.
        /// </summary>
        public bool IsLoading { get; set; }

        string infoText;
        public string InfoText
        {
            get => infoText;
            set => SetProperty(ref infoText, value);
        }

        bool isLabelVisible;
        public bool IsLabelVisible
        {
            get => isLabelVisible;
            set
            {
                SetProperty(ref isLabelVisible, value);
            }
        }

        bool assignButton;
        public bool AssignButton
        {
            get => assignButton;
            set
            {
                SetProperty(ref assignButton, value);
            }
        }

        string searchPlaceHolder;
        public string SearchPlaceHolder
        {
            get => searchPlaceHolder;
            set
            {
                SetProperty(ref searchPlaceHolder, value);
            }
        }

        /// <summary>
        /// Cancels the given source when its token supports cancellation and returns true in every
        /// case.
        /// </summary>
        public bool OnCancelled(CancellationTokenSource  CancellationTokenSource)
        {
            if (CancellationTokenSource.Token.CanBeCanceled)
            {
                CancellationTokenSource.Cancel();
            }
            return true;
        }

        public virtual void GetLoggedIn()
        {
            IsLoggedIn = Settings.IsLoggedIn;
        }

        /// <summary>
        /// Case-insensitive name search. Items whose name contains the whole trimmed text come
        /// first, sorted by name. For multi-word text, items matching any single word follow,
        /// ranked by how many words they match. Example with "bench press" over "Bench Press",
        /// "Incline Bench" and "Leg Press": the whole match gives [Bench Press]; word matches give
        /// [Bench Press, Incline Bench, Bench Press, Leg Press]. Ranking gives Bench Press (2),
        /// Incline Bench (1), Leg Press (1), and the final Distinct yields Bench Press, Incline
        /// Bench, Leg Press. Empty or whitespace text returns every item in its original order.
        /// </summary>
        public IEnumerable<T> FullTextSearch<T>(IEnumerable<T> allData) where T : class, ITable
        {
            var data = allData.ToList();
            if (!String.IsNullOrWhiteSpace(SearchText))
            {
                // Split breaks on any whitespace and drops empty entries, so repeated or trailing
                // spaces yield no empty word; the whole-text match below ignores the outer spaces.
                string[] searchWords = (SearchText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                // Matches containing the whole phrase; this list is the head of the result and
                // receives the word matches below.
                var equalData = data?.Where((i) => i.name.ToLower().Contains(SearchText.Trim().ToLower())).OrderBy(e => e.name).ToList();
                // A single word is already covered by the whole-text match, so word matching only
                // runs for two or more words.
                if (searchWords.Length > 1)
                {
                    var multiWordsResult = new List<T>();
                    foreach (var searchTerm in searchWords)
                    {
                        // Each word's matches are sorted by name, so items with equal counts keep
                        // the order of the first word that found them.
                        var searchTermdata = data?.Where((i) => i.name.ToLower().Contains(searchTerm.ToLower())).OrderBy(e => e.name).ToList();
                        if (searchTermdata.Any()) multiWordsResult.AddRange(searchTermdata);
                    }
                    if (multiWordsResult?.Count > 0)
                    {
                        // GroupBy uses T's default equality, and each group's size is the number
                        // of words the item matched. OrderByDescending is stable, so ties keep
                        // first-seen order. SelectMany and Distinct flatten each group back to one
                        // entry.
                        multiWordsResult = multiWordsResult
                                    .GroupBy(e => e)
                                    .Select(g => new { exercise = g, count = g.Count() })
                                    .OrderByDescending(result => result.count)
                                    .Select(result => result.exercise)
                                    .SelectMany(e => e)
                                    .Distinct().ToList();
                        // Appending after the whole-text matches keeps them ahead. The Distinct
                        // below keeps only the first occurrence of an item found both ways.
                        equalData?.AddRange(multiWordsResult);
                    }
                }
                data = equalData?.Distinct().ToList();
            }

            return data;
        }
        /// <summary>
        /// Order matters: the lists must exist before LoadInitialFilters, which takes element [0]
        /// as the default. Data is loaded last, using the chosen filters. Because the selections go
        /// through their setters, FindAsync may also start during LoadInitialFilters.
        /// </summary>
        public async Task GetDataAndFilters(bool loadExerciseCategories = true, bool includePlaces = true, SelectedFilters selectedFilters = null)
        {
            IsLoading = true;
            if (Levels == null || Levels.Count == 0) GetLevels();
            if (Genders == null || Levels.Count == 0) GetGenders();
            if (includePlaces) { if (Places == null || Levels.Count == 0) GetPlaces(); }
            if (loadExerciseCategories) { if (ExerciseCategories == null || Levels.Count == 0) await GetExerciseCategories(); }
            LoadInitialFilters(selectedFilters);
            await GetInitialData();
            IsLoading = false;
        }
        public int TotalCount { get; set; }

        /// <summary>
        /// With includeAll false there is no id 0 entry, so element [0], the default selection in
        /// LoadInitialFilters, becomes the id 1 entry.
        /// </summary>
        public void GetGenders(bool includeAll = true)
        {
            Genders = new List<Fitness.Shared.Database.Gender>();
            // Id 0 marks the "all genders" choice, matching the id 0 "all" entries of the other
            // filter lists.
            if (includeAll) Genders.Add(new Fitness.Shared.Database.Gender { id = 0, name = AppRes.AllGenders });
            Genders.Add(new Fitness.Shared.Database.Gender { id = 1, name = AppRes.Man });
            Genders.Add(new Fitness.Shared.Database.Gender { id = 2, name = AppRes.Woman });
            RaisePropertyChanged("Genders");
        }

        /// <summary>
        /// Rebuilds the fixed level list with the "all" entry at index 0 and notifies bindings by
        /// name.
        /// </summary>
        public void GetLevels()
        {
            Levels = new List<Level> {
                new Level{ id = 0, name=AppRes.AllLevels },
                new Level{ id = 1, name = AppRes.Beginner},
                new Level{ id = 2, name = AppRes.Intermediate},
                new Level{ id = 3, name = AppRes.Advanced},
            };

            RaisePropertyChanged("Levels");
        }

        /// <summary>
        /// Virtual so derived pages can supply another place list; LoadInitialFilters still takes
        /// element [0] as the default.
        /// </summary>
        public virtual void GetPlaces()
        {
            Places = new List<Place> {
                new Place{ id = 0, name=AppRes.AllPlaces },
                new Place{ id = 1, name = AppRes.Gym},
                new Place{ id = 2, name = AppRes.Home}
            };

            RaisePropertyChanged("Places");
        }

        /// <summary>
        /// Loads categories from the local database once. A non-empty list is left as is, and an
        /// empty query result leaves the property unchanged.
        /// </summary>
        public async Task GetExerciseCategories()
        {
            var db = new ixvaTecDB(true);
            if(ExerciseCategories == null || ExerciseCategories.Count == 0)
            {
                var data = await db.GetAllExerciseCategoriesAsync();
                if (data?.Count > 0)
                {
                    // Turns each stored image name into an embedded-resource path under
                    // ixvaTec.Images.Categories. The objects are changed in place before the list
                    // is copied.
                    data = data?.Select(e => { e.imageurl = $"resource://ixvaTec.Images.Categories.{e.imageurl}"; return e; }).ToList();
                    var allCategories = new ExerciseCategory
                    {
                        id = 0,
                        name = AppRes.AllExerciseCategories
                    };
                    ExerciseCategories = data.ToList();
                    // The synthetic "all" entry (id 0) goes first, so ExerciseCategories[0] is the
                    // default in LoadInitialFilters.
                    ExerciseCategories.Insert(0, allCategories);
                    RaisePropertyChanged("ExerciseCategories");
                }
            }
        }

        public List<ixvaTec.Helpers.Models.Sorting> Sortings { get; set; }

        public List<ExerciseCategory> ExerciseCategories { get; set; }

        public List<Place> Places { get; set; }

        public List<Level> Levels { get; set; }

        public List<Gender> Genders { get; set; }

        private Gender selectedGender;
        /// <summary>
        /// The setter raises no change notification, and LoadInitialFilters raises it by name.
        /// </summary>
        public Gender SelectedGender
        {
            get => selectedGender;
            set
            {

                // The null-safe id comparison treats null and a real entry as different, so a
                // first assignment starts FindAsync. An equal id only swaps the object reference.
                // FindAsync is not awaited, and its exceptions are not observed here.
                if (selectedGender?.id != value?.id)
                {
                    selectedGender = value;
                    FindAsync();
                }
                else
                {
                    selectedGender = value;
                }
            }
        }

        private bool showOnlyOfflineData;
        public bool ShowOnlyOfflineData
        {
            get => showOnlyOfflineData;
            set
            {
                // Setting the same value returns early, so FindAsync only runs on a real change.
                if (value == showOnlyOfflineData)
                    return;
                showOnlyOfflineData = value;
                FindAsync();
            }
        }

        bool isOfflineFilterVisible;
        public bool IsOfflineFilterVisible
        {
            get => isOfflineFilterVisible;
            set => SetProperty(ref isOfflineFilterVisible, value);
        }

        private Level selectedLevel;
        public Level SelectedLevel
        {
            get => selectedLevel;
            set
            {
                if (selectedLevel?.id != value?.id)
                {
                    selectedLevel = value;
                    FindAsync();
                }
                else
                {
                    selectedLevel = value;
                }
            }
        }

        private Place selectedPlace;
        public Place SelectedPlace
        {
            get => selectedPlace;
            set
            {
                if (selectedPlace?.id != value?.id)
                {
                    selectedPlace = value;
                    FindAsync();
                }
                else
                {
                    selectedPlace = value;
                }
            }
        }

        private ExerciseCategory selectedExerciseCategory;
        public ExerciseCategory SelectedExerciseCategory
        {
            get => selectedExerciseCategory;
            set
            {
                // Unlike the other filters, a change only starts FindAsync when a category was
                // already selected, so the first assignment from null never triggers a search.
                if (selectedExerciseCategory != null && selectedExerciseCategory.id != value?.id)
                {
                    selectedExerciseCategory = value;
                    FindAsync();
                }
                else
                {
                    selectedExerciseCategory = value;
                }
            }
        }

        public bool IsFilterOpen { get; set; }

        bool isWorkoutPage;
        public bool IsWorkoutPage
        {
            get => isWorkoutPage;
            set => SetProperty(ref isWorkoutPage, value);
        }

        bool isWorkoutLogPage;
        public bool IsWorkoutLogPage
        {
            get => isWorkoutLogPage;
            set => SetProperty(ref isWorkoutLogPage, value);
        }

        bool isGoalWorkoutProgramPage;

        public bool IsGoalWorkoutProgramPage
        {
            get => isGoalWorkoutProgramPage;
            set => SetProperty(ref isGoalWorkoutProgramPage, value);
        }

        private bool showUnfinished;
        /// <summary>
        /// Any change of the flag starts FindAsync; the else branch rewrites the same value.
        /// </summary>
        public bool ShowUnfinished
        {
            get => showUnfinished;
            set
            {
                if (showUnfinished != value)
                {
                    showUnfinished = value;
                    FindAsync();
                }
                else
                {
                    showUnfinished = value;
                }
            }
        }

        /// <summary>
        /// Each run toggles IsFilterOpen, hides the info label when the filter opens, sets the page
        /// flags from the argument, and then opens the filter popup bound to this model.
        /// </summary>
        public virtual Command<PageType.pagename> FilterCommand
        {
            get => new Command<PageType.pagename>(async (pageName) =>
            {

                IsFilterOpen = !IsFilterOpen;
                if (IsLabelVisible && IsFilterOpen) IsLabelVisible = false;
                IsWorkoutPage = pageName == PageType.pagename.WorkoutList;
                IsGoalWorkoutProgramPage = pageName == PageType.pagename.GoalWorkoutProgram;
                await PromptDialogs.PushNewPopup(new FilterPopupPage(this));
            });
        }

        public string SearchText { get; set; }

        /// <summary>
        /// Reloads through GetInitialData, so failures are reported rather than thrown back to the
        /// refresh control.
        /// </summary>
        public Command PullToRefreshCommand
        {
            get => new Command(async () => await GetInitialData());
        }
        /// <summary>
        /// Speaks a sample phrase. On failure the exception is reported with the stored speech
        /// volume as context.
        /// </summary>
        public Command SoundTestCommand
        {
            get => new Command(async () =>
            {
                try
                {
                    await SetExecutionComponent.TextToSpeech(AppRes.SpeechNextSet);
                }
                catch (Exception e)
                {
                    ExceptionComponent.Report(e, "Volume", AkavacheDB.UserPreferences.SpeechVolume);
                }
            });
        }

        public Command OnScheduleClick
        {
            get => new Command(async (obj) => await ScheduleInCalendar(obj));
        }

        /// <summary>
        /// Dispatches on the runtime type. A locked workout or program opens the purchase page with
        /// a request naming its product; an unlocked one opens the schedule page with it. A
        /// ProgramLog opens the schedule page with true, and any other object does nothing.
        /// </summary>
        public async Task ScheduleInCalendar(object obj)
        {
            if (obj is Workout)
            {
                var workout = obj as Workout;
                if (workout.isLocked == true)
                    await this.CoreMethods.PushPageModel<BuyProPageModel>(new BuyProRQ { productid = workout.IAPid, lblTrialMessageVisible = true, BuyWorkoutText = AppRes.BuyWorkout, workoutId = workout.id });
                else
                    await this.CoreMethods.PushPageModel<SchedulePageModel>(new List<Workout> { workout });
            }
            else if (obj is ProgramLog)
                await this.CoreMethods.PushPageModel<SchedulePageModel>(true);
            else if (obj is Program)
            {
                var program = obj as Program;
                EventComponent.TrackEvent("TrackProgramClick");
                if (program.isLocked == true)
                    await this.CoreMethods.PushPageModel<BuyProPageModel>(new BuyProRQ { productid = program.IAPid, lblTrialMessageVisible = true, BuyWorkoutText = AppRes.BuyProgram, program = program });
                else
                    await this.CoreMethods.PushPageModel<SchedulePageModel>(program);
            }
        }

        /// <summary>
        /// Priority for place, level and gender: with reset, element [0] (the "all" entry); without
        /// it, the passed filter, else the current selection, else element [0]. Each assignment
        /// goes through a setter that may start FindAsync, so one call can start several searches.
        /// </summary>
        public virtual void LoadInitialFilters(SelectedFilters selectedFilters = null, bool reset = false)
        {
            // The category takes the passed filter, else keeps the current one, else the first
            // entry. It stays null when no categories are loaded.
            SelectedExerciseCategory = selectedFilters?.ExerciseCategory ?? (SelectedExerciseCategory != null ? SelectedExerciseCategory : (ExerciseCategories != null ? ExerciseCategories[0] : null));
            RaisePropertyChanged("SelectedExerciseCategory");
            if (Places != null)
            {
                SelectedPlace = !reset ? (selectedFilters?.Place ?? (SelectedPlace != null ? SelectedPlace : Places[0])) : Places[0];
                RaisePropertyChanged("SelectedPlace");
            }
            if (Levels != null)
            {
                SelectedLevel = !reset ? (selectedFilters?.Level ?? (SelectedLevel != null ? SelectedLevel : Levels[0])) : Levels[0];
                RaisePropertyChanged("SelectedLevel");
            }
            if (Genders != null)
            {
                SelectedGender = !reset ? (selectedFilters?.Gender ?? (SelectedGender != null ? SelectedGender : Genders[0])) : Genders[0];
                RaisePropertyChanged("SelectedGender");
            }

        }

        /// <summary>
        /// Shows a loading dialog while GetData runs; the using block closes it even when GetData
        /// throws.
        /// </summary>
        public async Task GetInitialData()
        {
            using (await Dialogs.Create(AppRes.Loading, _navigation))
            {
                try
                {
                    await GetData();
                }
                catch (Exception e)
                {
                    // The exception is reported and swallowed, so callers such as pull-to-refresh
                    // carry on.
                    ExceptionComponent.Report(e, nameof(GetInitialData), nameof(BasePageModel));
                }
            }
        }

        /// <summary>
        /// Default does nothing; derived pages override it to fetch their items.
        /// </summary>
        public virtual async Task GetData()
        {
            await Task.FromResult(true);
        }

        public string Title { get; set; }

        public Workout Workout { get; set; }

        /// <summary>
        /// Starts FindAsync without awaiting it.
        /// </summary>
        public Command SearchClick
        {
            get => new Command(() => FindAsync());
        }

        /// <summary>
        /// Calls LoadInitialFilters with reset set, so place, level and gender return to their
        /// first entries.
        /// </summary>
        public Command ResetCommand
        {
            get => new Command(() => LoadInitialFilters(null, true));
        }

        public Command OnDeleteClick
        {
            get => new Command(async (obj) => await this.DeleteClick(obj));
        }

        /// <summary>
        /// Default search does nothing and completes at once; derived pages override it to query
        /// with the current filters.
        /// </summary>
        public virtual Task FindAsync()
        {
            return Task.FromResult(true);
        }

        public async Task navigateBackButtonToRoot(bool animate)
        {
            await CoreMethods.PopToRoot(animate);
        }

        public virtual async Task ShowHelp()
        {
            // Opens help only when no popup is shown, so repeated taps don't stack popups.
            if (!PopupNavigation.Instance.PopupStack.Any())
            {
                string info = null;
                string swipeInfo = null;
                string btnNew = null;
                string btnBottomLog = null;
                string btnBottom = null;

                // Builds the popup texts for the current page. Pages without a case leave every
                // text null and still open the popup.
                switch (pagename)
                {
                    case PageType.pagename.Calculators:
                        info = AppRes.InfoNoBodystats;
                        info += $"{AppRes.Sync}: {AppRes.SyncInfo}";
                        break;
                    case PageType.pagename.Supplements:
                    case PageType.pagename.Supplementstop:
                        swipeInfo = $"* {AppRes.InfoSwipeDeleteItem}";
                        info = AppRes.InfoFilters;
                        btnNew = AppRes.New;
                        info += $"{AppRes.Sync}: {AppRes.SyncInfo}";
                        break;
                    case PageType.pagename.Schedule:
                        info = $"* {AppRes.InfoFilters}" + Environment.NewLine;
                        info += $"* {AppRes.InfoSchedule}";
                        swipeInfo = $"* {AppRes.InfoSwipeDeleteItem}";
                        btnNew = AppRes.New;
                        info += $"{AppRes.Sync}: {AppRes.SyncInfo}";
                        break;
                    case PageType.pagename.WorkoutList:
                        info = $"* {AppRes.InfoPrintWorkout}" + Environment.NewLine;
                        info += $"* {AppRes.ReorderExercises}" + Environment.NewLine;
                        info += $"* {AppRes.InfoSchedule}";
                        swipeInfo = $"* {AppRes.InfoWorkoutLogMiddle}" + Environment.NewLine;
                        swipeInfo += $"* {AppRes.InfoSwipeDeleteItem}" + Environment.NewLine;
                        swipeInfo += $"* {AppRes.HoldToEditExercise}" + Environment.NewLine;
                        btnNew = AppRes.AddExercise;
                        info += $"{AppRes.Sync}: {AppRes.SyncInfo}";
                        btnBottom = AppRes.TrackWorkout;
                        break;
                    case PageType.pagename.WorkoutLog:
                        btnNew = $"* {AppRes.AddExercise}" + Environment.NewLine;
                        swipeInfo = $"* {AppRes.InfoWorkoutLogMiddle}" + Environment.NewLine;
                        swipeInfo += $"* {AppRes.InfoSwipeDeleteItem}" + Environment.NewLine;
                        swipeInfo += $"* {AppRes.InfoHoldActions}" + Environment.NewLine;
                        info = $"{AppRes.ReorderExercises}";
                        info += $"{AppRes.Sync}: {AppRes.SyncInfo}";
                        btnBottom = AppRes.Complete;
                        break;
                    case PageType.pagename.ProgramList:

                        swipeInfo = swipeInfo + $"* {AppRes.InfoSwipeDeleteItem}" + Environment.NewLine;
                        swipeInfo = swipeInfo + $"* {AppRes.InfoEditProgram}" + Environment.NewLine;
                        info = $"{AppRes.Sync}: {AppRes.SyncInfo}";
                        break;
                }
                // The popup takes the texts by position; null ones are passed through unchanged.
                await PromptDialogs.PushNewPopup(new InfoPopupPage(btnBottomLog, info, btnBottom, btnNew, swipeInfo));
            }
        }

        public async Task NavigateBackButton()
        {
            try
            {
                // With no previous page model, such as at a root page, navigation switches to the
                // main page instead of popping. Failures in either path are reported and
                // swallowed.
                if (PreviousPageModel == null)
                {
                    await CoreMethods.SwitchSelectedMaster<MainPageModel>();
                }
                else
                {
                    await this.CoreMethods.PopPageModel(false, true);
                }
            }
            catch (System.Exception e)
            {
                ExceptionComponent.Report(e);
            }
        }

    }
}
