/*
 * Runs a workout log live, one set at a time. The log comes in through navigation, and before the
 * first set of each exercise an intro countdown popup is shown. After that a once-per-second timer
 * animates exercise images or a gif, shows elapsed or remaining time, and mirrors it to a
 * connected watch and a foreground service. When the timer ends or the user completes the set, the
 * set is marked completed and the log is saved. Control then passes to NextSetOrRest or, inside a
 * superset, back to ExecuteSet. Timer state is shared through _isTimerTaskRunning, IsPaused,
 * PageIsPopping and the cancellation source, and ExecuteSet and RunTimer return early while a set
 * timer runs, so repeated triggers do not start a second timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Helpers;
using Fitness.Shared.Helpers.File;
using Fitness.Shared.Resx;
using FreshMvvm;
using myNotifications;
using ixvaTec.Components;
using ixvaTec.Database;
using ixvaTec.Helpers;
using ixvaTec.Pages;
using PopupEssentials;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ixvaTec
{
    public class SetsPlayPageModel : PausePageModel
    {
        /// <summary>
        /// Selected gender segment: 0 picks the gif marked IsMan, 1 picks a gif not marked IsMan,
        /// and 2 leaves the current gif unchanged (see GetGifPath).
        /// </summary>
        private int genderSegmentId;
        public string Name { get; set; }
        public string NameEN { get; set; }
        private string image1;
        private string gifPath;
        /// <summary>
        /// Measures the active time of the current set; the timer callback stops it while paused
        /// and restarts it on resume, so pauses are not counted in the elapsed or remaining time.
        /// </summary>
        private Stopwatch sw;
        private string _lblRepsText;

        public int GenderSegmentId
        {
            get => genderSegmentId;
            set
            {
                // An equal value returns early, so setting the same segment again does not
                // reselect the gif.
                if (value == genderSegmentId)
                    return;

                SetProperty(ref genderSegmentId, value);
                // Reselects from the gifs stored by RunTimer; before any set has run
                // CurrentExerciseGifs is null and GetGifPath leaves GifPath as it is.
                GetGifPath(CurrentExerciseGifs);
            }
        }

        public string Image1
        {
            get => image1;
            set
            {
                // A value starting with http is kept as a URL; any other non-empty value is
                // treated as a name under the app's embedded exercise images and gets the resource
                // prefix. Null or empty is stored unchanged.
                if (!String.IsNullOrEmpty(value))
                    image1 = value != null && value.StartsWith("http") ? value : "resource://ixvaTec.Images.Exercises." + value;
                else
                    image1 = value;

                RaisePropertyChanged(nameof(Image1));
                // A non-blank image hides the gif, and GifPath shows it again when set non-blank,
                // so whichever of the two was last given a non-blank value is what the page
                // displays.
                if (!String.IsNullOrWhiteSpace(image1))
                    IsGifVisible = false;
            }
        }

        public string GifPath
        {
            get => gifPath;
            set
            {
                SetProperty(ref gifPath, value);
                if (!String.IsNullOrWhiteSpace(gifPath))
                    IsGifVisible = true;
            }
        }

        /// <summary>
        /// True while the help popups are on screen; Init checks it so the help sequence is not
        /// started twice, and Start clears it after the last popup closes.
        /// </summary>
        public bool PopupIsActive { get; set; }

        public string lblRepsText
        {
            get => _lblRepsText;
            set
            {
                _lblRepsText = value;
                RaisePropertyChanged(nameof(lblRepsText));
            }
        }

        /// <summary>
        /// Nothing happens unless show is true. The SetsPlay flag is saved before any popup
        /// appears, so the help is shown only once even if the user leaves mid-sequence. The set is
        /// paused and each popup is pushed from the Disappearing handler of the one before, so they
        /// appear strictly one after another and the last one calls Start.
        /// </summary>
        public async Task ShowHelp(InfoPopup infoPopup, AkavacheDB db, bool show = false, bool isFirstTime = false)
        {
            if (show)
            {
                PopupIsActive = true;
                infoPopup.SetsPlay = true; //show only once
                await db.Save<InfoPopup>(infoPopup, "InfoPopup", true);
                PausePlay(true);
                var infoText = AppRes.SetsPlayMessage + Environment.NewLine;

                if (Device.Idiom == TargetIdiom.Desktop)
                {
                    infoText += "* " + AppRes.EditSets + Environment.NewLine;
                }

                var first = new InfoLightPopupPage(infoText, new Rectangle(1, 0, .5, .1));

                await PromptDialogs.PushNewPopup(first);

                infoText = "* " + AppRes.InfoDoubleTap + Environment.NewLine;
                infoText += "* " + AppRes.InfoHoldActions + Environment.NewLine;

                var second = new InfoLightPopupPage(infoText, new Rectangle(.5, .1, .5, .2));

                first.Disappearing += async (sender, e) => { await PromptDialogs.PushNewPopup(second); };

                // Non-desktop devices get a third popup carrying the edit-sets hint, which desktop
                // already saw in the first text; in both cases the final popup's Disappearing
                // handler calls Start.
                if (Device.Idiom != TargetIdiom.Desktop)
                {
                    infoText = AppRes.EditSets + Environment.NewLine;

                    var third = new InfoLightPopupPage(infoText, new Rectangle(.2, 0, .2, .2));

                    third.Disappearing+= async (sender, e) => { await Start(isFirstTime); };

                    second.Disappearing += async (sender, e) => { await PromptDialogs.PushNewPopup(third); };
                }
                else
                {
                    second.Disappearing += async (sender, e) => { await Start(isFirstTime); };
                }
            }
        }

        /// <summary>
        /// On first run no set has started yet, so the set is executed; otherwise the help
        /// interrupted a running set, which is simply resumed. PopupIsActive is cleared only after
        /// this.
        /// </summary>
        private async Task Start(bool IsFirstTime)
        {
            if (IsFirstTime)
            {
                await ExecuteSet();
            }
            else
            {
                PausePlay(false);
            }

            PopupIsActive = false;
        }

        /// <summary>
        /// Always resumes play; a returned set mapping additionally triggers a save without
        /// navigating, while a null result only resumes.
        /// </summary>
        private async void OnCallback(object sender, WorkoutLogSetMapping e)
        {
            PausePlay(false);
            if (e != null)
                await SaveData(false);
        }

        /// <summary>
        /// PausePlay with no argument toggles between paused and running.
        /// </summary>
        public override Command PauseClicked => new Command(() => { PausePlay(); });

        /// <summary>
        /// Pauses without changing the icon; Inserted is false while the exercise detail page is
        /// open and is read as this command's CanExecute.
        /// </summary>
        public Command ShowExercisesCommand => new Command(async () =>
        {
            IsPaused = true;
            Inserted = false;
            await ShowExercises();
            Inserted = true;
        }, () => Inserted);

        private bool isCompletable;

        /// <summary>
        /// Every assignment raises CanExecuteChanged on CompleteSetClick, because that command's
        /// CanExecute reads this flag; the command is created in the constructor, before ExecuteSet
        /// first sets this property.
        /// </summary>
        public bool IsCompletable
        {
            get => isCompletable;
            set
            {
                isCompletable = value;
                CompleteSetClick.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Finishes every remaining set of the active exercises at once. Nothing happens unless the
        /// user confirms and a set timer is running; clearing _isTimerTaskRunning makes the timer
        /// callback leave its loop on the next tick.
        /// </summary>
        public async override Task CompleteExercise(WorkoutLogExerciseMapping SelectedWorkoutLogExerciseMapping)
        {
            try
            {
                var answer = await CoreMethods.DisplayAlert("", AppRes.Complete + "?", AppRes.OK, AppRes.Cancel);
                if (answer && _isTimerTaskRunning)
                {
                    _isTimerTaskRunning = false;

                    foreach (var item in ActiveWorkoutLogExerciseMappings)
                    {
                        foreach (var exerciseSet in item.WorkoutLogSetMappings)
                        {
                            exerciseSet.IsCompleted = true;
                        }
                    }

                    // Select is used only for its side effect; ToList forces the lazy query to run
                    // so every item in WorkoutSetWeightLogs is marked completed.
                    WorkoutSetWeightLogs.Select(c => { c.IsCompleted = true; return c; }).ToList();

                    var success = await SaveData(false);

                    if (success)
                    {
                        // The log moves on only after a successful save, passing the chosen
                        // exercise to NextSetOrRest; a failed save leaves the sets marked
                        // completed in memory and shows a toast.
                        await NextSetOrRest(this.WorkoutSetWeightLogs, SelectedWorkoutLogExerciseMapping);
                    }
                    else
                    {
                        NotificationComponent.ShowToast(AppRes.SaveFailed);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Report(new { SelectedWorkoutLogExerciseMapping });
                NotificationComponent.ShowToast(AppRes.SaveFailed);
            }
        }

        /// <summary>
        /// Leaves without saving by popping through the navigation service registered under the
        /// default name; a failure is reported and shown as an error toast.
        /// </summary>
        public Command CancelClick => new Command(async () =>
        {
            try
            {
                await FreshIOC.Container.Resolve<IFreshNavigationService>("DefaultNavigationServiceName").PopPage(true, true);
            }
            catch (Exception ex)
            {
                ex.Report(new { WorkoutLog });
                NotificationComponent.ShowToast(AppRes.Error);
            }
        });

        /// <summary>
        /// Navigation back happens only after a successful save; a failed save stays on the page
        /// with a toast.
        /// </summary>
        public Command SaveClick => new Command(async () =>
        {
            try
            {
                var success = await SaveData(false);
                if (!success)
                {
                    NotificationComponent.ShowToast(AppRes.SaveFailed);
                    return;
                }

                await NavigateBackToWorkoutLog();
                NotificationComponent.ShowToast(AppRes.Saved);
            }
            catch (Exception ex)
            {
                ex.Report(new { WorkoutLog });
                NotificationComponent.ShowToast(AppRes.SaveFailed);
            }
        });

        /// <summary>
        /// Gifs of the running exercise, stored by RunTimer so a later gender change can reselect
        /// from them.
        /// </summary>
        public List<ExerciseGif> CurrentExerciseGifs { get; private set; }

        /// <summary>
        /// Expects a WorkoutLog as initData; null reaches the ArgumentNullException below, which
        /// the catch turns into a report, an error toast and a pop back to the previous page.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);
            // RunTimer refuses to start and the timer callback stops ticking when this flag is
            // false, so it must be set before any set runs.
            App.IsInSetsPlay = true;
            IsSetsManuel = false;
            AssignButton = true;

            EventComponent.TrackEvent("SetsPlayStarted", null, null);
            
            // Starts in the running state: in PausePlay the play icon corresponds to IsPaused
            // false.
            PauseIcon = "resource://ixvaTec.Images.Icons.play.svg";
            RaisePropertyChanged(nameof(PauseIcon));

            CurrentCulture = Settings.CurrentCultureInfo;
            
            GendersSegment.Add(new Syncfusion.XForms.Buttons.SfSegmentItem()
            {
                Text = AppRes.CountdownTimer,
                IconFont = "Icon_Man",
                FontIconFontFamily = "FontIcons",
            });
            
            var db = new ixvaTecDB(false);
            var prefix = "";
            try
            {
                if (initData != null)
                {
                    if (initData is WorkoutLog)
                    {
                        WorkoutLog = (WorkoutLog) initData;
                        // Exercises are sorted by DisplayOrder so the list shown and the order in
                        // which sets are played follow the planned order.
                        WorkoutLog.workoutLogExerciseMappings = WorkoutLog.workoutLogExerciseMappings.OrderBy(w => w.DisplayOrder).ToList();
                        WorkoutLogExerciseMappings = new ObservableCollection<WorkoutLogExerciseMapping>(WorkoutLog.workoutLogExerciseMappings);
                        // A completed log is reopened only if the user chooses to track it again;
                        // otherwise the page is popped, and ExecuteSet later returns at once for a
                        // log still marked completed.
                        if (WorkoutLog.IsCompleted)
                        {
                            var continueWorkout =
                                await CoreMethods.DisplayAlert("", AppRes.ContinueWorkoutLog, AppRes.TrackNow, AppRes.Cancel);
                            if (!continueWorkout)
                            {
                                await CoreMethods.PopPageModel(true, true);
                            }
                            else
                            {
                                WorkoutLog.IsCompleted = false;
                            }
                        }

                        if (IsWatchConnected)
                        {
                            CrossSAServices.SendWorkoutLogExercises(WorkoutLog.workoutLogExerciseMappings);
                        }
                    }

                    // Clears timer flags left from earlier use, since ExecuteSet and RunTimer
                    // return early while _isTimerTaskRunning is true.
                    if (this._isTimerTaskRunning)
                        this._isTimerTaskRunning = false;
                    if (this.IsPauseTimerRunning)
                        this.IsPauseTimerRunning = false;

                    // Weight unit id 1 selects the kilogram sign and any other id the pound sign;
                    // prefix is empty here.
                    if (WorkoutLog.WeightUnitId == 1)
                    {
                        WeightFormat = prefix + AppRes.kgSign;
                    }
                    else
                    {
                        WeightFormat = prefix + AppRes.lbsSign;
                    }

                    CurrentBodyStats = await db.Get<BodyStats>(WorkoutLog.BodyStatsKey, true);

                    if (CurrentBodyStats != null)
                    {
                        // Body stats gender 1 maps to segment 0 and any other gender to segment 1;
                        // with no body stats the segment keeps its current value.
                        GenderSegmentId = CurrentBodyStats.GenderId == 1 ? 0 : 1;
                    }

                    await Settings.GetLocale();

                    RaisePropertyChanged(nameof(WeightFormat));

                    SetTypes = await db.GetAllSetTypesAsync();
                    RaisePropertyChanged(nameof(SetTypes));

                    WeightUnits = db.GetWeightUnits();
                    RaisePropertyChanged(nameof(WeightUnits));

                    // On the first visit the help popups are shown and start the first set when
                    // they close; otherwise the set starts right away.
                    var infoPopup = await db.GetInfoPopupAsync();
                    if (!PopupIsActive && !infoPopup.SetsPlay)
                    {
                        await ShowHelp(infoPopup, db, true, true);
                    }
                    else
                    {
                        await ExecuteSet();
                    }

                    return;
                }

                throw new ArgumentNullException(nameof(WorkoutLog));
            }
            catch (Exception ex)
            {
                await CoreArgumentsNullReturnBack(ex, WorkoutLog);
            }
        }

        /// <summary>
        /// Shared failure path for Init: reports the exception together with the given object,
        /// shows an error toast and leaves the page.
        /// </summary>
        private async Task CoreArgumentsNullReturnBack<T>(Exception ex, T obj)
        {
            ex.Report(new { T = obj });
            NotificationComponent.ShowToast(AppRes.Error);
            await CoreMethods.PopPageModel(true, true);
        }

        /// <summary>
        /// The screen is kept on only if the user asked for it. Play resumes and PageWasPopped is
        /// subscribed; ViewIsDisappearing removes the handler, so each appearance adds it once and
        /// handlers do not stack.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            User = await UserComponent.GetUserPreferences();
            
            if (User.IsScreenAlwaysOn && !DeviceDisplay.KeepScreenOn)
            {
                DeviceDisplay.KeepScreenOn = true;
            }

            PausePlay(false);
            PageWasPopped += PageWasPoppedEvent;
            App.IsInSetsPlay = true;
        }

        /// <summary>
        /// Undoes the appearing steps: lets the screen sleep, pauses, stops speech and cancels the
        /// running token, then unsubscribes from PageWasPopped.
        /// </summary>
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            if (DeviceDisplay.KeepScreenOn)
            {
                DeviceDisplay.KeepScreenOn = false;
            }
            PausePlay(true);
            HandleCancellation();
            PageWasPopped -= PageWasPoppedEvent;
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Once Ct reports cancellation the timer callback's loop condition fails, so on its next
        /// tick it takes the completion path. Any exception raised while stopping speech or
        /// cancelling is swallowed, so callers always continue.
        /// </summary>
        private void HandleCancellation()
        {
            try
            {
                SetExecutionComponent.StopSpeech();

                if (Cts != null)
                {
                    if (Ct.CanBeCanceled)
                    {
                        Cts.Cancel();
                        Cts.Dispose();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Guards ShowExercisesCommand; it is false while an exercise detail page is being shown.
        /// </summary>
        public bool Inserted { get; set; } = true;

        /// <summary>
        /// The commands are created here rather than in getters so one CompleteSetClick instance
        /// exists whose CanExecute can be refreshed from IsCompletable.
        /// </summary>
        public SetsPlayPageModel(INavigation navigation)
        {
            _navigation = navigation;
            _navigation = DependencyService.Get<INavigation>();
            IsSoundOn = true;
            IsPaused = false;

            // Marks the selected set completed before saving, so the saved log already records it
            // as done.
            SaveSetClick = new Command(async () =>
            {
                if (SelectedSetLog != null)
                {
                    SelectedSetLog.IsCompleted = true;                    
                }
                await SaveSet(true);
            });

            // One button acting on whichever timer is running. During a rest (pause timer only) it
            // cancels and skips the rest. During a set it asks for confirmation unless a watch is
            // connected, then cancels and clears _isTimerTaskRunning so the timer callback
            // completes the set on its next tick. With no timer running it starts the next set,
            // but only while IsCompletable.
            CompleteSetClick = new Command(async () =>
            {
                try
                {
                    if (this.IsPauseTimerRunning && !_isTimerTaskRunning)
                    {
                        HandleCancellation();
                        PageIsPopping = false;
                        IsPauseTimerRunning = false;
                        return;
                    }
                    else if (!this.IsPauseTimerRunning && _isTimerTaskRunning && (IsWatchConnected || await CoreMethods.DisplayAlert("", AppRes.Complete + "?", AppRes.OK, AppRes.Cancel)))
                    {
                        // stop the timer if it's running
                        HandleCancellation();
                        // PageIsPopping must be false here, or CompleteTimer would skip storing
                        // the lift time and saving the set when the callback exits.
                        PageIsPopping = false;
                        PausePlay(false);
                        _isTimerTaskRunning = false;
                    }
                    else if (!this.IsPauseTimerRunning && !_isTimerTaskRunning && this.IsCompletable)
                    {
                        await ExecuteSet();
                    }
                }
                catch (Exception ex)
                {
                    ex.Report(new { WorkoutLog });
                    NotificationComponent.ShowToast(AppRes.SaveFailed);
                    return;
                }
            }, () => IsCompletable);
        }

        /// <summary>
        /// Sealed so the assignment in this class's constructor cannot dispatch to an override in a
        /// further derived class; both accessors just forward to the base.
        /// </summary>
        public sealed override Command SaveSetClick
        {
            get => base.SaveSetClick;
            set => base.SaveSetClick = value;
        }

        /// <summary>
        /// Runs when a pushed page returns an edited WorkoutLog: the log replaces the current one,
        /// is re-sorted and its current sets are refreshed. A new set starts only when every set in
        /// WorkoutSetWeightLogs is completed and no set or rest timer is running; All is true for
        /// an empty list, so that case also calls ExecuteSet.
        /// </summary>
        public override async void ReverseInit(object returnedData)
        {
            if (returnedData is WorkoutLog data)
            {
                PausePlay(false);
                WorkoutLog = data;
                var nameChange = CurrentWorkoutLogExerciseMapping.exercise.name != this.Name || CurrentWorkoutLogExerciseMapping.exercise.nameEN != NameEN;
                
                WorkoutLog.workoutLogExerciseMappings = WorkoutLog.workoutLogExerciseMappings.OrderBy(w => w.DisplayOrder)
                    .ToList();
                WorkoutLogExerciseMappings = new ObservableCollection<WorkoutLogExerciseMapping>(WorkoutLog.workoutLogExerciseMappings);
                RaisePropertyChanged(nameof(WorkoutLogExerciseMappings));
                UpdateCurrentSets();
                if (IsWatchConnected)
                {
                    // The watch update runs on a worker thread and is not awaited, so the page
                    // does not wait for it.
                    Task.Run(() =>
                    {
                        CrossSAServices.SendWorkoutLogExercises(WorkoutLog.workoutLogExerciseMappings);
                    }).ConfigureAwait(false);
                }

                if (WorkoutSetWeightLogs.All(e => e.IsCompleted) && !_isTimerTaskRunning && !IsPauseTimerRunning)
                {
                    await ExecuteSet();
                }
            }
        }

        /// <summary>
        /// Loads the sets of CurrentWorkoutLogExerciseMapping through the base and selects the
        /// active set for editing.
        /// </summary>
        public override void GetCurrentWorkoutExerciseMappingAndSets()
        {
            GetExerciseSets(true, false, false, this.CurrentWorkoutLogExerciseMapping);
            SelectedSetLog = ActiveWorkoutLogSetMapping;
        }

        public bool IsEverythingCompleted { get; set; }

        /// <summary>
        /// Adds one set to each exercise in the current DisplayOrder group (one exercise, or every
        /// exercise of a superset), saves, and refreshes the set label. Returns true only when the
        /// save succeeds.
        /// </summary>
        public override async Task<bool> CreateSets()
        {
            var res = false;
            try
            {
                if (WorkoutLog.workoutLogExerciseMappings?.Count > 0)
                {
                    //if all exercises are completed then we load only 1 set
                    if (WorkoutLog.workoutLogExerciseMappings.All(s => s.IsCompleted))
                    {
                        IsEverythingCompleted = true;
                    }

                    foreach (var e in WorkoutLog.workoutLogExerciseMappings.Where(e =>
                        e.DisplayOrder == CurrentWorkoutLogExerciseMapping.DisplayOrder))
                    {
                        // Defaults for an exercise without sets: set type 1 with 8. Otherwise the
                        // last set's amount and type are copied, e.g. a last set of 12 of type 1
                        // gives a new set of 12 of type 1.
                        var setType = 1;
                        var amountExec = 8;

                        if (e.WorkoutLogSetMappings?.Count > 0)
                        {
                            try
                            {
                                amountExec = e.WorkoutLogSetMappings[e.WorkoutLogSetMappings.Count - 1].AmountExec;
                                setType = e.WorkoutLogSetMappings[e.WorkoutLogSetMappings.Count - 1].SetTypeId;
                            }
                            catch (Exception ex)
                            {
                                ex.Report("SetsPlayPageModel", "CreateSets 1");
                            }
                        }

                        // Numbering continues from the highest existing number: sets 1, 2 and 3
                        // give 4, and an exercise with no sets starts at 1.
                        var setNumber = e.WorkoutLogSetMappings?.Count > 0 ? e.WorkoutLogSetMappings.Max(w => w.SetNumber) + 1 : 1;

                        var workoutLogSetMapping = new WorkoutLogSetMapping()
                        {
                            AmountExec = amountExec,
                            SetTypeId = setType,
                            IsCompleted = false, //if everything is completed then we need to reopen the sets
                            SetNumber = setNumber,
                        };

                        e.IsCompleted = false; //if everything is completed then we need to reopen the sets
                        e.WorkoutLogSetMappings?.Add(workoutLogSetMapping);

                        // Only the current exercise's new set is added to
                        // ActiveWorkoutSetWeightLogs.
                        if (e == CurrentWorkoutLogExerciseMapping)
                        {
                            ActiveWorkoutSetWeightLogs.Add(workoutLogSetMapping);
                        }

                        FetchCurrentLogSetMappingAndSend();
                        // Reassigned on each pass, so after the loop it holds the sets of the last
                        // exercise in the group.
                        WorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>(e.WorkoutLogSetMappings);
                    }

                    res = await SaveData(false);
                    if (res)
                    {
                        if (ActiveWorkoutLogSetMapping == null)
                        {
                            // With no active set yet, the first set of WorkoutSetWeightLogs
                            // becomes active so the label below has a set number.
                            ActiveWorkoutLogSetMapping = WorkoutSetWeightLogs[0];
                        }

                        // The label is the set number over the first active exercise's set count,
                        // e.g. new set 4 out of 4 gives "4/4 " followed by the localized word for
                        // sets.
                        lblSetNoText = ActiveWorkoutLogSetMapping.SetNumber + "/" +
                                       ActiveWorkoutLogExerciseMappings?[0].WorkoutLogSetMappings.Count() + " " +
                                       AppRes.Sets;

                        // When the whole log was already done, the reopened set starts at once
                        // unless a rest timer is running.
                        if (IsEverythingCompleted && !IsPauseTimerRunning)
                        {
                            await ExecuteSet();
                        }
                    }
                }
                else
                {
                    // Without exercises the exception is reported by the catch below and the
                    // method returns false.
                    throw new ArgumentNullException("ActiveWorkoutSetWeightLogs");
                }
            }
            catch (Exception ex)
            {
                ex.Report(new { WorkoutLog, ActiveWorkoutLogSetMapping });
            }

            return res;
        }

        /// <summary>
        /// Opens the detail page of one active exercise, asking which one when a superset has
        /// several.
        /// </summary>
        private async Task<bool> ShowExercises()
        {
            WorkoutLogExerciseMapping mapping;
            try
            {
                if (ActiveWorkoutLogExerciseMappings?.Count > 1)
                {
                    var exercises = new List<string>();
                    foreach (var exercise in ActiveWorkoutLogExerciseMappings)
                    {
                        exercises.Add(exercise.exercise.name);
                    }

                    // Cancelling returns text that matches no exercise name, so mapping stays null
                    // and nothing is pushed; two exercises with the same name make SingleOrDefault
                    // throw, which the catch reports before returning false.
                    string result = await CoreMethods.DisplayActionSheet(AppRes.ShowExercise, AppRes.Cancel, null,
                        exercises.ToArray());

                    mapping = ActiveWorkoutLogExerciseMappings.SingleOrDefault(a => a.exercise.name == result);
                }
                else
                {
                    // A single exercise is opened directly; a null list gives a null mapping and
                    // no navigation.
                    mapping = ActiveWorkoutLogExerciseMappings?[0];
                }
            }
            catch (Exception ex)
            {
                ex.Report(new { WorkoutLog });
                return false;
            }

            if (mapping != null)
            {
                await CoreMethods.PushPageModel<ExerciseDetailPageModel>(mapping.Exerciseid, true, true);
            }

            // True even when nothing was pushed; false means only that selecting the exercise
            // failed.
            return true;
        }

        /// <summary>
        /// Starts the active set. It returns at once while a set timer runs or when the log is
        /// missing or completed, then asks the base to resolve the active set and exercises. Set 1
        /// of an exercise first goes through a countdown popup whose closing calls back here with
        /// isFirstPageDisplayed true; every other call prepares labels and the image and starts
        /// RunTimer.
        /// </summary>
        public override async Task ExecuteSet(bool isFirstPageDisplayed = false)
        {
            if (_isTimerTaskRunning)
                return;

            if (WorkoutLog == null || WorkoutLog.IsCompleted)
                return;

            GetExerciseSets(true, true, false, null, true);

            try
            {
                if (ActiveWorkoutLogSetMapping != null && ActiveWorkoutLogExerciseMappings?.Count > 0)
                {
                    // An active set that is already completed is not replayed.
                    if (ActiveWorkoutLogSetMapping.IsCompleted)
                        return;

                    SelectedSetLog = ActiveWorkoutLogSetMapping;
                    await StartForegroundService(SelectedSetLog.ExerciseName, AppRes.NextExercise, GetTotalSecs(), 0);

                    if (ActiveWorkoutLogSetMapping.SetNumber == 1 && !isFirstPageDisplayed)
                    {
                        try
                        {
                            // For a superset of exercises A and B the text becomes SpeechNextSet
                            // followed by ": A", then " And B" using the localized word; a single
                            // exercise just appends a space and its name.
                            var isSuperSet = ActiveWorkoutLogExerciseMappings.Count > 1;
                            var speech = AppRes.SpeechNextSet;
                            if (isSuperSet)
                            {
                                for (int i = 0; i < ActiveWorkoutLogExerciseMappings.Count; i++)
                                {
                                    if (i > 0)
                                    {
                                        speech += " " + AppRes.And + " " + ActiveWorkoutLogExerciseMappings[i].exercise.name;
                                    }
                                    else
                                    {
                                        speech += ": " + ActiveWorkoutLogExerciseMappings[i].exercise.name;
                                    }
                                }
                            }
                            else
                            {
                                speech += " " + ActiveWorkoutLogSetMapping.ExerciseName;
                            }

                            TimeSpan ts = DateTimeOffset.Now.Subtract(WorkoutLog.DateCreatedLocal);
                            // Only one TimerPopup at a time; if one is already on the stack
                            // nothing is pushed and the set waits for that popup's own
                            // Disappearing handler.
                            if (!PopupNavigation.Instance.PopupStack.Any(p => p is TimerPopup))
                            {
                                var popup = new TimerPopup(ts, IsWatchConnected, speech, ActiveWorkoutLogExerciseMappings, true, isSuperSet ? 15 : 10, true, ActiveWorkoutLogSetMapping.SetNumber, WorkoutLog);
                                popup.Disappearing += async (sender, e) => { await ExecuteSet(true); };
                                await PromptDialogs.PushNewPopup(popup);
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.Report(new
                                { ActiveWorkoutLogSetMapping, CurrentWorkoutLogExerciseMapping });
                            // A failure while preparing the intro popup leaves the page.
                            await CoreMethods.PopPageModel(true, true);
                        }
                    }
                    else
                    {
                        IsResting = false;
                        ShowHideSets(false);
                        IsPaused = false;
                        // IsCompletable is false while the set is prepared and becomes true as
                        // soon as RunTimer returns, which is right after the per-second timer is
                        // scheduled, not when the set ends; this is what lets CompleteSetClick
                        // stop a running set.
                        IsCompletable = false;
                        // Type 1 shows the amount as reps, type 2 as minutes, and any other type
                        // shows until failure.
                        switch (ActiveWorkoutLogSetMapping.SetTypeId)
                        {
                            case 1:
                                lblRepsText = ActiveWorkoutLogSetMapping.AmountExec + " " + AppRes.Reps;
                                break;
                            case 2:
                                lblRepsText = ActiveWorkoutLogSetMapping.AmountExec + " " + AppRes.minSignLong;
                                break;
                            default:
                                lblRepsText = AppRes.UntilFailure;
                                break;
                        }

                        RaisePropertyChanged(nameof(Title));
                        if (!string.IsNullOrWhiteSpace(ActiveWorkoutLogSetMapping.ExerciseNameEN))
                        {
                            NameEN = ActiveWorkoutLogSetMapping.ExerciseNameEN;
                            RaisePropertyChanged(nameof(NameEN));
                        }

                        if (!string.IsNullOrWhiteSpace(ActiveWorkoutLogSetMapping.ExerciseName))
                        {
                            Name = ActiveWorkoutLogSetMapping.ExerciseName;
                            RaisePropertyChanged(nameof(Name));
                        }

                        var exerciseGifs = GetImages();

                        if (!ActiveWorkoutLogSetMapping.IsCompleted)
                        {
                            await RunTimer(exerciseGifs);
                            IsCompletable = true;
                        }
                    }

                    lblSetNoText = ActiveWorkoutLogSetMapping.SetNumber + "/" +
                                   ActiveWorkoutLogExerciseMappings[0].WorkoutLogSetMappings.Count() + " " +
                                   AppRes.Sets;
                }
                else if (WorkoutLog.workoutLogExerciseMappings.Any(w => !w.IsCompleted))
                {
                    throw new ArgumentNullException(nameof(ActiveWorkoutLogSetMapping));
                }
            }
            catch (Exception ex)
            {
                ex.Report(new { ActiveWorkoutLogSetMapping, CurrentWorkoutLogExerciseMapping });
                NotificationComponent.ShowToast(AppRes.Error);
                await CoreMethods.PopPageModel(true, true);
            }
        }

        /// <summary>
        /// Searches every stored log for sets of the current exercise and picks the heaviest,
        /// breaking ties by the larger amount; e.g. 80 x 5, 80 x 8 and 75 x 12 give 80 x 8. Set
        /// type and completion are not filtered, so every stored set takes part.
        /// </summary>
        private async Task GetBestSet()
        {
            try
            {
                var db = new ixvaTecDB(false);
                var logs = await db.GetAllWorkoutLogs();
                var bestSet = logs?.SelectMany(w =>
                            w.workoutLogExerciseMappings.Where(x =>
                                x.Exerciseid == CurrentWorkoutLogExerciseMapping.Exerciseid))
                        .SelectMany(ex => ex.WorkoutLogSetMappings)
                        .OrderByDescending(s => s.Weight)
                        .ThenByDescending(s => s.AmountExec)
                    .FirstOrDefault();

                if (bestSet != null)
                {
                    string reps;
                    // Type 2 is described in minutes, type 3 as to failure, and every other type
                    // in reps.
                    switch (bestSet.SetTypeId)
                    {
                        case 2:
                            reps = AppRes.minsFullName;
                            break;
                        case 3:
                            reps = AppRes.ToFailure;
                            break;
                        default:
                            reps = AppRes.RepsLong;
                            break;
                    }

                    string text = $"{AppRes.BestSet}: {bestSet.AmountExec} {reps}";

                    if (bestSet.Weight > 0)
                    {
                        // Weight is formatted with invariant culture, so a decimal weight prints
                        // with a dot in any locale; it is added only when above zero.
                        text += $"  {bestSet.Weight.ToString(CultureInfo.InvariantCulture)} {bestSet.WeightUnitExec.name}";
                    }

                    // Skipped if the set was cancelled while the logs were loading; speaking
                    // additionally needs speech enabled and a weight above zero.
                    if (Cts == null || !Cts.IsCancellationRequested)
                    {
                        NotificationComponent.ShowToast(text, true, "#00b200");
                        if (AkavacheDB.UserPreferences.IsSpeechEnabled && bestSet.Weight > 0)
                        {
                            await SetExecutionComponent.TextToSpeech(text);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                ex.Report(new { CurrentWorkoutLogExerciseMapping });
            }
        }

        /// <summary>
        /// Chooses what to show for the active set: its gifs if any, else its first image, else a
        /// default dumbbell icon, and returns the images and gifs for RunTimer. Any failure is
        /// reported and returns (null, null).
        /// </summary>
        public override (List<ExerciseImage> exerciseImage, List<ExerciseGif> exerciseGif) GetImages(
            bool nextExercise = false)
        {
            try
            {
                // Matches by exercise name and only among exercises with at least one image, so an
                // exercise with gifs but no images is not found and falls to the default icon.
                var currentExercise = ActiveWorkoutLogExerciseMappings?.FirstOrDefault(a =>
                    a.exercise.name == ActiveWorkoutLogSetMapping?.ExerciseName &&
                    a.exercise.ExerciseImages?.Count > 0);

                var exerciseImages = currentExercise?.exercise.ExerciseImages;

                if (currentExercise?.exercise.Gifs?.Count > 0)
                {
                    GetGifPath(currentExercise.exercise.Gifs);
                    Image1 = null;
                }
                else
                {
                    if (exerciseImages?.Count > 0)
                    {
                        Image1 = exerciseImages[0].image;
                        GifPath = null;
                    }
                    else
                    {
                        Image1 = "resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared";
                        GifPath = null;
                    }
                }

                return (exerciseImages, currentExercise?.exercise.Gifs);
            }
            catch (Exception ex)
            {
                ex.Report(new { ActiveWorkoutLogSetMapping, CurrentWorkoutLogExerciseMapping });
            }

            return (null, null);
        }

        /// <summary>
        /// Segment 2 keeps the current gif. With several gifs, the one whose IsMan matches the
        /// segment is taken, and GifPath becomes null when none matches. A single gif is used for
        /// any segment. The list must not be empty, because gifs[0] is read when Count is not above
        /// 1; every caller checks Count first or passes null.
        /// </summary>
        private void GetGifPath(IReadOnlyList<ExerciseGif> gifs)
        {
            if (GenderSegmentId == 2)
                return;

            if (gifs != null)
                GifPath = gifs.Count > 1
                    ? gifs.SingleOrDefault(g => GenderSegmentId == 0 ? g.IsMan : !g.IsMan)?.Path
                    : gifs[0]?.Path;
        }

        private async Task RunTimer((List<ExerciseImage> exerciseImages, List<ExerciseGif> gifs) exerciseGifs)
        {
            try
            {
                if (!App.IsInSetsPlay)
                    return;

                if (_isTimerTaskRunning || ActiveWorkoutLogSetMapping == null)
                    return;

                // A zero amount is replaced by 10 and written back to the set, so the plan below
                // and the saved set both use 10.
                if (ActiveWorkoutLogSetMapping.AmountExec == 0)
                    ActiveWorkoutLogSetMapping.AmountExec = 10;

                // Planned seconds by set type. Type 1 allows 4 s per rep plus 2, so 10 reps give
                // 42; with a tempo each rep takes the sum of its four phases, so 10 reps at
                // 2+1+2+1 give 60. Type 3 has no plan (0), and other types count minutes, so 3
                // gives 182.
                int totalSecs = 40;
                switch (ActiveWorkoutLogSetMapping.SetTypeId)
                {
                    case 1:
                        totalSecs = (ActiveWorkoutLogSetMapping.AmountExec * 4) + 2;
                        if (WorkoutLog?.Tempo != null)
                        {
                            totalSecs = ActiveWorkoutLogSetMapping.AmountExec *
                                        (WorkoutLog.Tempo.Concentric + WorkoutLog.Tempo.ConcentricPause +
                                         WorkoutLog.Tempo.Eccentric + WorkoutLog.Tempo.EccentricPause);
                        }
                        break;
                    case 3:
                        totalSecs = 0;
                        break;
                    default:
                        totalSecs = ActiveWorkoutLogSetMapping.AmountExec * 60 + 2;
                        break;
                }

                await GetSetSpeech();

                sw = Stopwatch.StartNew();
                // TotalPause holds the planned duration and is the base the countdown subtracts
                // from in non-stop mode.
                TotalPause = TimeSpan.FromSeconds(totalSecs);
                var counter = 0;
                _isTimerTaskRunning = true;

                // The best set is looked up only at the start of an exercise, not on each later
                // set.
                if (ActiveWorkoutLogSetMapping.SetNumber == 1)
                {
                    if (!Ct.IsCancellationRequested)
                    {
                        await GetBestSet();
                    }
                }

                if (GetNotificationMode(false, true))
                {
                    CrossSAServices.SendMessage($"8|{totalSecs}");
                }

                var hasGif = exerciseGifs.gifs?.Count > 0;

                if (hasGif)
                {
                    CurrentExerciseGifs = exerciseGifs.gifs;
                    // The gender selector appears only when there is more than one gif to choose
                    // from.
                    IsSegmentedGenderVisible = exerciseGifs.gifs?.Count > 1;
                    GetGifPath(exerciseGifs.gifs);
                    Image1 = null;
                }
                else
                {
                    GifPath = null;
                }

                FileOperations.Log("Setsplay timer started");
                // Ticks every second. Returning true keeps ticking; once the app leaves sets play,
                // the set timer flag is cleared or the token is cancelled, the tick takes the
                // completion path below, whose false return ends the timer.
                Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
                {
                    if (App.IsInSetsPlay && _isTimerTaskRunning && !Ct.IsCancellationRequested)
                    {
                        // While paused the stopwatch stops, so elapsed time freezes and a
                        // countdown holds; resuming restarts it and advances the image animation
                        // only when no gif is shown.
                        if (IsPaused)
                        {
                            if (sw.IsRunning)
                                sw.Stop();
                        }
                        else
                        {
                            sw.Start();
                            if (!hasGif)
                            {
                                counter = PlayImages(exerciseGifs.exerciseImages, counter);
                            }
                        }

                        // StopTimerRunning only clears flags; the loop ends on the next tick,
                        // which then takes the completion path.
                        if (ActiveWorkoutLogSetMapping == null)
                        {
                            StopTimerRunning();
                        }

                        // Non-stop logs count down from the plan, except type 3, which has no plan
                        // and counts up; other logs always count up. E.g. a 42 s plan after 30 s
                        // of activity shows 00:12.
                        if (WorkoutLog.IsNonStop)
                        {
                            TimeSpan = ActiveWorkoutLogSetMapping?.SetTypeId == 3 ? sw.Elapsed : TotalPause - sw.Elapsed;
                        }
                        else
                        {
                            TimeSpan = sw.Elapsed;
                        }

                        // Only minutes and seconds are shown; hours are dropped from the label.
                        LblTimerText = String.Format("{0:00}:{1:00} ", TimeSpan.Minutes, TimeSpan.Seconds);

                        if (IsWatchConnected && !IsPaused)
                        {
                            CrossSAServices.SendMessage($"3|{LblTimerText}|{TimeSpan.TotalSeconds}");
                        }

                        // The foreground notification is refreshed on every tick without being
                        // awaited, so a slow update never delays the timer.
                        Task.Run(async () => { await StartForegroundService(LblTimerText, ActiveWorkoutLogSetMapping?.ExerciseName, totalSecs, TimeSpan.TotalSeconds).ConfigureAwait(false); }).ConfigureAwait(false);

                        // A countdown reaching zero ends the set; the label check also catches a
                        // remaining time under one second, which displays as 00:00.
                        if (TimeSpan.TotalSeconds <= 0 || LblTimerText == "00:00")
                        {
                            FileOperations.Log("ts.TotalSeconds less than 0");
                            StopTimerRunning();
                        }

                        // Entering a weight for the active set also ends it, through the same
                        // flag-clearing path.
                        if (ActiveWorkoutLogSetMapping != null && ActiveWorkoutLogSetMapping.WeightEntered)
                        {
                            StopTimerRunning();
                        }

                        return true;
                    }

                    // On a countdown the lift time is the planned seconds minus the displayed
                    // seconds. For example, a 42 s plan stopped with 12 s left gives 30. In
                    // count-up mode it is the displayed seconds. If the conversion throws, the
                    // time is recorded as 0.
                    int clearTime = 0;
                    try
                    {
                        // In count-up mode TimeSpan already holds the elapsed time.
                        clearTime = WorkoutLog.IsNonStop && ActiveWorkoutLogSetMapping?.SetTypeId != 3
                            ? totalSecs - Convert.ToInt32(TimeSpan.TotalSeconds)
                            : Convert.ToInt32(TimeSpan.TotalSeconds);
                    }
                    catch (Exception)
                    {

                    }
                    return CompleteTimer(clearTime);
                });
            }
            catch (Exception ex)
            {
                ex.Report(new { ActiveWorkoutLogSetMapping, exerciseImages = exerciseGifs });
            }
        }

        /// <summary>
        /// Clears the set timer flag so the next tick leaves the loop, and clears PageIsPopping so
        /// CompleteTimer will store and save the set.
        /// </summary>
        private void StopTimerRunning()
        {
            FileOperations.Log("StopTimerRunning entered");
            _isTimerTaskRunning = false;
            PageIsPopping = false;
        }

        /// <summary>
        /// Always returns false so Device.StartTimer stops. Unless the page is popping, the lift
        /// time is stored on the active set and CompleteSet runs on the main thread; with no active
        /// set ExecuteSet is tried instead. The stopwatch is stopped in every case.
        /// </summary>
        private bool CompleteTimer(int totalLiftTime)
        {
            if (!PageIsPopping)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (ActiveWorkoutLogSetMapping != null)
                    {
                        ActiveWorkoutLogSetMapping.TotalLiftTime = totalLiftTime;
                        await CompleteSet(ActiveWorkoutLogSetMapping);
                    }
                    else
                    {
                        await ExecuteSet();
                    }
                });
            }

            FileOperations.Log("CompleteTimer entered");
            sw.Stop();
            return false;
        }

        /// <summary>
        /// Shows one image per call and returns the next index, so successive calls with 3 images
        /// show 0, 1, 2, 0 and so on. A single image is shown every time, and no images show the
        /// dumbbell icon.
        /// </summary>
        private int PlayImages(List<ExerciseImage> exerciseImages, int counter)
        {
            try
            {
                if (exerciseImages?.Count > 0)
                {
                    if (exerciseImages.Count > 1)
                    {
                        Image1 = exerciseImages[counter].image;
                        if (counter == exerciseImages.Count - 1)
                            counter = 0;
                        else
                            counter++;
                    }
                    else
                    {
                        Image1 = exerciseImages[0].image;
                    }
                }
                else
                {
                    Image1 = "resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared";
                }
            }
            catch (Exception ex)
            {
                ex.Report(new { ExerciseImages = exerciseImages });
            }

            return counter;
        }

        /// <summary>
        /// Marks the set completed and saves before anything else; a failed save only shows a toast
        /// and returns false. In a superset it moves to the rest or the next set only when every
        /// set with the same number is done across the exercises; otherwise ExecuteSet(true) plays
        /// the next open set without the intro popup.
        /// </summary>
        private async Task<bool> CompleteSet(WorkoutLogSetMapping workoutLogSetMapping)
        {
            _isTimerTaskRunning = false;
            workoutLogSetMapping.IsCompleted = true;
            var success = await SaveData(false);
            if (success)
            {
                if (IsSuperSet)
                {
                    if (WorkoutSetWeightLogs.Where(a => a.SetNumber == workoutLogSetMapping.SetNumber).All(s => s.IsCompleted))
                    {
                        await NextSetOrRest(this.WorkoutSetWeightLogs, null, workoutLogSetMapping);
                    }
                    else
                    {
                        await ExecuteSet(true);
                    }
                }
                else
                {
                    await NextSetOrRest(this.WorkoutSetWeightLogs, null, workoutLogSetMapping);
                }
            }
            else
            {
                NotificationComponent.ShowToast(AppRes.SaveFailed);
            }

            return success;
        }

        /// <summary>
        /// First toggles between the play icon (running) and the pause icon (paused); a non-null
        /// argument then overrides the toggle, so true always pauses and false always resumes. Both
        /// properties are raised at the end.
        /// </summary>
        public override void PausePlay(bool? pause = null)
        {
            if (PauseIcon != "resource://ixvaTec.Images.Icons.play.svg")
            {
                PauseIcon = "resource://ixvaTec.Images.Icons.play.svg";
                IsPaused = false;
            }
            else
            {
                PauseIcon = "resource://ixvaTec.Images.Icons.pause.svg";
                IsPaused = true;
            }

            if (pause != null)
            {
                if (pause == true)
                {
                    PauseIcon = "resource://ixvaTec.Images.Icons.pause.svg";
                    IsPaused = true;
                }
                else
                {
                    PauseIcon = "resource://ixvaTec.Images.Icons.play.svg";
                    IsPaused = false;
                }
            }

            RaisePropertyChanged(nameof(IsPaused));
            RaisePropertyChanged(nameof(PauseIcon));
        }

        /// <summary>
        /// Coming from the workout log page, a non-animated page-model pop returns there; from
        /// anywhere else the page is popped through the default navigation service.
        /// </summary>
        public async Task NavigateBackToWorkoutLog()
        {
            if (PreviousPageModel is WorkoutLogPageModel)
            {
                await CoreMethods.PopPageModel(false, true);
            }
            else
            {
                await FreshIOC.Container.Resolve<IFreshNavigationService>("DefaultNavigationServiceName").PopPage(true, true);
            }
        }
    }
}
