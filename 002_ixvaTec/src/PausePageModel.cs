/*
 * Drives the rest and set-execution screen of a workout log: it saves and deletes sets, moves
 * through exercises and supersets, and runs two one-second Device timers, a rest countdown or
 * count-up (RunPauseTimerAsync) and a manual set timer (RunManualTimer). Both timers share the
 * stopwatch field, and each stops on its next tick once App.IsInSetsPlay or its own running flag
 * is cleared, so CleanUpResourcesAsync and StopTimerRunning end them by clearing flags. When a
 * rest ends, CompleteTimer records the rest length and CompleteAndSave saves the set through
 * SaveSet, which then moves on through NextSetOrRest. Each tick also refreshes a persistent
 * notification and, when a watch is connected, sends the timer text to it.
 */
namespace ixvaTec
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Fitness.Shared.Components;
    using Fitness.Shared.Database;
    using Fitness.Shared.Database.Akavache;
    using Fitness.Shared.Database.Model;
    using Fitness.Shared.Helpers;
    using Fitness.Shared.Resx;
    using myNotifications;
    using ixvaTec.Components;
    using ixvaTec.Database;
    using ixvaTec.Pages;
    using Newtonsoft.Json;
    using PopupEssentials;
    using Rg.Plugins.Popup.Extensions;
    using Xamarin.Forms;
    using File = Fitness.Shared.Helpers.File.FileOperations;

    public class PausePageModel : BaseSetsLogPageModel, IPausePageModel
    {
        private string _lblSetNoText;
        /// <summary>
        /// Shared by RunManualTimer and RunPauseTimerAsync; each replaces it with a new instance
        /// when it starts, and the timer callbacks read whichever instance is current.
        /// </summary>
        private System.Diagnostics.Stopwatch stopwatch;
        private string lblRest;
        private string lblTimerText;
        private string lblTotalTimer;
        private string lblTotalTimerForegroundColor;
        private bool isSetsVisible;
        private bool isResting;
        private bool isGifVisible;

        private System.Globalization.CultureInfo currentCulture;

        private double rangeValue;

        private double startValue;

        private double endValue;

        private ObservableCollection<WorkoutLogSetMapping> completedWorkoutSetWeightLogs;

        /// <summary>
        /// Registers this instance as the IPausePageModel singleton, so
        /// DependencyService.Get&lt;IPausePageModel&gt;() resolves to this page model. The watch
        /// flag is copied from the app-wide value at construction time.
        /// </summary>
        public PausePageModel()
        {
            DependencyService.RegisterSingleton<IPausePageModel>(this);

            IsWatchConnected = App.IsSaWatchConnected;
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Audio settings are only configured on iOS, before any speech from this page
                // runs.
                DependencyService.Get<ITextToSpeechRenderer>().SetAudioSettings();
            }
        }

        public BodyStats CurrentBodyStats { get; set; }

        public bool IsSetsManuel { get; set; }

        /// <summary>
        /// Running flag of the manual set timer; clearing it makes the RunManualTimer tick return
        /// false and stop on its next second.
        /// </summary>
        public bool _isTimerTaskRunning { get; set; }

        /// <summary>
        /// Set by CleanUpResourcesAsync so that CompleteTimer skips saving while the page is
        /// leaving, and cleared again by StopTimerRunning when a rest ends normally.
        /// </summary>
        public bool PageIsPopping { get; set; }

        public string lblSetNoText
        {
            get => this._lblSetNoText;
            set
            {
                this._lblSetNoText = value;
                this.RaisePropertyChanged(nameof(this.lblSetNoText));
            }
        }

        /// <summary>
        /// A new Command is built on each read of the property; it toggles the sets list through
        /// ShowHideSets, which also raises the change notification.
        /// </summary>
        public Command ShowSetsCommand => new Command(() =>
        {
            this.ShowHideSets(!this.IsSetsVisible);
        });

        /// <summary>
        /// The IsSetsVisible setter ignores the value when there are no active sets, so the
        /// notification raised here can report an unchanged value.
        /// </summary>
        public void ShowHideSets(bool show)
        {
            IsSetsVisible = show;
            RaisePropertyChanged(nameof(IsSetsVisible));
        }

        public TimeSpan TimeSpan { get; set; }

        public string WeightFormat { get; set; }

        public int SetNumberToDelete { get; set; }

        /// <summary>
        /// The setter is internal, so code outside this assembly can read the suggestion but cannot
        /// set it.
        /// </summary>
        public string WeightSuggestion { get; internal set; }

        /// <summary>
        /// Running flag of the rest timer. RunPauseTimerAsync refuses to start a second rest while
        /// it is true, and its tick falls through to CompleteTimer once it is false.
        /// </summary>
        public bool IsPauseTimerRunning { get; set; }

        public string LblRest
        {
            get => this.lblRest;
            set
            {
                this.lblRest = value;
                this.RaisePropertyChanged(nameof(this.LblRest));
            }
        }

        public string LblTimerText
        {
            get => this.lblTimerText;
            set
            {
                this.lblTimerText = value;
                this.RaisePropertyChanged(nameof(this.LblTimerText));
            }
        }

        public string LblTotalTimer
        {
            get => this.lblTotalTimer;
            set
            {
                this.lblTotalTimer = value;
                this.RaisePropertyChanged(nameof(this.LblTotalTimer));
            }
        }

        /// <summary>
        /// Assigning a colour also rebuilds WatchReplaceStringMap, which maps the literal "#FFFFFF"
        /// to the new colour string, and raises its change notification so the bound view picks up
        /// the new mapping. SetTimerColor writes this property on every tick.
        /// </summary>
        public string LblTotalTimerForegroundColor
        {
            get => this.lblTotalTimerForegroundColor;
            set
            {
                SetProperty(ref this.lblTotalTimerForegroundColor, value);
                WatchReplaceStringMap = new Dictionary<string, string>
                {
                    { "#FFFFFF", lblTotalTimerForegroundColor },
                };

                this.RaisePropertyChanged(nameof(this.WatchReplaceStringMap));
            }
        }

        public Dictionary<string, string> WatchReplaceStringMap { get; set; }

        public bool IsSmallTimerVisible { get; set; }

        /// <summary>
        /// The setter raises no notification itself, and the value is only stored when
        /// ActiveWorkoutSetWeightLogs has items. Callers go through ShowHideSets so that listeners
        /// are told.
        /// </summary>
        public bool IsSetsVisible
        {
            get => this.isSetsVisible;
            set
            {
                if (this.ActiveWorkoutSetWeightLogs?.Count > 0)
                {
                    this.isSetsVisible = value;
                    // Keeps the small timer in step with the sets list: visible exactly when the
                    // sets are shown.
                    this.ShowSmallTimer();
                }
            }
        }

        /// <summary>
        /// Entering the resting state closes any open rating popup, because
        /// ShowExerciseRating(false) always takes the pop branch.
        /// </summary>
        public bool IsResting
        {
            get => this.isResting;
            set
            {
                this.isResting = value;
                this.RaisePropertyChanged(nameof(this.IsResting));
                if (this.IsResting)
                {
                    this.ShowExerciseRating(false);
                }
            }
        }

        /// <summary>
        /// Runs on the main thread because it pushes or pops popups. With display true and not
        /// resting, it only asks for a rating when the exercise has none above zero yet; in every
        /// other case it pops all RateUsPopupPage popups.
        /// </summary>
        protected override void ShowExerciseRating(bool display)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (display && !this.isResting)
                    {
                        var rating = await LocalData.GetExerciseRating(this.CurrentWorkoutLogExerciseMapping.exercise.id);
                        if (rating?.Rating > 0)
                        {
                            return;
                        }

                        await AddNewRating(this.CurrentWorkoutLogExerciseMapping.exercise);
                        return;
                    }

                    await PromptDialogs.PopAllPopupAsync<RateUsPopupPage>(this._navigation, false);
                }
                catch (Exception e)
                {
                    ExceptionComponent.Report(e, new Dictionary<string, object>
                    {
                        { nameof(this.CurrentWorkoutLogExerciseMapping), CurrentWorkoutLogExerciseMapping },
                    });
                }
            });
        }

        public bool IsGifVisible
        {
            get => this.isGifVisible;
            set => SetProperty(ref this.isGifVisible, value);
        }

        public System.Globalization.CultureInfo CurrentCulture
        {
            get => this.currentCulture;
            set
            {
                this.currentCulture = value;
                this.RaisePropertyChanged(nameof(this.CurrentCulture));
            }
        }

        public double RangeValue
        {
            get
            {
                return this.rangeValue;
            }

            set
            {
                this.rangeValue = value;

                // New value is being set.
                this.RaisePropertyChanged("RangeValue");
            }
        }

        public double StartValue
        {
            get
            {
                return this.startValue;
            }

            set
            {
                this.startValue = value;
                this.RaisePropertyChanged(nameof(this.StartValue));
            }
        }

        public double EndValue
        {
            get
            {
                return this.endValue;
            }

            set
            {
                this.endValue = value;
                this.RaisePropertyChanged("EndValue");
            }
        }

        /// <summary>
        /// The getter creates an empty collection on first read, so callers never get null. The
        /// setter ignores null and keeps the existing collection.
        /// </summary>
        public ObservableCollection<WorkoutLogSetMapping> CompletedWorkoutSetWeightLogs
        {
            get => this.completedWorkoutSetWeightLogs ?? (this.completedWorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>());

            set
            {
                if (value != null)
                {
                    this.completedWorkoutSetWeightLogs = value;
                    this.RaisePropertyChanged(nameof(this.CompletedWorkoutSetWeightLogs));
                }
            }
        }

        /// <summary>
        /// Full length of the current rest. In non-stop logs the rest timer counts down from it
        /// (TimeSpan = TotalPause - elapsed), so Add30SecsClick lengthens a running countdown.
        /// </summary>
        public TimeSpan TotalPause { get; set; }

        public Command RemoveSetCmd => new Command<WorkoutLogSetMapping>(async (selected) =>
        {
            await DeleteSet(selected);
        });

        /// <summary>
        /// Toggles speech and stores the choice in the user preferences. GetSetSpeech and
        /// RunPauseTimerAsync read IsSpeechEnabled before speaking.
        /// </summary>
        public Command SoundClicked
        {
            get
            {
                return new Command(() =>
                {
                    if (!this.IsSoundOn)
                    {
                        this.SoundIcon = "resource://ixvaTec.Images.Icons.volume_on.svg";
                        this.IsSoundOn = true;
                        AkavacheDB.UserPreferences.IsSpeechEnabled = true;
                    }
                    else
                    {
                        this.SoundIcon = "resource://ixvaTec.Images.Icons.volume_off.svg";
                        this.IsSoundOn = false;
                        AkavacheDB.UserPreferences.IsSpeechEnabled = false;
                    }

                    this.RaisePropertyChanged(nameof(this.SoundIcon));
                });
            }
        }

        public Command CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await this.CompleteWorkoutLog(true, false, AppRes.Cancel);
                });
            }
        }

        /// <summary>
        /// A negative result from GetRestTime means the prompt was dismissed, and nothing changes.
        /// Otherwise the chosen seconds go onto the tapped set and the whole workout log is written
        /// to the cache under its Key.
        /// </summary>
        public Command RestTimeCommand => new Command<WorkoutLogSetMapping>(async (WorkoutLogSetMapping selected) =>
        {
            var restTime = await GetRestTime();
            if (restTime < 0)
                return;
            selected.RestTimeInSecs = restTime;
            using (var cacheDb = new AkavacheDB())
            {
                await cacheDb.Save(this.WorkoutLog, this.WorkoutLog.Key, true);
            }
        });

        public Command OrderExercisesClick => new Command(async () =>
        {
            await this.CoreMethods.PushPageModel<ReorderWorkoutLogExercisesPageModel>(this.WorkoutLog);
        });

        public override Command SaveSetClick { get; set; }

        public override Command DeleteSetCmd => new Command(async () =>
        {
            await this.DeleteSet();
        });

        /// <summary>
        /// Example: in a non-stop rest with TotalPause 62 s and 50 s elapsed, 12 s remain; after
        /// the tap TotalPause is 92 s and 42 s remain. In a count-up rest only TotalPause changes.
        /// </summary>
        public override Command Add30SecsClick => new Command(() =>
        {
            try
            {
                this.TotalPause = this.TotalPause.Add(new TimeSpan(0, 0, 30));
            }
            catch (Exception e)
            {
                e.Report("workoutLog", this.WorkoutLog);
                NotificationComponent.ShowToast(AppRes.Error);
            }
        });

        public override Command CompleteSetClick { get; set; }

        /// <summary>
        /// Passes false so that leaving the page keeps the app-wide watch connection flag as it
        /// was.
        /// </summary>
        public void PageWasPoppedEvent(object sender, EventArgs e)
        {
            this.CleanUpResourcesAsync(false);
        }

        /// <summary>
        /// Does nothing here. CompleteAndSave calls it right after SaveSet, so a derived page model
        /// can override it to start the next set.
        /// </summary>
        public virtual async Task ExecuteSet(bool isFirstPageDisplayed = false)
        {
            await Task.FromResult(true);
        }

        /// <summary>
        /// Deletes one set number from every active exercise mapping, which covers each exercise of
        /// a superset round. With no argument, the highest set number of the first active mapping
        /// is deleted. Returns the save result of the last mapping handled, and false when there
        /// are no active mappings or an error occurs.
        /// </summary>
        public async Task<bool> DeleteSet(WorkoutLogSetMapping setToDeleteWorkoutLogSetMapping = null)
        {
            var success = false;
            var continueNextExercise = false;
            // The loading dialog stays open for the whole deletion and is closed when the using
            // block is disposed.
            using (var source = new Dialogs("Loading", this._navigation))
            {
                try
                {
                    if (this.ActiveWorkoutLogExerciseMappings?.Count > 0)
                    {
                        if (setToDeleteWorkoutLogSetMapping == null)
                        {
                            this.SetNumberToDelete = this.ActiveWorkoutLogExerciseMappings[0]
                                .WorkoutLogSetMappings.Max(s => s.SetNumber);
                        }
                        else
                        {
                            this.SetNumberToDelete = setToDeleteWorkoutLogSetMapping.SetNumber;
                        }

                        foreach (var workoutLogExerciseMapping in this.ActiveWorkoutLogExerciseMappings)
                        {
                            try
                            {
                                var workoutLogSetMapping =
                                    workoutLogExerciseMapping?.WorkoutLogSetMappings?.FirstOrDefault(s =>
                                        s.SetNumber == this.SetNumberToDelete);
                                // A mapping without this set number is skipped; the other mappings
                                // are still processed.
                                if (workoutLogSetMapping == null)
                                {
                                    continue;
                                }

                                if (this.WorkoutSetWeightLogs.Any())
                                {
                                    // Renumbers the later sets so the numbers stay contiguous.
                                    // Example: deleting set 2 of sets 1–4 turns sets 3 and 4 into
                                    // 2 and 3.
                                    var sets = workoutLogExerciseMapping
                                        .WorkoutLogSetMappings?.Where(ex => ex.SetNumber > this.SetNumberToDelete).ToList();
                                    if (sets?.Count > 0)
                                    {
                                        foreach (var workoutLogSet in sets)
                                        {
                                            workoutLogSet.SetNumber = workoutLogSet.SetNumber - 1;
                                        }
                                    }

                                    this.WorkoutSetWeightLogs.Remove(workoutLogSetMapping);
                                    workoutLogExerciseMapping?.WorkoutLogSetMappings?.Remove(workoutLogSetMapping);
                                    if (workoutLogExerciseMapping?.WorkoutLogSetMappings != null)
                                    {
                                        // All() is true for an empty list, so removing the last
                                        // set also marks the exercise mapping completed.
                                        if (workoutLogExerciseMapping.WorkoutLogSetMappings.All(s =>
                                            s.IsCompleted))
                                        {
                                            workoutLogExerciseMapping.IsCompleted = true;
                                        }
                                    }
                                }

                                // The log is saved once per mapping processed, not once per
                                // deletion.
                                success = await this.SaveData();

                                if (success)
                                {
                                    if (workoutLogExerciseMapping?.WorkoutLogSetMappings == null ||
                                        workoutLogExerciseMapping.WorkoutLogSetMappings.Count == 0)
                                    {
                                        // With no sets left, the whole exercise mapping is
                                        // removed. deleteOnly true keeps RemoveExerciseMapping
                                        // from advancing by itself, because RunNextExercise below
                                        // does that.
                                        continueNextExercise = true;
                                        await this.RemoveExerciseMapping(workoutLogExerciseMapping, true);
                                    }
                                    else
                                    {
                                        if (workoutLogExerciseMapping.WorkoutLogSetMappings.All(s => s.IsCompleted))
                                        {
                                            continueNextExercise = true;
                                        }
                                        else
                                        {
                                            var completedActiveSetMappings = workoutLogExerciseMapping.WorkoutLogSetMappings.Count;
                                            // Caps the shown set number at the remaining count.
                                            // Example: with 4 sets left and active set number 5,
                                            // the label reads "4/4" followed by the Sets text;
                                            // with active set 2 it reads "2/4".
                                            this.lblSetNoText = ((this.ActiveWorkoutLogSetMapping?.SetNumber > completedActiveSetMappings
                                                                     ? completedActiveSetMappings
                                                                     : this.ActiveWorkoutLogSetMapping?.SetNumber)
                                                                 + "/" + completedActiveSetMappings + " " + AppRes.Sets);

                                            this.GetExerciseSets(false, false, false, this.CurrentWorkoutLogExerciseMapping, false);
                                        }
                                    }

                                    this.RaisePropertyChanged(nameof(this.WorkoutSetWeightLogs));
                                    this.RaisePropertyChanged(nameof(this.WorkoutLogExerciseMappings));
                                    this.FetchCurrentLogSetMappingAndSend();
                                }

                                // Runs even when the save failed, with continueNextExercise as
                                // last set by an earlier mapping in this loop.
                                await this.RunNextExercise(continueNextExercise);
                            }
                            catch (Exception e)
                            {
                                e.Report($"Set To Delete:{setToDeleteWorkoutLogSetMapping?.SetNumber}",
                                    workoutLogExerciseMapping);
                                success = false;
                            }
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }
                catch (Exception e)
                {
                    e.Report("Set To Delete", setToDeleteWorkoutLogSetMapping);
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Saves SelectedSetLog and then moves the workout on: to the next exercise of a superset
        /// round, or to the next set or a rest. The weight, amountExec and isSpeech parameters are
        /// not read here. IsSaveSet is set for the duration of the save and cleared on both the
        /// success and the failure path.
        /// </summary>
        public async Task<bool> SaveSet(bool saveSelectedLog = true, bool isSpeech = false, double? weight = null, int? amountExec = null)
        {
            try
            {
                this.IsSaveSet = true;
                if (this.SelectedSetLog != null)
                {
                    if (saveSelectedLog)
                    {
                        // Marks the set as entered when a weight or a rep count is present. The
                        // superset step below relies on WeightEntered to find exercises still open
                        // in this round.
                        if (this.SelectedSetLog.Weight > 0 || this.SelectedSetLog.AmountExec > 0)
                        {
                            this.SelectedSetLog.WeightEntered = true;
                        }
                    }

                    var totalCalories = 0.0;
                    if (!this.WorkoutLog.IsNonStop)
                    {
                        var totalLiftTime = 0;
                        try
                        {
                            // LblTimerText holds "mm:ss " from the timers, so prefixing "00:"
                            // gives hours:minutes:seconds. Example: "01:30 " parses to 90 seconds.
                            // When parsing fails the lift time stays 0.
                            if (TimeSpan.TryParse($"00:{this.LblTimerText}", out var time))
                            {
                                totalLiftTime = (int)time.TotalSeconds;
                            }
                        }
                        catch (Exception e)
                        {
                            e.Report("lblTimerText", this.LblTimerText);
                        }

                        this.ActiveWorkoutLogSetMapping.TotalLiftTime = totalLiftTime;
                        this.SelectedSetLog.TotalLiftTime = totalLiftTime;
                        // From here on the selected log and the active mapping are the same
                        // object, so later updates to one show in the other.
                        this.ActiveWorkoutLogSetMapping = this.SelectedSetLog;
                    }

                    //Calculate Calories
                    totalCalories = await this.GetTotalBurnCalories(totalCalories);

                    var success = await this.SaveData(false);
                    if (success)
                    {
                        this.SavedSet = this.SelectedSetLog;
                        // The best-set check runs on a background task and is not awaited; it can
                        // be cancelled through Ct.
                        Task.Run(() => this.CheckIfBestSet(this.SavedSet), this.Ct).ConfigureAwait(false);
                        if (this.ActiveWorkoutSetWeightLogs?.Count > this.SavedSet?.SetNumber)
                        {
                            // Carry the weight over to the next set
                            var nextSet =
                                this.ActiveWorkoutSetWeightLogs?.FirstOrDefault(s =>
                                     s.SetNumber == this.SavedSet.SetNumber + 1 && !s.IsCompleted);
                            if (nextSet != null && this.SavedSet != null)
                            {
                                // Worked cases with a saved weight of 50: a next-set weight of 0
                                // (any value below 1 in magnitude) becomes 50, 40 becomes 50, and
                                // 60 stays 60. The next set never drops below the weight just
                                // lifted.
                                nextSet.Weight = Math.Abs(nextSet.Weight) < 1 ? this.SavedSet.Weight : nextSet.Weight < this.SavedSet.Weight ? this.SavedSet.Weight : nextSet.Weight;
                            }
                        }

                        // Move on to the next exercise of the super set
                        if (this.IsSuperSet)
                        {
                            // Picks the first set of the same round (same set number) whose weight
                            // has not been entered yet, which is the next exercise of the
                            // superset.
                            var nextSuperSet =
                                this.WorkoutSetWeightLogs?.FirstOrDefault(a =>
                                    a.SetNumber == this.SelectedSetLog.SetNumber && !a.WeightEntered);

                            if (nextSuperSet != null)
                            {
                                var next = this.ActiveWorkoutLogExerciseMappings?.FirstOrDefault(s =>
                                    s.exercise.name == nextSuperSet.ExerciseName);
                                if (next != null)
                                {
                                    this.CurrentWorkoutLogExerciseMapping = next;
                                    this.RaisePropertyChanged(nameof(this.CurrentWorkoutLogExerciseMapping));
                                    // Switches the active exercise and its set list to the
                                    // superset partner, then in timed logs announces the set and
                                    // starts the manual timer for it.
                                    this.ActiveWorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>(next.WorkoutLogSetMappings);
                                    this.ActiveWorkoutLogSetMapping = this.SelectedSetLog = nextSuperSet;
                                    if (!this.WorkoutLog.IsNonStop)
                                    {
                                        await this.GetSetSpeech();
                                        this.RunManualTimer();
                                    }
                                }
                            }
                            else
                            {
                                // Every exercise of the round has been entered, so the round ends
                                // and a rest or the next round follows.
                                this.ShowHideSets(false);
                                if (!this.WorkoutLog.IsNonStop)
                                {
                                    await NextSetOrRest(this.ActiveWorkoutSetWeightLogs, null, this.SelectedSetLog);
                                }
                            }
                        }
                        else
                        {
                            this.ShowHideSets(false);
                            if (!this.WorkoutLog.IsNonStop)
                            {
                                // Check Next set or Rest
                                if (this.SelectedSetLog?.SetNumber < this.WorkoutSetWeightLogs.Count)
                                {
                                    // Set numbers start at 1, so indexing by the current number
                                    // selects the following entry. Example: after set 2 of 4,
                                    // index 2 is the third entry, provided WorkoutSetWeightLogs is
                                    // in set order.
                                    this.ActiveWorkoutLogSetMapping = this.SelectedSetLog = this.WorkoutSetWeightLogs[this.SelectedSetLog.SetNumber];
                                }

                                await this.NextSetOrRest(this.WorkoutSetWeightLogs, null, this.SavedSet);
                            }
                        }

                        NotificationComponent.ShowToast(AppRes.Saved);
                        if (totalCalories > 0)
                        {
                            var success1 = new SuccessPopupPage($"{totalCalories} kcals");
                            await NavigationExtension.PushPopupAsync(this._navigation, success1);
                        }
                    }
                    else
                    {
                        NotificationComponent.ShowToast(AppRes.SaveFailed);
                    }

                    this.IsSaveSet = false;
                    return success;
                }
                else
                {
                    this.IsSaveSet = false;
                }
            }
            catch (Exception e)
            {
                e.Report($"{nameof(this.SelectedSetLog)}", this.SelectedSetLog);
            }

            return false;
        }

        /// <summary>
        /// Works out the set's duration in seconds and passes it to the calories calculation.
        /// SetTypeId 2 counts AmountExec as minutes, so 3 gives 180 s. Other types use the larger
        /// of the recorded lift time and two seconds per rep, so 10 reps with a 15 s lift time give
        /// 20 s. The result is also added to the log's running total.
        /// </summary>
        private async Task<double> GetTotalBurnCalories(double totalCalories)
        {
            try
            {
                if (this.SelectedSetLog != null)
                {
                    var amountOfSec = this.SelectedSetLog.AmountExec * 2;
                    var totalSecs = this.SelectedSetLog.SetTypeId == 2 ? this.SelectedSetLog.AmountExec * 60
                        : this.SelectedSetLog.TotalLiftTime > amountOfSec ? this.SelectedSetLog.TotalLiftTime : amountOfSec;
                    totalCalories = await CaloriesComponent.GetBurntCaloriesAsync(
                        this.CurrentWorkoutLogExerciseMapping.Exerciseid, this.WorkoutLog.UserWeight, totalSecs,
                        this.CurrentBodyStats, this.CurrentWorkoutLogExerciseMapping.IsSuperSet ?? false, false, false);
                    this.SelectedSetLog.Calories = totalCalories;
                }

                // Runs even without a selected set; the calories passed in (0.0 from SaveSet) are
                // then recorded and added to the total.
                this.ActiveWorkoutLogSetMapping.Calories = totalCalories;
                this.WorkoutLog.TotalBurntCalories += totalCalories;
            }
            catch (Exception e)
            {
                e.Report($"{nameof(this.SelectedSetLog)}", this.SelectedSetLog);
            }

            return totalCalories;
        }

        /// <summary>
        /// Automatic mode (IsSetsManuel false) enters the resting state and starts the rest timer
        /// with the time elapsed since the log was created. Manual mode, unless CheckIfLastSet
        /// reports the last set, may move to another exercise and opens a timer popup; when the
        /// popup closes, the next set is announced and the manual timer starts.
        /// </summary>
        public async Task NextSetOrRest(ObservableCollection<WorkoutLogSetMapping> selectedWorkoutSetWeightLogs, WorkoutLogExerciseMapping selectedWorkoutLogExerciseMapping = null, WorkoutLogSetMapping savedWorkoutSetMapping = null)
        {
            var inCompleteSetExist = this.WorkoutSetWeightLogs.Any(w => !w.IsCompleted);
            if (!this.IsSetsManuel)
            {
                var startTime = DateTimeOffset.Now.Subtract(this.WorkoutLog.DateCreatedLocal);

                // Setting IsResting first closes any rating popup and gives the notification its
                // pause flag.
                this.IsResting = true;
                await this.RunPauseTimerAsync(startTime);
            }
            else
            {
                if (!await this.CheckIfLastSet(inCompleteSetExist, null, true, false))
                {
                    if (this.ActiveWorkoutLogExerciseMappings?.Count > 0)
                    {
                        try
                        {
                            if (this.ActiveWorkoutLogExerciseMappings.Count > 1)
                            {
                                // Incomplete exercises in display order are handed to
                                // ResetCurrentExercise. This only happens when more than one
                                // active exercise mapping exists, as in a superset.
                                var exercises = this.WorkoutLog.workoutLogExerciseMappings
                                    .Where(s => !s.IsCompleted).OrderBy(e => e.DisplayOrder).ToList();

                                this.ResetCurrentExercise(selectedWorkoutLogExerciseMapping, exercises, false);
                            }
                        }
                        catch (Exception e)
                        {
                            e.Report("SelectedWorkoutSetWeightLogs", selectedWorkoutSetWeightLogs);
                        }

                        // Stops any running manual timer before the popup opens; the Disappearing
                        // handler starts a fresh one.
                        this._isTimerTaskRunning = false;
                        if (!this.WorkoutLog.IsNonStop)
                        {
                            var startTime = DateTimeOffset.Now.Subtract(this.WorkoutLog.DateCreatedLocal);
                            var timer = new TimerPopup(startTime, this.IsWatchConnected, null, this.ActiveWorkoutLogExerciseMappings, false, 0, false, this.ActiveWorkoutLogSetMapping.SetNumber, this.WorkoutLog);
                            timer.Disappearing += async (sender, e) =>
                            {
                                await this.GetSetSpeech();
                                this.RunManualTimer();
                            };
                            await PromptDialogs.PushNewPopup(timer, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts up the time spent on the current set once per second. The limit is the set's own
        /// rest time when above zero, otherwise the preferred rest time, otherwise 60, plus 2
        /// seconds: with no set value and no preferences it is 62. Returning true from the callback
        /// keeps Device.StartTimer repeating; false ends it.
        /// </summary>
        public void RunManualTimer()
        {
            if (!App.IsInSetsPlay)
            {
                return;
            }

            var restTime = this.ActiveWorkoutLogSetMapping != null && this.ActiveWorkoutLogSetMapping.RestTimeInSecs != null && this.ActiveWorkoutLogSetMapping.RestTimeInSecs > 0 ? this.ActiveWorkoutLogSetMapping.RestTimeInSecs.Value : AkavacheDB.UserPreferences?.RestTime ?? 60;
            var totalSecs = restTime;
            totalSecs += 2; // Consider delays
            this.stopwatch = System.Diagnostics.Stopwatch.StartNew();
            // The flag is checked on every tick, so clearing it anywhere stops this timer within a
            // second.
            this._isTimerTaskRunning = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                if (App.IsInSetsPlay && this._isTimerTaskRunning)
                {
                    if (this.stopwatch.IsRunning)
                    {
                        this.TimeSpan = this.stopwatch.Elapsed;
                        // Minutes and seconds only; at one hour or more the hours are dropped from
                        // the label.
                        this.LblTimerText = $"{this.TimeSpan.Minutes:00}:{this.TimeSpan.Seconds:00} ";
                        if (this.IsWatchConnected)
                        {
                            CrossSAServices.SendMessage($"3|{this.LblTimerText}|{this.TimeSpan.TotalSeconds}");
                        }

                        // The over-rest notification and the timer colour only apply in automatic
                        // mode.
                        if (AkavacheDB.UserPreferences != null && !this.IsSetsManuel)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await SetExecutionComponent.OverRestNotificationForNonPlayingRest(
                                    this.TimeSpan, false, totalSecs, false);
                            });
                            this.SetTimerColor(false);
                        }

                        // Refreshes the notification from a background task on every tick without
                        // awaiting it.
                        Task.Run(async () =>
                           await this.StartForegroundService(this.LblTimerText, this.ActiveWorkoutLogSetMapping.ExerciseName, totalSecs, this.TimeSpan.TotalSeconds));

                        return true;
                    }

                    if (Device.RuntimePlatform == Device.UWP && !Settings.IsXbox && App.IsAppInBackground)
                    {
                        this.StopForegroundService();
                    }

                    // Reached when the stopwatch was stopped elsewhere, for example by
                    // CompleteTimer; the timer ends here.
                    this.stopwatch.Stop();
                    return false;
                }

                this._isTimerTaskRunning = false;
                return false;
            });
        }

        /// <summary>
        /// An already completed log, or a non-stop log shown on SetsManualTrackingPage, only pops
        /// the page and returns false. Otherwise completion is handed to WorkoutLogComponent, whose
        /// result is returned.
        /// </summary>
        public async Task<bool> CompleteWorkoutLog(bool showCompleteLater, bool sendMessage, string cancelMessage = "")
        {
            var completed = false;
            if (this.WorkoutLog.IsCompleted || (this.CurrentPage is SetsManualTrackingPage && this.WorkoutLog.IsNonStop))
            {
                await this.CoreMethods.PopPageModel();
            }
            else
            {
                if (cancelMessage.Length == 0)
                {
                    cancelMessage = AppRes.Cancel;
                }

                completed = await new WorkoutLogComponent().CompleteWorkoutLog(
                    this.WorkoutLog, this.CoreMethods, this._navigation, sendMessage,
                    showCompleteLater, false,
                    false, true);
            }

            return completed;
        }

        /// <summary>
        /// Stops both timers by clearing their flags; each ends on its next tick. PageIsPopping
        /// makes CompleteTimer skip saving the set on that final tick. App.IsInSetsPlay is cleared
        /// as well, which the timer callbacks and their start guards also check.
        /// </summary>
        public void CleanUpResourcesAsync(bool disconnectWatch = true)
        {
            this.PageIsPopping = true;
            this._isTimerTaskRunning = false;
            this.IsPauseTimerRunning = false;
            if (this.GetNotificationMode(false, true))
            {
                Task.Run(() =>
                {
                    // Sends the "-1" message to the watch in the background and then marks the
                    // watch disconnected for this page.
                    CrossSAServices.SendMessage($"-1");
                }).ConfigureAwait(false);
                this.IsWatchConnected = false;
            }

            this.StopForegroundService();
            App.IsInSetsPlay = false;
            // Leaving the page with disconnectWatch false leaves the app-wide watch flag as it was.
            App.IsSaWatchConnected = App.IsSaWatchConnected && !disconnectWatch;
        }

        /// <summary>
        /// An exercise mapping is removed whole. A set is removed from every exercise mapping that
        /// shares the current exercise's DisplayOrder, so deleting a superset set removes that set
        /// number from each partner. Single throws when a partner has no set, or more than one,
        /// with that number. The returned value is the result for the last mapping processed.
        /// </summary>
        public override async Task<bool> DeleteData<T>(T deletedItem)
        {
            if (deletedItem == null)
            {
                return false;
            }

            var success = false;
            var deleted = deletedItem as WorkoutLogExerciseMapping;
            if (deleted != null)
            {
                success = await this.RemoveExerciseMapping(deleted);
            }
            else
            {
                var deletedSets = this.WorkoutLog.workoutLogExerciseMappings
                    .Where(e => e.DisplayOrder == this.CurrentWorkoutLogExerciseMapping.DisplayOrder).ToList();
                var deletedSet = deletedItem as WorkoutLogSetMapping;
                if (deletedSet != null)
                {
                    foreach (var workoutLogExerciseMapping in deletedSets)
                    {
                        var workoutLogSetMapping = workoutLogExerciseMapping.WorkoutLogSetMappings
                            .Single(s => s.SetNumber == deletedSet.SetNumber);
                        success = await this.RemoveSet(workoutLogSetMapping, workoutLogExerciseMapping);
                        // Each changed mapping is sent to the watch separately, in the background.
                        if (this.IsWatchConnected)
                        {
                            Task.Run(() =>
                            {
                                CrossSAServices.SendWorkoutLogExerciseUpdate(workoutLogExerciseMapping);
                            }).ConfigureAwait(false);
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Pauses the workout after the user confirms. When the current exercise is done and a rest
        /// is running, the new exercise page also gets the lowest DisplayOrder among incomplete
        /// exercises, or 0 if none remain.
        /// </summary>
        public override async Task AddExercise()
        {
            try
            {
                if (await this.CoreMethods.DisplayAlert(string.Empty, $"{AppRes.AddExercise}?", AppRes.OK, AppRes.Cancel))
                {
                    this.PausePlay(true);
                    if (this.CurrentWorkoutLogExerciseMapping.IsCompleted && this.IsPauseTimerRunning)
                    {
                        var displayOrder = this.WorkoutLog.workoutLogExerciseMappings
                            .Where(e => !e.IsCompleted).OrderBy(e => e.DisplayOrder).Select(s => s.DisplayOrder)
                            .FirstOrDefault();
                        await this.CoreMethods.PushPageModel<WorkoutExercisePageModel>((this.WorkoutLog, displayOrder));
                    }
                    else
                    {
                        await this.CoreMethods.PushPageModel<WorkoutExercisePageModel>(this.WorkoutLog);
                    }
                }
            }
            catch (Exception e)
            {
                e.Report($"CurrentWorkoutLogExerciseMapping:", this.CurrentWorkoutLogExerciseMapping);
            }
        }

        /// <summary>
        /// Runs one rest. TotalPause is the GetTotalSecs result plus 2 s. Non-stop logs count down
        /// from it; other logs count up from zero. Each tick updates the label, the range value,
        /// the watch, notifications and the colour. When the countdown reaches zero it vibrates and
        /// clears IsPauseTimerRunning, and the next tick falls through to CompleteTimer, which
        /// records the rest and saves the set.
        /// </summary>
        public async Task RunPauseTimerAsync(TimeSpan totalTime)
        {
            if (!App.IsInSetsPlay)
            {
                return;
            }

            // A second call during a running rest, or while the page is leaving, starts nothing.
            if (this.IsPauseTimerRunning || this.PageIsPopping)
            {
                return;
            }

            this.stopwatch = new System.Diagnostics.Stopwatch();
            this.stopwatch.Start();
            if (AkavacheDB.UserPreferences.IsSpeechEnabled)
            {
                await SetExecutionComponent.TextToSpeech(AppRes.SpeechSetEnds);
            }

            this.IsSegmentedGenderVisible = false;
            var totalTimeTxt = GetTotalTimeText(totalTime);
            this.GetTotalBurnCalories();
            this.LblTotalTimer = AppRes.TotalTime + " " + totalTimeTxt;
            this.LblTotalTimerForegroundColor = "#008000";

            var totalSecs = this.GetTotalSecs();
            totalSecs += 2; // Consider delays
            // StartValue and EndValue bound the range bound to RangeValue, which the tick sets to
            // the displayed seconds.
            this.StartValue = 0;
            this.EndValue = totalSecs;
            this.TotalPause = TimeSpan.FromSeconds(totalSecs);

            // Send info to the watch
            if (this.GetNotificationMode(false, true))
            {
                Task.Run(() =>
                {
                    CrossSAServices.SendWorkoutLogInfo(totalTimeTxt, this.TotalCaloriesBurnt, totalSecs);
                }, this.Ct).ConfigureAwait(false);
            }

            this.IsPauseTimerRunning = true;
            this.ShowHideSets(true);
            File.Log("PauseTime started!");

            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                // Any of leaving sets play, IsPauseTimerRunning false or a cancelled Ct falls
                // through to the completion code below.
                if (App.IsInSetsPlay && this.IsPauseTimerRunning)
                {
                    if (!this.Ct.IsCancellationRequested)
                    {
                        if (this.WorkoutLog.IsNonStop)
                        {
                            this.TimeSpan = this.TotalPause - this.stopwatch.Elapsed;
                        }
                        else
                        {
                            this.TimeSpan = this.stopwatch.Elapsed;
                        }

                        this.LblTimerText = $"{this.TimeSpan.Minutes:00}:{this.TimeSpan.Seconds:00} ";

                        if (this.IsWatchConnected)
                        {
                            CrossSAServices.SendMessage($"3|{this.LblTimerText}|{this.TimeSpan.TotalSeconds}");
                        }

                        this.RangeValue = this.TimeSpan.TotalSeconds;
                        if (AkavacheDB.UserPreferences != null)
                        {
                            // Spoken countdown in non-stop logs: with 4.3 s left, TotalSeconds is
                            // between 1 and 6, so "4" is spoken. This work runs on a separate task
                            // started with Ct, so it does not hold up the tick.
                            Task.Factory.StartNew(async () =>
                            {
                                if (AkavacheDB.UserPreferences.IsCountDownEnabled && this.WorkoutLog.IsNonStop && !this.IsPaused)
                                {
                                    if (this.TimeSpan.TotalSeconds > 1 && this.TimeSpan.TotalSeconds < 6)
                                    {
                                        await SetExecutionComponent.TextToSpeech(this.TimeSpan.Seconds.ToString());
                                    }
                                }

                                await SetExecutionComponent.OverRestNotificationForNonPlayingRest(
                                    this.TimeSpan, this.WorkoutLog.IsNonStop,
                                    AkavacheDB.UserPreferences.RestTime, true);
                            }, this.Ct);
                            this.SetTimerColor(true);
                            Task.Run(async () =>
                                await this.StartForegroundService(this.LblTimerText, AppRes.SpeechSetEnds,
                                    this.TotalPause.TotalSeconds, this.TimeSpan.TotalSeconds));

                            // Either condition ends the rest. The label test also catches a
                            // remainder below one second, which still formats as "00:00".
                            if (this.TimeSpan.TotalSeconds <= 0 || this.LblTimerText == "00:00")
                            {
                                File.Log("ts.TotalSeconds 0! -1");
                                SetExecutionComponent.Vibrate(2);
                                this.StopTimerRunning();
                            }
                        }
                        else
                        {
                            // Without user preferences there is no vibration or colour change;
                            // only a countdown reaching zero ends the rest.
                            if (this.TimeSpan.TotalSeconds <= 0)
                            {
                                File.Log("ts.TotalSeconds 0! -2");
                                this.StopTimerRunning();
                            }
                        }

                        return true;
                    }
                }

                var totalRestTime = 0;
                try
                {
                    // Rest actually taken, in seconds. Example: totalSecs 62 and a countdown
                    // stopped with 20 s left gives 42; a countdown run to 0 gives 62.
                    // Convert.ToInt32 rounds to the nearest whole number.
                    totalRestTime = totalSecs - Convert.ToInt32(this.TimeSpan.TotalSeconds);
                }
                catch (Exception)
                {
                }

                return this.CompleteTimer(totalRestTime);
            });
        }

        public Notification Notification { get; set; }

        /// <summary>
        /// Shows or updates the persistent timer notification. It does nothing on iOS, without a
        /// user, or when the user has notifications off. The first call creates the Notification
        /// object; later calls change the same object with IsUpdate true. Android goes through
        /// ForegroundService, other platforms through CrossNotifications.
        /// </summary>
        public async Task StartForegroundService(string timerText, string title, double? totalSecs, double? currentSecs)
        {
            if (Device.RuntimePlatform == Device.iOS || this.User == null || !this.User.IsNotificationEnabled)
            {
                return;
            }

            try
            {
                if (!this.WorkoutLog.IsCompleted)
                {
                    // On UWP outside Xbox, the notification is only kept while the app is in the
                    // background; in the foreground it is removed.
                    if (Device.RuntimePlatform == Device.UWP && !Settings.IsXbox && !App.IsAppInBackground)
                    {
                        this.StopForegroundService();
                        return;
                    }

                    if (this.Notification == null)
                    {
                        this.Notification = new Notification
                        {
                            Id = 1234,
                            Date = null,
                            When = null,
                            Message = timerText,
                            IsUpdate = false,
                            Title = title,
                            SetInfo =
                                                               $"{AppRes.Set}-{this.ActiveWorkoutLogSetMapping.SetNumber}/{this.ActiveWorkoutSetWeightLogs.Count}",
                            Vibrate = false,
                            TotalSecs = (int?)totalSecs ?? 0,
                            IsPause = this.IsResting,
                            CurrentSecs = (int?)currentSecs ?? 0
                        };
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            EventComponent.TrackEvent(nameof(this.StartForegroundService), new Dictionary<string, string>
                            {
                                { "action", "start" },
                                { "message", timerText },
                                { "isTimerTaskRunning",  this._isTimerTaskRunning.ToString() },
                                { "IsPauseTimerRunning", this.IsPauseTimerRunning.ToString() },
                            });
                            ForegroundService.Current.Start(this.Notification);
                        }
                        else
                        {
                            await CrossNotifications.Current.Send(this.Notification).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        this.Notification.Message = timerText;
                        this.Notification.Title = title;
                        this.Notification.SetInfo =
                            $"{AppRes.Set}-{this.ActiveWorkoutLogSetMapping.SetNumber}/{this.ActiveWorkoutSetWeightLogs.Count}";
                        this.Notification.TotalSecs = (int?)totalSecs ?? 0;
                        this.Notification.IsPause = this.IsResting;
                        this.Notification.IsUpdate = true;
                        this.Notification.CurrentSecs = (int?)currentSecs ?? 0;

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            EventComponent.TrackEvent(nameof(this.StartForegroundService), new Dictionary<string, string>
                            {
                                { "action", "update" },
                                { "message", timerText },
                                { "isTimerTaskRunning",  this._isTimerTaskRunning.ToString() },
                                { "IsPauseTimerRunning", this.IsPauseTimerRunning.ToString() },
                            });
                            ForegroundService.Current.Update(this.Notification);
                        }
                        else
                        {
                            await CrossNotifications.Current.Send(this.Notification).ConfigureAwait(false);
                        }
                    }
                }
                else
                {
                    this.StopForegroundService();
                }
            }
            catch (Exception e)
            {
                e.Report($"WorkoutLog:", this.WorkoutLog);
            }
        }

        /// <summary>
        /// Removes the notification and clears the field, so the next StartForegroundService call
        /// creates a new one. It cancels the same id 1234 that StartForegroundService assigns. The
        /// "UpdateLog" unsubscribe runs even when there is no notification.
        /// </summary>
        private void StopForegroundService()
        {
            try
            {
                MessagingCenter.Unsubscribe<object, string>(this, "UpdateLog");
            }
            catch (Exception)
            {
                /* Ignore */
            }

            if (this.Notification == null)
            {
                return;
            }

            EventComponent.TrackEvent(nameof(this.StopForegroundService), new Dictionary<string, string>
            {
                { "action", "stop" },
                { "message", this.Notification.Message },
                { "isTimerTaskRunning", this._isTimerTaskRunning.ToString() },
                { "IsPauseTimerRunning", this.IsPauseTimerRunning.ToString() },
            });
            File.Log($"RemoveNotification entered!");
            if (Device.RuntimePlatform == Device.Android)
            {
                ForegroundService.Current.Cancel();
            }
            else
            {
                CrossNotifications.Current?.Cancel(1234, false);
            }

            this.Notification = null;
        }

        /// <summary>
        /// Announces the active set when speech is on, and says nothing for a missing or completed
        /// set. After the exercise name and set number it adds the amount by set type: minutes for
        /// type 2, the to-failure phrase for type 3, repetitions otherwise. The amount is only
        /// spoken when AmountExec is above zero.
        /// </summary>
        public async Task GetSetSpeech()
        {
            try
            {
                if (this.ActiveWorkoutLogSetMapping == null || this.ActiveWorkoutLogSetMapping.IsCompleted)
                {
                    return;
                }

                // Do Speech
                if (AkavacheDB.UserPreferences.IsSpeechEnabled)
                {
                    var speakText = AppRes.SpeechSetStart + this.ActiveWorkoutLogSetMapping.ExerciseName + " " +
                                    AppRes.Set + " " + this.ActiveWorkoutLogSetMapping.SetNumber;
                    if (this.ActiveWorkoutLogSetMapping.AmountExec > 0)
                    {
                        switch (this.ActiveWorkoutLogSetMapping.SetTypeId)
                        {
                            case 2:
                                // mins
                                speakText += " " + this.ActiveWorkoutLogSetMapping.AmountExec + AppRes.minsFullName;
                                break;
                            case 3:
                                // till fail
                                speakText += " " + AppRes.ToFailure;
                                break;
                            default:
                                speakText += " " + this.ActiveWorkoutLogSetMapping.AmountExec + " " +
                                             AppRes.RepsLong;
                                break;
                        }
                    }

                    await SetExecutionComponent.TextToSpeech(speakText);
                }
            }
            catch (Exception e)
            {
                e.Report($"ActiveWorkoutLogSetMapping:", this.ActiveWorkoutLogSetMapping);
            }
        }

        /// <summary>
        /// Removes an exercise mapping from the log and from the bound list, and saves the log. If
        /// no other mapping shares its DisplayOrder, later exercises move up one place: removing
        /// order 2 of 1, 2, 3 turns 3 into 2, while a superset partner left at order 2 prevents the
        /// shift. Returns whether the log list held the mapping.
        /// </summary>
        private async Task<bool> RemoveExerciseMapping(WorkoutLogExerciseMapping deletedItem, bool deleteOnly = false)
        {
            var success = false;
            try
            {
                var db = new AkavacheDB();
                if (deletedItem == null)
                {
                    throw new ArgumentNullException(nameof(deletedItem));
                }

                // Removed from both the stored log and the bound list; the two are separate
                // collections.
                success = this.WorkoutLog.workoutLogExerciseMappings.Remove(deletedItem);
                this.WorkoutLogExerciseMappings.Remove(deletedItem);
                if (deletedItem.DisplayOrder > 0 && !this.WorkoutLog.workoutLogExerciseMappings.Any(i =>
                        i.DisplayOrder == deletedItem.DisplayOrder))
                {
                    foreach (var ex in this.WorkoutLog.workoutLogExerciseMappings.Where(ex =>
                        ex.DisplayOrder > deletedItem.DisplayOrder).ToList())
                    {
                        ex.DisplayOrder = ex.DisplayOrder - 1;
                    }
                }

                this.WorkoutLog.DateModified = DateTime.Now;
                await db.SaveAsync(this.WorkoutLog, this.WorkoutLog.Key, true);

                if (deletedItem?.WorkoutLogSetMappings?.Count > 0)
                {
                    if (this.WorkoutSetWeightLogs?.Count > 0)
                    {
                        foreach (var s in deletedItem.WorkoutLogSetMappings)
                        {
                            this.WorkoutSetWeightLogs.Remove(s);
                        }
                    }
                }

                var inCompleteSetExist = this.WorkoutSetWeightLogs.Any(w => !w.IsCompleted);
                var isLastSet = await this.CheckIfLastSet(inCompleteSetExist, null, true, true);
                // deleteOnly callers such as DeleteSet do their own advancing, so the method
                // returns here. This early return also skips the watch update at the end.
                if (deleteOnly)
                {
                    return true;
                }

                // Advances only when this was the current exercise, more sets remain, and, for a
                // superset, no incomplete partner is left at the same DisplayOrder.
                if (!isLastSet && deletedItem.IsCurrent &&
                    (deletedItem.IsSuperSet == false ||
                     !this.WorkoutLog.workoutLogExerciseMappings.Any(e =>
                         e.DisplayOrder == deletedItem.DisplayOrder && !e.IsCompleted)))
                {
                    await this.RunNextExercise(true);
                }

                // Once the workout is completed, both timers are stopped through their flags.
                if (this.Completed)
                {
                    if (this._isTimerTaskRunning)
                    {
                        this._isTimerTaskRunning = false;
                    }

                    if (this.IsPauseTimerRunning)
                    {
                        this.IsPauseTimerRunning = false;
                    }
                }
            }
            catch (Exception e)
            {
                success = false;
                NotificationComponent.ShowToast(AppRes.Error);
                e.Report(new Dictionary<string, object>
                {
                    { nameof(this.WorkoutLog), this.WorkoutLog },
                    { nameof(deletedItem), deletedItem },
                });
            }

            if (success && this.IsWatchConnected)
            {
                Task.Run(() =>
                        CrossSAServices.SendWorkoutLogExercises(this.WorkoutLog.workoutLogExerciseMappings))
                    .ConfigureAwait(false);
            }

            return success;
        }

        /// <summary>
        /// Removes one set from the given exercise mapping and from the bound set list, renumbers
        /// the later sets, rebuilds the active set list from the current exercise, and saves.
        /// Renumbering is skipped when another set with the same number remains. Example: removing
        /// set 2 of 1–4 turns 3 and 4 into 2 and 3.
        /// </summary>
        private async Task<bool> RemoveSet<T>(T deletedItem,
            WorkoutLogExerciseMapping workoutLogExerciseMapping)
        {
            var success = false;
            try
            {
                if (deletedItem == null)
                {
                    throw new ArgumentNullException(nameof(deletedItem));
                }

                var db = new AkavacheDB();

                var workoutLogSetMapping = deletedItem as WorkoutLogSetMapping;
                if (workoutLogSetMapping == null)
                {
                    throw new ArgumentNullException(nameof(workoutLogSetMapping));
                }

                success = workoutLogExerciseMapping.WorkoutLogSetMappings.Remove(workoutLogSetMapping);
                this.WorkoutSetWeightLogs.Remove(workoutLogSetMapping);

                //Rearrange the set numbers of exercises
                if (workoutLogSetMapping != null && workoutLogSetMapping.SetNumber > 0 &&
                    !workoutLogExerciseMapping.WorkoutLogSetMappings.Any(i => i.SetNumber == workoutLogSetMapping.SetNumber))
                {
                    foreach (var ex in workoutLogExerciseMapping.WorkoutLogSetMappings.Where(ex =>
                        ex.SetNumber > workoutLogSetMapping.SetNumber).ToList())
                    {
                        ex.SetNumber = ex.SetNumber - 1;
                    }
                }

                this.ActiveWorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>(this.CurrentWorkoutLogExerciseMapping.WorkoutLogSetMappings);
                this.WorkoutLog.DateModified = DateTime.Now;
                await db.SaveAsync(this.WorkoutLog, this.WorkoutLog.Key, true);
            }
            catch (Exception e)
            {
                success = false;
                NotificationComponent.ShowToast(AppRes.Error);
                e.Report(new Dictionary<string, object>
                {
                    { nameof(this.WorkoutLog), this.WorkoutLog },
                    { nameof(deletedItem), deletedItem },
                });
            }

            return success;
        }

        private void ShowSmallTimer()
        {
            this.IsSmallTimerVisible = this.IsSetsVisible;
            this.RaisePropertyChanged(nameof(this.IsSmallTimerVisible));
        }

        /// <summary>
        /// Clearing PageIsPopping here lets the CompleteTimer call on the next tick save the set,
        /// unlike a stop made by CleanUpResourcesAsync.
        /// </summary>
        private void StopTimerRunning()
        {
            File.Log("StopTimer");
            this.PageIsPopping = false;
            this.IsPauseTimerRunning = false;
        }

        /// <summary>
        /// SaveSet(false) keeps WeightEntered as it is, then ExecuteSet runs. Both run only while
        /// resting. The sets list is hidden in either case.
        /// </summary>
        private void CompleteAndSave()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (this.IsResting)
                {
                    await this.SaveSet(false);
                    await this.ExecuteSet();
                }

                this.ShowHideSets(false);
            });
            File.Log("CompleteAndSave");
        }

        /// <summary>
        /// Always returns false, which ends the Device timer that calls it. Unless the page is
        /// leaving, every set with the active set number, including superset partners, gets
        /// totalRestTime as its rest time before the save. The Select lambda changes the sets, and
        /// ToList forces it to run.
        /// </summary>
        private bool CompleteTimer(int totalRestTime)
        {
            if (!this.PageIsPopping)
            {
                if (this.ActiveWorkoutLogSetMapping?.SetNumber > 0)
                {
                    this.WorkoutSetWeightLogs.Where(s => s.SetNumber == this.ActiveWorkoutLogSetMapping.SetNumber).Select(s =>
                    {
                        s.RestTimeInSecs = totalRestTime;
                        return s;
                    }).ToList();
                    this.CompleteAndSave();
                }
            }

            if (Device.RuntimePlatform == Device.UWP && !Settings.IsXbox && App.IsAppInBackground)
            {
                this.StopForegroundService();
            }

            File.Log("Complete Timer entered");
            this.stopwatch.Stop();
            return false;
        }

        /// <summary>
        /// While resting (isPlaying): "#FF0000" under 10 s, otherwise "#008000". Manual timer with
        /// a rest time of 60: 50 s gives "#FFD700" (last 15 s before the limit), 70 s gives
        /// "#FF0000", 30 s and exactly 60 s give "#008000".
        /// </summary>
        private void SetTimerColor(bool isPlaying)
        {
            if (isPlaying)
            {
                this.LblTotalTimerForegroundColor = this.TimeSpan.TotalSeconds < 10 ? "#FF0000" : "#008000";
                return;
            }

            if ((this.TimeSpan.TotalSeconds > AkavacheDB.UserPreferences.RestTime - 15) && (this.TimeSpan.TotalSeconds < AkavacheDB.UserPreferences.RestTime))
            {
                this.LblTotalTimerForegroundColor = "#FFD700";
                return;
            }

            this.LblTotalTimerForegroundColor = this.TimeSpan.TotalSeconds > AkavacheDB.UserPreferences.RestTime
                ? "#FF0000"
                : "#008000";
        }

        /// <summary>
        /// Does nothing unless asked to continue and no rest is running. Manual mode goes to
        /// NextSetOrRest; automatic mode clears the active exercise, set list and set. In either
        /// case both timer flags are then cleared.
        /// </summary>
        private async Task RunNextExercise(bool continueNextExercise)
        {
            if (continueNextExercise && !this.IsPauseTimerRunning)
            {
                if (this.IsSetsManuel)
                {
                    await this.NextSetOrRest(this.ActiveWorkoutSetWeightLogs, null, this.SelectedSetLog);
                }
                else
                {
                    this.ActiveWorkoutSetWeightLogs = null;
                    this.ActiveWorkoutLogExerciseMappings = null;
                    this.ActiveWorkoutLogSetMapping = null;
                }

                if (this._isTimerTaskRunning)
                {
                    this._isTimerTaskRunning = false;
                }

                if (this.IsPauseTimerRunning)
                {
                    this.IsPauseTimerRunning = false;
                }
            }
        }

        /// <summary>
        /// Compares the saved set with the best earlier set of the same exercise id from all other
        /// logs: heaviest first, then most reps. It is a new best when heavier, or within 0.1 of
        /// the weight with more reps. Example: best 80×8; 80×10 qualifies, 80.05×8 does not.
        /// Without any earlier set nothing is marked.
        /// </summary>
        private async Task CheckIfBestSet(WorkoutLogSetMapping workoutLogSetMapping)
        {
            try
            {
                var db = new ixvaTecDB(false);
                var workoutLogs = await db.GetAllWorkoutLogs();
                if (workoutLogs?.Count > 0)
                {
                    var workoutLogExerciseMapping =
                        this.ActiveWorkoutLogExerciseMappings?.FirstOrDefault(e =>
                            e.exercise.name == workoutLogSetMapping.ExerciseName);
                    if (workoutLogExerciseMapping == null)
                    {
                        return;
                    }

                    var previousBest = workoutLogs.Where(l => l.Key != this.WorkoutLog.Key).SelectMany(w =>
                        w.workoutLogExerciseMappings.Where(x =>
                            x.Exerciseid == workoutLogExerciseMapping.Exerciseid))
                            .SelectMany(ex => ex.WorkoutLogSetMappings).OrderByDescending(s => s.Weight)
                        .ThenByDescending(s => s.AmountExec).FirstOrDefault();
                    if (previousBest != null)
                    {
                        if (workoutLogSetMapping.Weight > previousBest.Weight
                            || (Math.Abs(workoutLogSetMapping.Weight - previousBest.Weight) < 0.1 &&
                                workoutLogSetMapping.AmountExec > previousBest.AmountExec))
                        {
                            workoutLogSetMapping.IsBestSet = true;
                            // This method runs on a background task, so the toast is sent to the
                            // main thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                NotificationComponent.ShowToast(AppRes.BestSetNew);
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.Report($"{nameof(WorkoutLogSetMapping)}", workoutLogSetMapping);
            }
        }

        /// <summary>
        /// Moves to the next set number when an incomplete set exists and the active list has more
        /// sets than the selected set's number. In every case the selected set then follows the
        /// active set.
        /// </summary>
        private void GetSelectedSet(bool inCompleteSetExist)
        {
            if (inCompleteSetExist && this.ActiveWorkoutSetWeightLogs.Count > this.SelectedSetLog.SetNumber)
            {
                var selectedSet = this.WorkoutSetWeightLogs.Where(s => s.SetNumber == this.SelectedSetLog.SetNumber + 1).ToList();
                this.ActiveWorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>(selectedSet);
                this.ActiveWorkoutLogSetMapping = this.ActiveWorkoutSetWeightLogs[0];
            }

            this.SelectedSetLog = this.ActiveWorkoutLogSetMapping;
        }

        /// <summary>
        /// Stamps the current time as the start of every active exercise mapping and saves the
        /// whole log; returns false if an error occurs.
        /// </summary>
        public async Task<bool> SaveStartDateForWorkoutLogExerciseMapping()
        {
            try
            {
                var db = new AkavacheDB();
                this.WorkoutLog.DateModified = DateTime.Now;
                foreach (var x in this.ActiveWorkoutLogExerciseMappings)
                {
                    x.DateCreated = DateTime.Now;
                }

                return await this.SaveData();
            }
            catch (Exception e)
            {
                e.Report($"{nameof(SaveStartDateForWorkoutLogExerciseMapping)} on TimerPopupPageModel",
                    this.WorkoutLog);
                return false;
            }
        }
    }
}
