/*
 * Shows a workout template: its exercises in display order, totals of exercises, sets and reps,
 * its description and time, and whether a purchase is needed. GetData shows the cached workout
 * through UpdateUi, then subscribes to a remote fetch that replaces it and redraws on the main
 * thread. The lock is computed on appearing from the workout flag and a recorded purchase, and
 * ReverseInit can clear it. Commands open the purchase page, exercise detail and tracking, and
 * CreatePDF exports the exercises grouped by display order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using ixvaTec.Database;
using Xamarin.Forms;
using Resx = Fitness.Shared.Resx;

namespace ixvaTec
{
    public class WorkoutTemplatePageModel : BaseWorkoutPageModel
    {
        /// <summary>
        /// This is a plain auto-property, so each writer raises its change notification by hand.
        /// </summary>
        public bool isLocked { get; set; }

        /// <summary>
        /// Opens the purchase page modally for this workout's in-app product. workoutId falls back
        /// to 0 when no workout is set.
        /// </summary>
        public Command BuyWorkoutClick
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<BuyProPageModel>(new BuyProRQ
                    {
                        productid = this.Workout?.IAPid,
                        lblTrialMessageVisible = true,
                        BuyWorkoutText = Resx.AppRes.BuyWorkout,
                        Title = null,
                        program = null,
                        workoutId = this.Workout != null ? this.Workout.id : 0
                    }, modal: true);
                });
            }
        }
        /// <summary>
        /// Runs when data is handed back to this page model, and can only clear the lock. It
        /// unlocks when ixvaTecDB finds a purchase of this workout, the app is not the free
        /// version, or the user is subscribed. Otherwise isLocked keeps its value, and errors are
        /// reported rather than rethrown.
        /// </summary>
        public override async void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            try
            {
                var cacheRepository = new ixvaTecDB();
                var hammerPurchased = await cacheRepository.FindWorkoutPurchase(this.Workout.id);
                if (hammerPurchased || !Settings.IsFreeVersion || Settings.IsSubscribed)
                {
                    isLocked = false;
                    RaisePropertyChanged("isLocked");
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "Workout", this.Workout, Severity.Error);
            }
        }

        public Command OnEditSets
        {
            get
            {
                return new Command<WorkoutExerciseMapping>(async model =>
                {
                    await ShowExercises(model);
                });
            }
        }
        /// <summary>
        /// Opens the exercise detail modally only for a mapping with a positive Exerciseid. For a
        /// null mapping the comparison is false. It always returns true.
        /// </summary>
        private async Task<bool> ShowExercises(WorkoutExerciseMapping workoutExerciseMapping)
        {
            if (workoutExerciseMapping?.Exerciseid > 0)
            {
                await CoreMethods.PushPageModel<ExerciseDetailPageModel>(workoutExerciseMapping.Exerciseid, modal: true, animate: true);
            }

            return true;
        }

        public WorkoutTemplatePageModel(INavigation navigation)
        {
            GetInitialValues();
            IsInReOrder = false;
            _navigation = navigation;
        }

        /// <summary>
        /// AssignButton is set even when no data is passed. The workout's name and read-only flag
        /// set the title and whether exercises can be added.
        /// </summary>
        public override void Init(object initData)
        {


            base.Init(initData);
            AssignButton = true;
            if (initData != null)
            {
                if (initData is Workout workout)
                {
                    Workout = workout;
                }
                this.WorkoutName = Workout.name;
                this.IsAddExerciseVisible = !Workout.IsReadOnly;
                RaisePropertyChanged("IsAddExerciseVisible");
            }
        }

        /// <summary>
        /// Locked means the workout's isLocked flag equals true and AkavacheDB holds no purchase
        /// for this workout id.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            await GetInitialData();

            try
            {
                if (this.Workout != null)
                {
                    var cacheRepository = new AkavacheDB();
                    isLocked = Workout.isLocked == true && !await cacheRepository.GetWorkoutPurchase(this.Workout.id);
                    RaisePropertyChanged("isLocked");
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "Workout", this.Workout, Severity.Error);
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
        }


        public override async Task GetData()
        {
            await GetExercisesGroupedAsync();
        }

        /// <summary>
        /// Shows the cached copy at once if one exists, then asks for a remote copy, passing
        /// DateModifiedLocal. A remote result replaces the workout only when it has exercise
        /// mappings. The redraw is sent to the main thread because the callback may run on another
        /// thread.
        /// </summary>
        private async Task GetExercisesGroupedAsync()
        {
            try
            {
                var cacheRepository = new ixvaTecDB();
                var workoutItem = await cacheRepository.GetCacheWorkoutAsync(this.Workout.id);
                if (workoutItem != null)
                {
                    this.Workout = workoutItem;
                }
                UpdateUi();
                cacheRepository.GetWorkoutRemoteAsync(this.Workout.id, this.Workout.DateModifiedLocal).Subscribe(data =>
                {
                    if (data?.workoutExerciseMappings?.Count > 0)
                    {
                        this.Workout = data;
                        Device.BeginInvokeOnMainThread(UpdateUi);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "Workout", this.Workout, Severity.Error);
            }
        }

        /// <summary>
        /// TotalSets counts every set, while TotalReps adds AmountExec only for sets with SetTypeId
        /// 1. For example, two exercises with 3 and 2 type-1 sets of AmountExec 10 and 8 give
        /// TotalExercises 2, TotalSets 5 and TotalReps 3×10+2×8 = 46.
        /// </summary>
        private void UpdateUi()
        {
            try
            {
                if (Workout?.workoutExerciseMappings?.Count > 0)
                {
                    TotalExercises = Workout.workoutExerciseMappings.Count();
                    TotalSets = 0;
                    TotalReps = 0;
                    foreach (var exerciseMapping in Workout.workoutExerciseMappings)
                    {
                        exerciseMapping.SetCount = exerciseMapping.WorkoutSetMappings.Count();



                        TotalSets += exerciseMapping.WorkoutSetMappings.Count();
                        if (exerciseMapping.WorkoutSetMappings != null && exerciseMapping.WorkoutSetMappings.Count > 0)
                        {
                            TotalReps = TotalReps + exerciseMapping.WorkoutSetMappings
                            .Where(s => s.SetTypeId == 1).Sum(s => s.AmountExec);
                        }
                    }
                    // The exercise and set totals are also written back onto the workout itself.
                    Workout.totalExercises = TotalExercises;
                    Workout.totalSets = TotalSets;
                    WorkoutExercises = new ObservableCollection<WorkoutExerciseMapping>(Workout.workoutExerciseMappings.OrderBy(o => o.DisplayOrder));

                }
                else
                {
                    TotalExercises = 0;
                    TotalSets = 0;
                    TotalReps = 0;
                    WorkoutExercises = new ObservableCollection<WorkoutExerciseMapping>();
                }

                // The description, time and title are set in both branches. Notifications follow
                // because these properties are assigned directly.
                this.WorkoutDescription = Workout.description;
                TotalTime = Workout.totalTime;
                this.DrawerTitle = Resx.AppRes.Exercises;
                RaisePropertyChanged("DrawerTitle");
                RaisePropertyChanged("WorkoutDescription");
                RaisePropertyChanged("DrawerTitle");
                RaisePropertyChanged("TotalExercises");
                RaisePropertyChanged("WorkoutExercises");
                RaisePropertyChanged("TotalSets");
                RaisePropertyChanged("TotalReps");
                RaisePropertyChanged("TotalTime");
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "Workout", this.Workout, Severity.Error);
            }
        }

        /// <summary>
        /// Logs an analytics event before starting a tracked workout from this template.
        /// </summary>
        public Command TrackWorkoutClick
        {
            get
            {
                return new Command(async () =>
                {
                    EventComponent.TrackEvent("TrackWorkoutTemplateClick");
                    await TrackNewWorkout(Workout, PageType.pagename.TrackWorkoutTemplatePageModel);
                });
            }
        }


        /// <summary>
        /// Exercises that share a DisplayOrder form one group, whose SetCount comes from the
        /// group's first exercise. GroupBy keeps first-appearance order, so groups follow the
        /// sorted WorkoutExercises. With no exercises no PDF is made. On failure the error is
        /// reported and an alert is shown.
        /// </summary>
        public override async Task CreatePDF()
        {
            try
            {
                var anyWorkoutSetMap = WorkoutExercises.GroupBy(grp => grp.DisplayOrder).Select(grp => new WorkoutExercisesGrouped
                {
                    DisplayOrder = grp.Key,
                    SetCount = grp.Select(i => i.WorkoutSetMappings.Count()).FirstOrDefault(),
                    WorkoutExerciseMappings = grp.ToList()
                }).ToList();

                if (anyWorkoutSetMap?.Count > 0)
                {
                    await CreatePDFforFullVersion(anyWorkoutSetMap.ToList(), Workout);
                }

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "CreatePDF", this.WorkoutExercises, Severity.Error);
                await CoreMethods.DisplayAlert(null, Resx.AppRes.Error, Resx.AppRes.OK);
            }
        }
    }
}
