/*
 * Backs an exercise detail page: it loads one exercise by id from the local database, shows its
 * gif or cycles its still images, lists steps and tips, marks the worked muscles, and charts the
 * user's logged results for that exercise. Init reads the id, runs GetData under a loading dialog,
 * then fills the muscle images on a background task. GetData sets the media, details, favorite
 * flag and rating, then starts a two-second timer that runs until _isTimerTaskRunning is cleared
 * by closing, leaving the view or deleting. GetExerciseChartAsync rebuilds the chart points from
 * every workout log on each call.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using static Fitness.Shared.Database.AkavacheDB;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using ixvaTec.Helpers;
using ixvaTec.Helpers.Models;
using PopupEssentials;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ixvaTec
{
    public class ExerciseDetailPageModel : BaseChartPageModel
    {
        private int genderSegmentId;
        /// <summary>
        /// Selects which gif to show when an exercise has one for each gender. Segment 0 picks the
        /// gif flagged IsMan and any other value picks the one that is not. GifPath is only
        /// recomputed when the value actually changes, and SingleOrDefault throws if two gifs match
        /// the chosen side.
        /// </summary>
        public int GenderSegmentId
        {
            get => genderSegmentId;
            set
            {
                if (value != genderSegmentId)
                    GifPath = Exercise.Gifs?.SingleOrDefault(g => value == 0 ? g.IsMan : !g.IsMan)?.Path;
                SetProperty(ref genderSegmentId, value);
            }
        }
        private bool assignButton;
        public bool AssignButton
        {
            get => assignButton;
            set
            {
                assignButton = value;
                RaisePropertyChanged(nameof(AssignButton));
            }
        }
        /// <summary>
        /// True when the preferred language is not "en", so the page can show the English name next
        /// to the localized one.
        /// </summary>
        public bool NameEnVisible { get; set; }

        /// <summary>
        /// Each read of these command properties builds a new Command instance.
        /// </summary>
        public Command OnFavoriteClick => new Command(async () =>
        {
            await FavoriteExercise();
        });
        /// <summary>
        /// Clearing the flag first lets the image timer return false on its next tick and stop, so
        /// it does not keep changing Image1 after the page is gone.
        /// </summary>
        public Command CloseCommand => new Command(async () =>
        {
            _isTimerTaskRunning = false;
            await CoreMethods.PopPageModel(IsModalAndHasPreviousNavigationStack(), true);
        });
        public Command EditCommand => new Command(async () =>
        {
            await LongTapActions(Exercise);
        });
        /// <summary>
        /// Flips Exercise.IsFavorite before the database call and flips it back if the call reports
        /// failure. The bound IsFavorite property is only toggled on success, so the two stay in
        /// step either way.
        /// </summary>
        private async Task FavoriteExercise()
        {
            try
            {
                Exercise.IsFavorite = !Exercise.IsFavorite;
                var db = new ixvaTecDB();
                var val = await db.NewFavoriteExercise(Exercise.id);
                if (!val)
                {
                    Exercise.IsFavorite = !Exercise.IsFavorite;
                    NotificationComponent.ShowToast(AppRes.Error, false, "#000000");

                }
                else
                {
                    IsFavorite = !IsFavorite;
                    NotificationComponent.ShowToast(AppRes.Saved, false, "#000000");
                }
                RaisePropertyChanged(nameof(IsFavorite));
            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }
        public Command AddNewRatingCommand => new Command(async () =>
        {
            await AddNewRating(Exercise);
        });
        /// <summary>
        /// Online, it opens an in-app web page on a YouTube search built from the localized name,
        /// the localized word for exercises and the English name. The tuple passes the URL, the
        /// page title and a true flag. Offline, it only shows a toast.
        /// </summary>
        public Command YoutubeCommand => new Command(async () =>
        {
            try
            {
                EventComponent.TrackEvent("YoutubeCommand");
                if (Settings.IsOnline())
                    await CoreMethods.PushPageModel<WebPageModel>(Tuple.Create(@$"https://www.youtube.com/results?search_query={Exercise.name} {AppRes.Exercises}, {Exercise.nameEN} Exercise", Exercise.name, true));
                else
                    NotificationComponent.ShowToast(AppRes.NoInternet, false, "#000000");
            }
            catch (Exception ex)
            {
                ex.Report(Exercise);
            }

        });
        private double rating;
        public double Rating
        {
            get => rating;
            set => SetProperty(ref rating, value);
        }

        private string image1;
        public string Image1
        {
            get => image1;
            set
            {
                // Values starting with http are used as they are. Anything else, null included,
                // becomes an embedded resource path under ixvaTec.Images.Exercises. This means
                // Image1 is never null after a set, even when null is assigned.
                image1 = value?.StartsWith("http") == true ? value : "resource://ixvaTec.Images.Exercises." + value;
                RaisePropertyChanged(nameof(Image1));
            }
        }
        /// <summary>
        /// A non-blank path makes the gif visible. A blank or null path leaves IsGifVisible as it
        /// was, because this setter never sets it back to false.
        /// </summary>
        private string gifPath;
        public string GifPath
        {
            get => gifPath;
            set
            {
                SetProperty(ref gifPath, value);
                if (!string.IsNullOrWhiteSpace(gifPath))
                {
                    IsGifVisible = true;
                }
            }
        }
        private bool isGifVisible;
        public bool IsGifVisible
        {
            get => isGifVisible;
            set => SetProperty(ref isGifVisible, value);
        }
        public int Height { get; set; }
        public string MainMusclesBackPath { get; set; }
        public string MainMusclesFrontPath { get; set; }
        public string SecMusclesFrontPath { get; set; }
        public string SecMusclesBackPath { get; set; }

        public DataTemplate ImagesTemplate { get; set; }
        public List<ExerciseDetailModel> Comments { get; set; }
        public List<ExerciseDetailModel> Steps { get; set; }
        public bool IsCommentsVisible { get; set; }
        public bool IsStepsVisible { get; set; }
        public Exercise Exercise { get; set; }

        /// <summary>
        /// Id of the exercise shown, taken from the navigation data in Init. It also filters the
        /// workout logs for the chart.
        /// </summary>
        public int Exerciseid { get; set; }
        /// <summary>
        /// Shared stop flag for the image timer. RunTimer sets it, and closing, leaving the view
        /// and deleting clear it.
        /// </summary>
        public bool _isTimerTaskRunning { get; set; }
        /// <summary>
        /// Every 2000 ms the callback checks the flag. While it is set, the callback returns true
        /// to keep the timer alive and advances the still image when there is no gif. When a gif
        /// exists the timer still runs but does nothing. Once the flag is cleared, the callback
        /// returns false and the timer ends. The offline toast appears only once, when the timer
        /// starts.
        /// </summary>
        private void RunTimer(bool hasGif)
        {
            if (!Settings.IsOnline())
                NotificationComponent.ShowToast(AppRes.NoInternet, false, "#000000");

            int counter = 0;
            _isTimerTaskRunning = true;

            Device.StartTimer(TimeSpan.FromMilliseconds(2000), () =>
            {
                if (_isTimerTaskRunning)
                {
                    try
                    {
                        if (!hasGif)
                        {
                            counter = RunImages(counter);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Report(Exercise.ExerciseImages);
                    }
                    return true;
                }
                _isTimerTaskRunning = false;
                return false;
            });
        }

        /// <summary>
        /// Shows the image at counter and returns the index for the next tick. With three images,
        /// successive calls show 0, 1, 2 and then wrap back to 0. With one image it always shows
        /// that image. With none it shows the shared dumbbell icon.
        /// </summary>
        private int RunImages(int counter)
        {
            if (Exercise.ExerciseImages?.Count > 0)
            {
                if (Exercise.ExerciseImages?.Count > 1)
                {
                    Image1 = Exercise.ExerciseImages[counter].image;
                    if (counter == Exercise.ExerciseImages.Count - 1)
                        counter = 0;
                    else
                        counter++;
                }
                else
                {
                    Image1 = Exercise.ExerciseImages[0].image;
                }
            }
            else
            {
                Image1 = @"resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared";
            }

            return counter;
        }

        /// <summary>
        /// initData must be a boxed int exercise id, and any other type throws here and is
        /// reported. The loading dialog stays open until both the data load and the muscle images
        /// are done.
        /// </summary>
        public override async void Init(object initData)
        {
            try
            {
                base.Init(initData);
                Exerciseid = (int)initData;
                AssignButton = true;
                using (await Dialogs.Create(AppRes.Loading))
                {
                    await GetData();
                    // Runs on a thread-pool thread, so the four muscle path change notifications
                    // are raised off the UI thread.
                    await Task.Run(() => { SetMusclesWorked(); });
                }
                GetChartName(AppRes.Weight);

            }
            catch (Exception ex)
            {
                ex.Report(Exerciseid);
            }
        }

        /// <summary>
        /// Returns false without loading anything when the id is zero or negative. In that case
        /// Exercise keeps its previous value.
        /// </summary>
        private async Task<bool> GetData()
        {
            if (Exerciseid <= 0)
                return false;

            using (var db = new ixvaTecDB(true))
            {
                Exercise = await db.GetExerciseAsync(Exerciseid);
                EventComponent.TrackEvent(nameof(ExerciseDetailPageModel),
                    new Dictionary<string, string> { { "Exercise", Exercise?.nameEN ?? Exercise.name } });
                var hasGif = Exercise.Gifs?.Count > 0;
                // The gender switch only appears when there is more than one gif.
                IsSegmentedGenderVisible = Exercise.Gifs?.Count > 1;

                if (hasGif)
                {
                    // With several gifs, the current segment picks the gender. With a single gif,
                    // only a gif flagged IsMan is used, so a lone gif not flagged IsMan leaves
                    // GifPath null.
                    if (Exercise.Gifs?.Count > 1)
                        GifPath = Exercise.Gifs?.SingleOrDefault(g => genderSegmentId == 0 ? g.IsMan : !g.IsMan)?.Path;
                    else
                        GifPath = Exercise.Gifs?.SingleOrDefault(g => g.IsMan)?.Path;

                    // Assigning null still goes through the Image1 setter, which turns it into a
                    // resource path rather than leaving it null.
                    Image1 = null;
                }
                else
                {
                    GifPath = null;
                    if (Exercise.ExerciseImages?.Count > 0)
                        Image1 = Exercise.ExerciseImages[0].image;
                    else
                        Image1 = @"resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared";
                }

                await GetExerciseDetails();
                IsFavorite = Exercise.IsFavorite;
                RaisePropertyChanged(nameof(Exercise));
                RaisePropertyChanged("name");
                RaisePropertyChanged(nameof(IsFavorite));
                NameEnVisible = Settings.PreferredLanguageCode != "en";
                RaisePropertyChanged(nameof(NameEnVisible));

                Rating = await GetRating(Exercise, 0, db);

                // Started last so the first tick sees the images that were just loaded. Image 0 is
                // already shown, so the first tick shows image 0 again before the cycle moves on.
                RunTimer(hasGif);
            }

            return true;
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            // Stops the image timer whenever the page goes out of view, not only when it is closed
            // through CloseCommand.
            _isTimerTaskRunning = false;
        }
        /// <summary>
        /// Steps are sorted by their order field. The numbering counter also advances past blank
        /// steps, so steps named "A", "" and "B" get display orders 1 and 3. Comments start with
        /// the description, which is numbered 1, and tips are then numbered again from 1. Comments
        /// is only created when there is a description or a tip. Otherwise it keeps its earlier
        /// value, which is null on first load.
        /// </summary>
        private async Task GetExerciseDetails()
        {
            try
            {
                using (var db = new ixvaTecDB())
                {
                    int insideCounter = 1;
                    Steps = new List<ExerciseDetailModel>();
                    var lstSteps = await db.GetExerciseStepsByExerciseIdAsync(Exercise.id);
                    if (lstSteps?.Count > 0)
                    {
                        insideCounter = 1;
                        foreach (var exerciseStep in lstSteps.OrderBy(s => s.order))
                        {
                            if (!string.IsNullOrWhiteSpace(exerciseStep.name))
                                Steps.Add(GetExerciseInfoLine(AppRes.Steps, exerciseStep.name, insideCounter));
                            insideCounter++;
                        }
                    }
                    var lstComments = await db.GetExerciseCommentsByExerciseIdAsync(Exercise.id);
                    if (!string.IsNullOrWhiteSpace(Exercise.description))
                    {
                        Comments = new List<ExerciseDetailModel>();
                        Comments.Add(GetExerciseInfoLine(AppRes.Description, Exercise.description, 1));
                    }
                    if (lstComments?.Count > 0)
                    {
                        if (Comments == null)
                            Comments = new List<ExerciseDetailModel>();
                        insideCounter = 1;
                        foreach (var item in lstComments)
                        {
                            if (!string.IsNullOrWhiteSpace(item.comment))
                                Comments.Add(GetExerciseInfoLine(AppRes.Tips, item.comment, insideCounter));
                            insideCounter++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Report(Exercise);
            }

            // Computed after the try block, so the visibility flags and notifications are still
            // raised even if loading failed partway.
            IsStepsVisible = Steps?.Count > 0;
            IsCommentsVisible = Comments?.Count > 0;
            RaisePropertyChanged(nameof(IsStepsVisible));
            RaisePropertyChanged(nameof(IsCommentsVisible));
            RaisePropertyChanged(nameof(Steps));
            RaisePropertyChanged(nameof(Comments));
        }
     
        private ExerciseDetailModel GetExerciseInfoLine(string Title, string Name, int order)
        {
            return new ExerciseDetailModel()
            {
                Title = Title,
                Name = Name,
                DisplayOrder = order
            };
        }
        public void SetMusclesWorked()
        {
            try
            {
                GetMusclePartImages();
                RaisePropertyChanged(nameof(MainMusclesFrontPath));
                RaisePropertyChanged(nameof(SecMusclesFrontPath));
                RaisePropertyChanged(nameof(MainMusclesBackPath));
                RaisePropertyChanged(nameof(SecMusclesBackPath));
            }
            catch (Exception ex)
            {
                ex.Report(Exercise);
            }
        }

        /// <summary>
        /// All four paths start at "muscle_null.png". Only the first entry of each muscle list is
        /// used, and is_front decides whether it goes on the front or back figure. For example, a
        /// main muscle with id 4 and is_front true gives "muscle_main_4.png" on the front. A null
        /// is_front counts as back.
        /// </summary>
        private void GetMusclePartImages()
        {
            SecMusclesBackPath = SecMusclesFrontPath = MainMusclesBackPath = MainMusclesFrontPath = "muscle_null.png";
            if (Exercise?.Muscles?.Count > 0)
            {
                var mainMuscle = Exercise.Muscles[0];
                if (mainMuscle.is_front == true)
                    MainMusclesFrontPath = "muscle_main_" + mainMuscle.id + ".png";
                else
                    MainMusclesBackPath = "muscle_main_" + mainMuscle.id + ".png";
            }
            if (Exercise.SecondaryMuscles?.Count > 0)
            {
                var secMuscle = Exercise.SecondaryMuscles[0];
                if (secMuscle.is_front == true)
                    SecMusclesFrontPath = "muscle_sec_" + secMuscle.id + ".png";
                else
                    SecMusclesBackPath = "muscle_sec_" + secMuscle.id + ".png"; ;
            }
        }

        /// <summary>
        /// Sets the title and a default axis label, then clears the points before GetListStats
        /// refills them. The axis label is replaced once matching logs are found.
        /// </summary>
        public override async Task GetExerciseChartAsync(string chartName)
        {
            GetChartName(chartName);
            NumericalAxisTitle = AppRes.Weight;
            RaisePropertyChanged(nameof(NumericalAxisTitle));
            var db = new ixvaTecDB();

            NumericMonthStats = new System.Collections.ObjectModel.ObservableCollection<ChartDataPoint>();
            await GetListStats(db);
        }

        /// <summary>
        /// Keeps only the workouts with a completed mapping for this exercise, ordered by date.
        /// Each workout then yields at most one point: the heaviest set weight or the most reps for
        /// the Weight/Reps category, or an estimated one-rep max. Any other category leaves y at 0,
        /// and only points with y above zero are added.
        /// </summary>
        private async Task GetListStats(ixvaTecDB db)
        {
            var workouts = await db.GetAllWorkoutLogs();
            if (workouts?.Count > 0)
            {
                try
                {
                    WorkoutLogsChart =
                       workouts.Where(w => w.workoutLogExerciseMappings?.Count > 0
                      && w.workoutLogExerciseMappings.Any(e => e.Exerciseid == Exerciseid
                      && e.IsCompleted))
                      .OrderBy(w => w.DateCreatedLocal).ToList();
                    if (WorkoutLogsChart?.Count > 0)
                    {
                        // Looks at sets from all mappings of this exercise, completed or not. A
                        // single set with weight makes the axis show kg or lbs, with unit system 1
                        // meaning kg. Otherwise the axis shows reps.
                        var weight = WorkoutLogsChart.SelectMany(w => w.workoutLogExerciseMappings)
                                  .Where(e => e.Exerciseid == Exerciseid)
                                  .SelectMany(e => e.WorkoutLogSetMappings)
                                  .Any(s => s.Weight > 0);

                        NumericalAxisTitle = weight ? UserPreferences.UnitSystemId == 1 ? AppRes.kgSign.ToUpper() : AppRes.lbsSign.ToUpper()
                            : AppRes.Reps.ToUpper();
                        foreach (var workout in WorkoutLogsChart)
                        {
                            var exercises = workout.workoutLogExerciseMappings;
                            if (exercises?.Count > 0)
                            {
                                var monthAVg = exercises.Where(e => e.Exerciseid == Exerciseid && e.IsCompleted)
                                                     ?.SelectMany(e => e.WorkoutLogSetMappings);

                                WorkoutLogSetMapping set;
                                double y = 0;
                                if (SelectedChartCategory == AppRes.Weight + "/" + AppRes.Reps)
                                {
                                    if (weight)
                                    {
                                        set = monthAVg.OrderByDescending(s => s.Weight).Select(w => w).Take(1).Single();
                                        y = set.Weight;
                                    }
                                    else
                                    {
                                        set = monthAVg.OrderByDescending(s => s.AmountExec).Select(w => w).Take(1).Single();

                                        y = set.AmountExec;
                                    }
                                }
                                else
                                if (SelectedChartCategory == AppRes.OneRepMax)
                                {
                                    //Estimated 1 repetition maximum = (Weight Lifted [Kg] x 36 ) / ( 37 - Amount of reps performed in the exercise )
                                    set = monthAVg.OrderByDescending(s => s.Weight).Select(w => w).Take(1).Single();

                                    // Uses the heaviest set. For 100 at 10 reps, 3600 / 27 =
                                    // 133.33, which rounds to 133.
                                    y = Math.Round((set.Weight * 36) / (37 - set.AmountExec), 0, MidpointRounding.ToEven);
                                    NumericalAxisTitle = UserPreferences.UnitSystemId == 1 ? AppRes.kgSign.ToUpper() : AppRes.lbsSign.ToUpper();
                                }

                                if (y > 0)
                                {
                                    NumericMonthStats.Add(new ChartDataPoint(workout.DateCreatedLocal.Date, y));
                                }
                            }
                        }
                        // Adds 10 of headroom and divides the axis into about five steps. A top
                        // point of 133 gives a maximum of 143 and an interval of 28.6, rounded to
                        // 29.
                        NumericalAxisMax = NumericMonthStats.Max(e => e.YValue) + 10;
                        NumericalAxisInterval = Math.Round(NumericalAxisMax.Value / 5, 0, MidpointRounding.ToEven);
                        RaisePropertyChanged(nameof(NumericalAxisTitle));
                        RaisePropertyChanged(nameof(NumericalAxisMax));
                        RaisePropertyChanged(nameof(NumericalAxisInterval));
                        RaisePropertyChanged(nameof(NumericMonthStats));
                    }
                }
                catch (Exception ex)
                {
                    ex.Report(Exerciseid);
                }

            }

        }

        private void GetChartName(string chartName)
        {
            ChartTitle = chartName;
        }

        /// <summary>
        /// Only a custom exercise is removed, first from CacheExercises and then through a
        /// WorkoutSchedule delete using its Key. When that delete succeeds, the timer is stopped
        /// and the page is popped. The method returns true in every case.
        /// </summary>
        public override async Task<bool> DeleteData<T>(T DeletedItem)
        {
            var val = false;
            var db = new ixvaTecDB(true);
            if (DeletedItem is Exercise e && e.IsCustom)
            {
                CacheExercises.Remove(e);

                val = await db.Delete<WorkoutSchedule>(e.Key, true);
            }
            if (val)
            {
                _isTimerTaskRunning = false;
                await CoreMethods.PopPageModel(IsModalAndHasPreviousNavigationStack(), true);
            }
            return true;
        }
    }
}
