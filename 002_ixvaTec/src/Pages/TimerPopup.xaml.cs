/*
 * Shows a rest timer popup that counts down from a pause length when playing, or counts up from
 * zero otherwise, and refreshes a circular gauge label once a second. The constructor builds the
 * page model, may announce the next set by speech, fills either the exercise list or the next-set
 * view through SetUI, and starts a one-second Device timer read from a Stopwatch. Each tick can
 * mirror the time to a connected watch, run the spoken countdown and over-rest notification on the
 * main thread, and recolor the label. Timer expiry, the close button and a watch message all end
 * through CompleteTimer.
 */
using Fitness.Shared.Database.Akavache;
using myNotifications;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using static Fitness.Shared.Database.AkavacheDB;
using Fitness.Shared.Resx;
using ixvaTec.Components;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace ixvaTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimerPopup : PopupPage
    {
        /// <summary>
        /// Stays null until OnSizeChanged sees a non-square size; true when height exceeds width.
        /// </summary>
        public bool? IsVertical { get; set; }
        public bool IsWatchConnected { get; set; }
        /// <summary>
        /// Value shown on the gauge: remaining time when playing, elapsed time otherwise;
        /// SetTimerColor and CountDown read it after each tick sets it.
        /// </summary>
        public TimeSpan Ts { get; set; }
        public TimeSpan TotalPause { get; private set; }
        public TimerPopupPageModel Vm { get; set; }
        public List<WorkoutLogExerciseMapping> CurrentWorkoutLogExerciseMappings { get; internal set; }
        public WorkoutLog WorkoutLog { get; internal set; }

        /// <summary>
        /// Copy of the constructor flag for OnDisappearing; the tick callback uses the captured
        /// parameter instead.
        /// </summary>
        private readonly bool IsPlaying;
        /// <summary>
        /// Starts at construction, not when the popup appears; once it is stopped, the next tick
        /// ends the timer through CompleteTimer.
        /// </summary>
        private readonly Stopwatch sw;

        public TimerPopup(TimeSpan totalTime, bool isWatchConnected, string nextExerciseSetText = null, List<WorkoutLogExerciseMapping> workoutLogExerciseMappings = null, bool isPlaying = false, int totalSecs = 0, bool closeWhenBackgroundIsClicked = false, int setNumber = 0, WorkoutLog workoutLog = null)
        {
            try
            {
                InitializeComponent();
                // The model must exist before SetUI runs, because SetUI reads
                // Vm.NextWorkoutLogSetMapping.
                BindingContext = new TimerPopupPageModel(workoutLog, workoutLogExerciseMappings, setNumber);
                Vm = (TimerPopupPageModel)BindingContext;
                CurrentWorkoutLogExerciseMappings = workoutLogExerciseMappings;
                WorkoutLog = workoutLog;
                ItemCount = workoutLogExerciseMappings.Count();
                int counter = 0;
                IsWatchConnected = isWatchConnected;

                CloseWhenBackgroundIsClicked = closeWhenBackgroundIsClicked;
                // The subscription is only needed when a watch can send the done message.
                if (isWatchConnected)
                    ReceiveData();

                IsPlaying = isPlaying;
                sw = Stopwatch.StartNew();
                cwGauge.SfCircularGauge.IsVisible = true;

                if (nextExerciseSetText != null)
                {
                    string nextSetText;
                    // On set 1 the text is spoken as given; otherwise it is prefixed, e.g.
                    // "{SpeechSetEnds} {NextExercise}: Squat".
                    if (setNumber == 1)
                    {
                        nextSetText = nextExerciseSetText;
                    }
                    else
                    {
                        nextSetText = $"{AppRes.SpeechSetEnds} {AppRes.NextExercise}: {nextExerciseSetText}";
                    }

                    // Speech runs fire-and-forget on the thread pool, and its errors are swallowed
                    // so the constructor never waits on or fails from text-to-speech.
                    if (UserPreferences.IsSpeechEnabled)
                        Task.Run(async () =>
                        {
                            try
                            {
                                await SpeakAsync(nextSetText);
                            }
                            catch (Exception) { }
                        });
                }
                else
                {
                    if (UserPreferences.IsSpeechEnabled)
                        Task.Run(async () =>
                        {
                            try
                            {
                                await SpeakAsync(AppRes.SpeechSetEnds);
                            }
                            catch (Exception) { }
                        });
                }
                // Only the Hours and Minutes components are shown, so 1 h 5 min 40 s reads
                // "01{hourSign}:05{minSign}" with seconds dropped.
                cwGauge.LblTotalTimer.Text = $"{AppRes.TotalTime} " + string.Format("{0:00}{1}:{2:00}{3}",
                                             totalTime.Hours, AppRes.hourSign, totalTime.Minutes, AppRes.minSign);
                cwGauge.LblTotalTimer.TextColor = Color.Green;
                cwGauge.LblTotalTimer.TextColor = Color.Blue;
                cwGauge.LblRest.Text = AppRes.SpeechSetEnds.ToUpper();

                // Zero means the user's rest time, or 60 seconds when there are no preferences.
                if (totalSecs == 0)
                    totalSecs = UserPreferences != null ? UserPreferences.RestTime : 60;

                // With RestTime 60 and playing, TotalPause becomes 62 s, so the first tick, about
                // one second in, shows 01:01.
                if (isPlaying)
                    totalSecs += 2;

                if (isWatchConnected)
                    CrossSAServices.SendMessage("9|" + workoutLogExerciseMappings[0].exercise.name);

                TotalPause = TimeSpan.FromSeconds(totalSecs);

                SetUI(nextExerciseSetText, workoutLogExerciseMappings, setNumber);

                int scrollTime = ItemCount == 1 ? 10 : 15 / (ItemCount + 2);

                // Returning true keeps the Device timer firing; returning false, as CompleteTimer
                // does, stops it.
                Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
                {
                    // Another path, such as OnDisappearing, stopped the stopwatch, so this tick
                    // closes the popup.
                    if (!sw.IsRunning)
                        return CompleteTimer();

                    string result;

                    if (isPlaying)
                    {
                        counter++;
                        Ts = TotalPause - sw.Elapsed;

                        //Scrolling Exercises if There Are More Than 1
                        if (ItemCount > 1 && scrollTime < counter)
                        {

                        }
                    }
                    else
                    {
                        Ts = sw.Elapsed;
                    }

                    // Only Minutes and Seconds are formatted, so 75 s shows "01:15" and any hours
                    // are not shown.
                    result = $"{Ts.Minutes:00}:{Ts.Seconds:00}";

                    cwGauge.LblPauseTimer.Text = result;

                    // Sends the "10|" message with the formatted time and the total seconds, e.g.
                    // "10|01:15|75".
                    if (isWatchConnected)
                        CrossSAServices.SendMessage($"10|{result}|{Ts.TotalSeconds}");

                    // Without preferences the tick only checks for the end; no countdown,
                    // notification or recoloring happens.
                    if (UserPreferences != null)
                    {
                        // Posted to the main thread because CountDown animates a label.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await CountDown();
                        });
                        // In count-up mode Ts is the elapsed time and is positive after the first
                        // tick, so only playing mode ends here.
                        if (Ts.TotalSeconds <= 0)
                        {
                            SetExecutionComponent.Vibrate(2);
                            return CompleteTimer();
                        }

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await OverRestNotificationForNonPlayingRest();
                        });
                        // The color is recomputed every tick, because the thresholds depend on the
                        // current Ts.
                        SetTimerColor(isPlaying);
                    }
                    else
                    {
                        if (Ts.TotalSeconds <= 0)
                        {
                            return CompleteTimer();
                        }
                    }
                    return true;
                });

            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }

        /// <summary>
        /// Wraps text-to-speech and swallows its errors, so a failed announcement never stops the
        /// timer.
        /// </summary>
        private async Task SpeakAsync(string message)
        {
            try
            {
                await SetExecutionComponent.TextToSpeech(message);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shared exit path that can run several times; the IsRunning guard and the PopupStack
        /// check let repeated calls skip the stop and the pop. It returns false so the tick
        /// callback can return it directly and end the Device timer.
        /// </summary>
        private bool CompleteTimer()
        {
            // Sends a zero time so the watch display also reaches 00:00.
            if (IsWatchConnected)
                CrossSAServices.SendMessage("10|00:00|0");
            try
            {
                // Drops the watch subscription that ReceiveData added, so a later "donetimer"
                // message does nothing here.
                MessagingCenter.Unsubscribe<object, string>(this, "UpdateLog");
            }
            catch (Exception) { }
            if (sw != null && sw.IsRunning)
            {
                sw.Stop();
            }

            if (PopupNavigation.Instance.PopupStack.Any())
                PopupNavigation.Instance.PopAsync();
            BindingContext = null;
            return false;
        }
        /// <summary>
        /// Saves the exercise start date through the page model, but only when a workout log and at
        /// least one mapping exist. Failures are reported together with the workout log and are not
        /// rethrown.
        /// </summary>
        private async Task StartDateForExerciseLogMapping()
        {
            if (WorkoutLog != null)
            {
                if (CurrentWorkoutLogExerciseMappings?.Count > 0)
                {
                    try
                    {
                        if (Vm == null)
                            Vm = (TimerPopupPageModel)BindingContext;
                        await Vm.SaveStartDateForWorkoutLogExerciseMapping();
                    }
                    catch (Exception ex)
                    {
                        ex.Report("Weight Save Failed", WorkoutLog);
                    }
                }
            }
        }

        /// <summary>
        /// Playing: turns red once less than 10 s remain. Otherwise, with RestTime 60: elapsed
        /// between 45 and 60 s is gold, above 60 s is red, and 45 s or less, or exactly 60 s, is
        /// green.
        /// </summary>
        private void SetTimerColor(bool isPlaying)
        {
            if (isPlaying)
            {
                if (Ts.TotalSeconds < 10)
                    cwGauge.LblPauseTimer.TextColor = Color.Red;
            }
            else
            {
                if (Ts.TotalSeconds > UserPreferences.RestTime - 15)
                {
                    if (Ts.TotalSeconds < UserPreferences.RestTime)
                    {
                        cwGauge.LblPauseTimer.TextColor = Color.Gold;
                        return;
                    }
                }
                if (Ts.TotalSeconds > UserPreferences.RestTime)
                    cwGauge.LblPauseTimer.TextColor = Color.Red;
                else
                    cwGauge.LblPauseTimer.TextColor = Color.Green;
            }
        }

        public int ItemCount { get; set; }

        /// <summary>
        /// Shows the exercise list only when there is non-blank next text, at least one mapping and
        /// setNumber is 1. Otherwise it fills the next-set view from Vm.NextWorkoutLogSetMapping.
        /// </summary>
        private void SetUI(string nextExerciseText, List<WorkoutLogExerciseMapping> workoutLogExerciseMappings, int setNumber = 0)
        {
            if (!string.IsNullOrWhiteSpace(nextExerciseText) && workoutLogExerciseMappings?.Count > 0 && setNumber == 1)
            {
                BindableLayout.SetItemsSource(listExercises, workoutLogExerciseMappings);
                listExercises.IsVisible = true;
                grdExerciseSet.IsVisible = false;
                grdTitle.IsVisible = true;
                //Set the Next Exercise / Next Rep title to empty to align it with next exercise label just below the timer
                cwGauge.LblRest.Text = "";
            }
            else
            {
                listExercises.IsVisible = false;
                grdExerciseSet.IsVisible = true;
                lblTitle.Text = Vm.NextWorkoutLogSetMapping.ExerciseName;
                // Reads as set number over the set count of the first mapping, e.g. "3/4 Sets".
                lblSetNo.Text = Vm.NextWorkoutLogSetMapping.SetNumber + "/" + workoutLogExerciseMappings?[0].WorkoutLogSetMappings.Count() + " " + AppRes.Sets;
                lblNextSet.Text = AppRes.NextSet;

                // Any SetTypeId other than 1 or 2 falls through to the until-failure text.
                if (Vm.NextWorkoutLogSetMapping.SetTypeId == 2)
                {
                    // 2 Stands for Timed Sets
                    lblReps.Text = Vm.NextWorkoutLogSetMapping.AmountExec + " " + AppRes.minSignLong;
                }
                else
                {
                    if (Vm.NextWorkoutLogSetMapping.SetTypeId == 1)
                    {
                        // Setting in Reps
                        lblReps.Text = Vm.NextWorkoutLogSetMapping.AmountExec + " " + AppRes.Reps;
                    }
                    else
                    {
                        // Setting Until Failure
                        lblReps.Text = AppRes.UntilFailure;
                    }
                }
            }
        }
        /// <summary>
        /// Unsubscribes first so a repeated call never registers the handler twice. The handler
        /// moves to the main thread because CompleteTimer touches the UI and the popup stack.
        /// </summary>
        private void ReceiveData()
        {
            try
            {
                MessagingCenter.Unsubscribe<object, string>(this, "UpdateLog");
            }
            catch (Exception) { }

            MessagingCenter.Subscribe<object, string>(this, "UpdateLog", (obj, data) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (data == "donetimer")
                        CompleteTimer();
                });
            });
        }

        /// <summary>
        /// Stops speech before closing, so an announcement does not keep playing after the popup is
        /// gone.
        /// </summary>
        void Close_Clicked(object sender, EventArgs e)
        {
            try
            {
                HandleCancellation();
                CompleteTimer();
            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }

        private void HandleCancellation()
        {
            try
            {
                SetExecutionComponent.StopSpeech();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Puts the close image in its start state: rotated, small and transparent.
        /// OnAppearingAnimationEndAsync later animates it back to normal.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CloseImage.Rotation = 30;
            CloseImage.Scale = .3;
            CloseImage.Opacity = 0;
        }

        protected override async Task OnAppearingAnimationEndAsync()
        {
            // Fade, spring scale and rotation run together, and the method finishes when all three
            // are done.
            await Task.WhenAll(CloseImage.FadeTo(1), CloseImage.ScaleTo(1, 250, Easing.SpringOut), CloseImage.RotateTo(0));
        }

        /// <summary>
        /// An async void override, so every exception is caught here because no caller can observe
        /// it. Stopping the stopwatch makes the next tick finish through CompleteTimer.
        /// </summary>
        protected override async void OnDisappearing()
        {
            try
            {
                if (sw != null && sw.IsRunning)
                {
                    sw.Stop();
                }

                // Only a count-up (non-playing) timer records the exercise start date.
                if (!IsPlaying)
                {
                    await StartDateForExerciseLogMapping();
                }

                Parent = null;
            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }

        /// <summary>
        /// The back button is ignored. The popup closes only by the close button, a background
        /// click if enabled, the watch, or the timer.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup page when a back button is pressed
            return true;
        }

        /// <summary>
        /// Runs only with the countdown preference on and a non-stop workout. It speaks whole
        /// seconds while Ts is between 1 and 6, e.g. 4.7 s speaks "4", then pulses the label to 0.8
        /// scale and back.
        /// </summary>
        async Task CountDown()
        {
            if (UserPreferences.IsCountDownEnabled && WorkoutLog.IsNonStop)
            {
                if (1 < Ts.TotalSeconds && Ts.TotalSeconds < 6)
                {
                    await SpeakAsync($"{Ts.Seconds}");
                    // Anchors near the center so the pulse shrinks toward the middle of the label.
                    cwGauge.LblPauseTimer.AnchorX = .48;
                    cwGauge.LblPauseTimer.AnchorY = .48;
                    await cwGauge.LblPauseTimer.ScaleTo(0.8, 50, Easing.Linear);
                    await System.Threading.Tasks.Task.Delay(100);
                    await cwGauge.LblPauseTimer.ScaleTo(1, 50, Easing.Linear);
                }
            }
        }

        async Task OverRestNotificationForNonPlayingRest()
        {
            // Passes the current Ts, the IsPlaying field and the rest time; the flag decides the
            // rest is judged as a count-up.
            await SetExecutionComponent.OverRestNotificationForNonPlayingRest(Ts, IsPlaying, UserPreferences.RestTime, true);
        }

        /// <summary>
        /// Font sizes follow the shorter side: in a 400-wide portrait view the pause timer is 40
        /// and the total timer 20. A square size changes nothing.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {


                if (Height > Width)
                {
                    IsVertical = true;
                    cwGauge.LblPauseTimer.FontSize = Width / 10;
                    cwGauge.LblTotalTimer.FontSize = Width / 20;
                }
                else if (Height < Width)
                {
                    IsVertical = false;
                    cwGauge.LblPauseTimer.FontSize = Height / 10;
                    cwGauge.LblTotalTimer.FontSize = Height / 20;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
