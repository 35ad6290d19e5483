/*
 * Backs a page that shows one workout and its exercises. From it the user can edit the
 * description, delete, replace, reorder or inspect exercises, copy the workout into their own
 * workouts, push it to a remote store and export it as a PDF. Init receives the workout from the
 * previous page and sets the editable, add and swipe flags. GetWorkoutExerciseGroups, which the
 * delete path calls, recomputes the exercise, set and rep totals and rebuilds the bound list in
 * DisplayOrder. Changes are written back under the workout's Key, and most commands push other
 * page models through CoreMethods.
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
    using Fitness.Shared.Database.Model;
    using Fitness.Shared.Helpers;
    using Fitness.Shared.Resx;
    using ixvaTec.Database;

    using Xamarin.Forms;

    public class WorkoutPageModel : BaseCustomWorkoutPageModel
    {
        /// <summary>
        /// Init sets this false for workouts flagged IsOthers and true otherwise.
        /// </summary>
        private bool isEditable;

        public bool IsEditable
        {
            get
            {
                return this.isEditable;
            }

            set
            {
                this.SetProperty(ref this.isEditable, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether swiping should be allowed. This is determined by its not being 
        /// one of “Other” workouts
        /// </summary>
        /// <value><c>true</c> if allow swipe; otherwise, <c>false</c>.</value>
        public bool AllowSwiping { get; set; }

        /// <summary>
        /// Set in Init only when the previous page model is a NewWorkoutPageModel, and then it
        /// refers to the same instance as Workout.
        /// </summary>
        public Workout NewWorkout { get; set; }

        /// <summary>
        /// Each read of the property builds a fresh Command; the current Workout instance is handed
        /// to EditWorkoutPageModel as its init data.
        /// </summary>
        public Command EditWorkoutCommand
        {
            get
            {
                return new Command(async () => await this.CoreMethods.PushPageModel<EditWorkoutPageModel>(this.Workout, true));
            }
        }

        public Command OnReorderClick
        {
            get
            {
                return new Command<WorkoutExerciseMapping>((obj) =>
                {
                    // Only switches IsInReOrder on; the tapped mapping is ignored and nothing is
                    // saved here.
                    this.IsInReOrder = true;
                });
            }
        }

        public Command OnEditSets
        {
            get
            {
                // Goes through ShowExercises, which does nothing when the parameter is null.
                return new Command<WorkoutExerciseMapping>((async (obj) => await this.ShowExercises(obj)));
            }
        }

        public Command AddExerciseCmd
        {
            get
            {
                return new Command(async () => await this.CoreMethods.PushPageModel<WorkoutExercisePageModel>(this.Workout, false, true));
            }
        }

        public Command OnReplaceExercise
        {
            get
            {
                // The tapped mapping goes to the search page, and a mapping that page returns is
                // handled in ReverseInit.
                return new Command<WorkoutExerciseMapping>(async (SelectedItem) => await this.CoreMethods.PushPageModel<ExerciseSearchPageModel>(SelectedItem, false, true));
            }
        }

        /// <summary>
        /// Gets the orderexercises click.
        /// </summary>
        /// <value>The orderexercises click.</value>
        public Command OrderExercisesClick
        {
            get
            {
                return new Command(async () => await this.CoreMethods.PushPageModel<ReorderWorkoutExercisesPageModel>(this.Workout, isModal: true));
            }
        }

        /// <summary>
        /// Gets the workout desc cmd.
        /// </summary>
        /// <value>The workout desc cmd.</value>
        public Command WorkoutDescCmd
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        // For a read-only workout no prompt appears and the command does nothing.
                        if (!this.Workout.IsReadOnly)
                        {
                            // The prompt is seeded with the current description, or with the
                            // localized EnterDescription text when the description is null.
                            var prompt_Workout_Description = ixvaTec.ResDics.PopupStyles.GetPromptSettings(this.Workout.description ?? AppRes.EnterDescription);
                            string workoutdescription = await PopupEssentials.PromptDialogs.ShowAsync<string>(AppRes.Description, AppRes.Cancel, AppRes.Save, prompt_Workout_Description);
                            // An empty result means the dialog was cancelled, so nothing is stored.
                            if (string.IsNullOrEmpty(workoutdescription)) return;
                            // The model field and the bound WorkoutDescription property receive
                            // the new text in one assignment, before the save is attempted.
                            this.Workout.description = this.WorkoutDescription = workoutdescription;
                            AkavacheDB akavacheDB = new AkavacheDB();
                            await akavacheDB.SaveAsync(this.Workout, this.Workout.Key);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including one raised by the dialog, is reported together
                        // with the workout and not rethrown.
                        ExceptionComponent.Report(ex, "Workout:", this.Workout);
                    }
                });
            }
        }

        /// <summary>
        /// The workout is not known yet at this point; it arrives later in Init. Reorder mode
        /// starts off.
        /// </summary>
        public WorkoutPageModel(INavigation navigation)
        {
            this.GetInitialValues();
            this.IsInReOrder = false;
            this._navigation = navigation;
        }

        /// <summary>
        /// The base handler runs and the page name is set before the data load is awaited.
        /// </summary>
        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            this.pagename = PageType.pagename.ViewWorkout;
            await this.GetInitialData();
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // Set regardless of whether init data was supplied.
            this.AssignButton = true;
            if (initData != null)
            {
                // Only Workout init data sets Workout, IsEditable and NewWorkout; workouts flagged
                // IsOthers become non-editable.
                if ((initData as Workout) is Workout)
                {
                    this.Workout = (Workout)initData;
                    this.IsEditable = !this.Workout.IsOthers;
                    if (this.PreviousPageModel is NewWorkoutPageModel)
                    {
                        this.NewWorkout = this.Workout;
                    }
                }
                this.WorkoutName = ((Workout)initData).name;
                // Hide the add button if readonly
                this.IsAddExerciseVisible = !this.Workout.IsReadOnly;
                this.RaisePropertyChanged(nameof(this.IsAddExerciseVisible));
                // Swiping follows the same IsOthers rule as IsEditable. AllowSwiping is a plain
                // auto-property, so the change is announced explicitly after it.
                this.AllowSwiping = !this.Workout.IsOthers;
                this.RaisePropertyChanged(nameof(this.AllowSwiping));
            }
        }

        /// <summary>
        /// Runs when a pushed page returns data. Only a returned WorkoutExerciseMapping is acted
        /// on, and only for workouts not flagged IsOthers.
        /// </summary>
        public async override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            try
            {
                if (!this.Workout.IsOthers)
                {
                    if (returnedData as WorkoutExerciseMapping is WorkoutExerciseMapping replacedExercise)
                    {
                        var akavacheDB = new AkavacheDB();

                        this.Workout.workoutExerciseMappings.Where((e) => e.Exerciseid == replacedExercise.Exerciseid && e.DisplayOrder == replacedExercise.DisplayOrder).Select(c => { c.Exerciseid = replacedExercise.Exerciseid; return c; });

                        // The whole workout is saved under its Key, and the result picks the
                        // Replaced or SaveFailed toast.
                        var success = await akavacheDB.SaveAsync(this.Workout, this.Workout.Key);
                        if (success)
                        {
                            NotificationComponent.ShowToast(AppRes.Replaced);
                        }
                        else
                        {
                            NotificationComponent.ShowToast(AppRes.SaveFailed);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The returned data is logged with the error, and the user sees the SaveFailed
                // toast.
                ExceptionComponent.Report(ex, "UpdateWithAlternative failed", returnedData);
                NotificationComponent.ShowToast(AppRes.SaveFailed);
            }
        }

        /// <summary>
        /// Returns true only when RemoveData succeeded. Renumbering then follows, e.g. deleting
        /// order 2 from orders 1, 2, 3 calls GetWorkoutExerciseGroups(2), which moves 3 down to 2.
        /// </summary>
        public override async Task<bool> DeleteData<T>(T deletedItem)
        {
            var deletedMapping = deletedItem as WorkoutExerciseMapping;

            if (await this.RemoveData(deletedMapping))
            {
                if (deletedMapping != null)
                {
                    await this.GetDataAfterDelete(deletedMapping.DisplayOrder);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        private async Task<bool> RemoveData<T>(T deletedItem)
        {
            bool success = false;
            try
            {
                var akavacheDB = new AkavacheDB();

                // A T that is not a WorkoutExerciseMapping becomes null here. The workout is saved
                // only when something was actually removed from the list.
                success = this.Workout.workoutExerciseMappings.Remove(deletedItem as WorkoutExerciseMapping);
                if (success)
                {
                    await akavacheDB.SaveAsync(this.Workout, this.Workout.Key);
                }
            }
            catch (Exception ex)
            {
                // An exception from the save also yields false, even though the item has already
                // left the in-memory list by then.
                success = false;
                ExceptionComponent.Report(ex, "workout Key:" + this.Workout.Key, deletedItem);
            }
            return success;
        }

        /// <summary>
        /// The default of 0 causes no renumbering, since GetWorkoutExerciseGroups shifts orders
        /// only for a positive argument.
        /// </summary>
        private async Task GetDataAfterDelete(int displayOrderDeleted = 0)
        {
            await this.GetWorkoutExerciseGroups(displayOrderDeleted);
        }

        private async Task ShowExercises(WorkoutExerciseMapping selectedItem)
        {
            if (selectedItem != null)
            {
                // Only the exercise id is passed to the detail page.
                await this.CoreMethods.PushPageModel<ExerciseDetailPageModel>(selectedItem.Exerciseid, true);
            }
        }

        public async override Task GetWorkoutExerciseGroups(int displayOrderDeleted)
        {
            AkavacheDB akavacheDB = new AkavacheDB();

            // An in-memory list that is null or empty triggers a reload of the whole workout by
            // Key, which replaces the Workout reference.
            if (this.Workout.workoutExerciseMappings == null || this.Workout.workoutExerciseMappings.Count == 0)
            {
                this.Workout = await akavacheDB.Get<Workout>(this.Workout.Key);
            }

            if (this.Workout.workoutExerciseMappings?.Count > 0)
            {
                this.IsLabelVisible = false;
                var deletedExercise = this.Workout.workoutExerciseMappings.Where(ex => ex.DisplayOrder == displayOrderDeleted);


                // Shifting happens only when a positive order was given and no remaining mapping
                // still holds it. From orders 1, 2, 2, 3, deleting one of the 2s leaves the other
                // 2, so nothing moves. From 1, 2, 3, deleting 1 turns 2 and 3 into 1 and 2.
                if (displayOrderDeleted > 0 && !deletedExercise.Any())
                {
                    var exercisesToMove = this.Workout.workoutExerciseMappings.Where(ex => ex.DisplayOrder > displayOrderDeleted).ToList();
                    foreach (var exget in exercisesToMove)
                    {
                        exget.DisplayOrder -= 1;
                    }
                }
                // set Total at Workout level
                var myDB = new ixvaTecDB(false);
                this.TotalExercises = this.Workout.workoutExerciseMappings.Count();
                this.TotalSets = 0;
                this.TotalReps = 0;
                foreach (var ex in this.Workout.workoutExerciseMappings)
                {
                    // An exercise whose name is empty takes the ExerciseName stored on its first
                    // set, when it has any sets.
                    if (ex.exercise.name == "")
                    {
                        if (ex.WorkoutSetMappings?.Count > 0)
                        {
                            ex.exercise.name = ex.WorkoutSetMappings[0].ExerciseName;
                        }
                    }

                    ex.SetCount = ex.WorkoutSetMappings.Count();
                    this.TotalSets += ex.WorkoutSetMappings.Count();
                    if (ex.WorkoutSetMappings != null && ex.WorkoutSetMappings.Count > 0)
                    {
                        // Every set counts toward TotalSets, but only sets whose SetTypeId equals
                        // 1 add their AmountExec to TotalReps. For example, sets of type 1 with
                        // amounts 10 and 8 plus one set of another type with amount 30 add 3 sets
                        // and 18 reps.
                        this.TotalReps += ex.WorkoutSetMappings.Where(s => s.SetTypeId == 1).Sum(s => s.AmountExec);
                    }
                }
                // The exercise and set totals are stored on the workout itself; the rep total is
                // not.
                this.Workout.totalExercises = this.TotalExercises;
                this.Workout.totalSets = this.TotalSets;

                // The totals are persisted only for workouts not flagged IsOthers; others keep
                // them in memory.
                if (!this.Workout.IsOthers)
                {
                    await myDB.Save(this.Workout, this.Workout.Key);
                }

                // A new collection is built on each call, ordered by DisplayOrder, and replaces
                // the bound list.
                this.WorkoutExercises = new ObservableCollection<WorkoutExerciseMapping>(this.Workout.workoutExerciseMappings.OrderBy(o => o.DisplayOrder));
            }

            else
            {
                // workout has no workoutexercises
                this.InfoText = AppRes.InfoWorkoutPage;
                // This is the empty state: the info label is shown and all totals are reset to
                // zero.
                this.IsLabelVisible = true;
                this.TotalExercises = 0;
                this.TotalSets = 0;
                this.TotalReps = 0;
                this.WorkoutExercises = new ObservableCollection<WorkoutExerciseMapping>();
            }
            this.DrawerTitle = AppRes.Exercises;
            this.WorkoutDescription = this.Workout.description;
            this.TotalTime = this.Workout.totalTime;

            // Change notifications are raised here for both branches, after all values have been
            // assigned.
            this.RaisePropertyChanged(nameof(this.DrawerTitle));
            this.RaisePropertyChanged(nameof(this.WorkoutDescription));
            this.RaisePropertyChanged(nameof(this.TotalExercises));
            this.RaisePropertyChanged(nameof(this.WorkoutExercises));
            this.RaisePropertyChanged(nameof(this.TotalSets));
            this.RaisePropertyChanged(nameof(this.TotalReps));
            this.RaisePropertyChanged(nameof(this.TotalTime));
        }

        /// <summary>
        /// Offers an action sheet for one exercise and dispatches on the chosen label.
        /// </summary>
        internal async Task LongTapActions(WorkoutExerciseMapping workoutExerciseMapping)
        {
            try
            {
                var emptyworkoutslbl = AppRes.TemplateWorkouts;
                var actions = new List<string>() { AppRes.Details.ToUpper(), AppRes.EditSets.ToUpper(), AppRes.Alternative.ToUpper(), AppRes.ReorderExercises.ToUpper(), AppRes.Delete.ToUpper() };

                var selectedAction = await this.CoreMethods.DisplayActionSheet(AppRes.SelectAction + ":", AppRes.Cancel, null, actions.ToArray());

                // The choice is compared against the same upper-cased labels that were shown.
                // Cancel or dismissal matches none of them and does nothing.
                if (selectedAction == AppRes.Delete.ToUpper())
                {
                    await this.DeleteClick(workoutExerciseMapping);
                }
                else if (selectedAction == AppRes.Details.ToUpper())
                {
                    await this.ShowExercises(workoutExerciseMapping);
                }
                else if (selectedAction == AppRes.EditSets.ToUpper())
                {
                    await this.ShowSets(workoutExerciseMapping); 
                }
                else if (selectedAction == AppRes.Alternative.ToUpper())
                {
                    // Unlike OnReplaceExercise, this pushes the search page without the third
                    // flag.
                    await this.CoreMethods.PushPageModel<ExerciseSearchPageModel>(workoutExerciseMapping, isModal: false);
                }
                else if (selectedAction == AppRes.ReorderExercises.ToUpper())
                {
                    await this.CoreMethods.PushPageModel<ReorderWorkoutExercisesPageModel>(this.Workout, isModal: true);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the sheet or in the chosen action is reported with the mapping
                // and not rethrown.
                ExceptionComponent.Report(ex, "WorkoutExerciseMapping", workoutExerciseMapping);
            }
        }

        public Command PushAzureDB
        {
            get
            {
                return new Command((async () =>
                {
                    var success = await this.PushToAzure(this.Workout);

                    // The toast reports whether pushing the current workout succeeded.
                    NotificationComponent.ShowToast(success ? AppRes.SyncSuccess : AppRes.SyncFailed);
                }));
            }
        }

        public Command TrackWorkoutClick
        {
            get
            {
                return new Command((async () =>
                {
                    // Starts tracking the current workout, tagged with the ViewWorkout page name.
                    await TrackNewWorkout(Workout, PageType.pagename.ViewWorkout);
                }));
            }
        }

        /// <summary>
        /// Gets the copy to my workouts command.
        /// </summary>
        /// <value>The copy to my workouts command.</value>
        public Command CopyToIxvaTecsCommand
        {
            get
            {
                // Changes the current Workout in place: new timestamps, owner and Key, and the
                // shared flag cleared. It is then saved under the new Key, and no delete of the
                // old Key is issued here.
                return new Command(async () =>
                {
                    try
                    {
                        var akavacheDB = new AkavacheDB();
                        this.Workout.DateModified = DateTime.Now;
                        this.Workout.DateCreated = DateTime.Now;
                        // UserId is set only for a logged-in user with a non-blank auth id;
                        // otherwise it is null.
                        this.Workout.UserId = Settings.IsLoggedIn && !string.IsNullOrWhiteSpace(Settings.UserAuthId) ? Settings.UserAuthId : null;
                        // The Key is the trimmed name, an underscore and the current local
                        // date-time text. A workout named " Legs " gets "Legs_" followed by that
                        // text.
                        this.Workout.Key = this.Workout.name.Trim() + "_" + DateTimeOffset.Now.DateTime.ToString();
                        this.Workout.IsShared = false;
                        var success = await akavacheDB.SaveAsync(this.Workout, this.Workout.Key);
                        NotificationComponent.ShowToast(success ? AppRes.Saved : AppRes.SaveFailed);
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex, "Workout", this.Workout);
                        NotificationComponent.ShowToast(AppRes.SaveFailed);
                    }

                });
            }
        }

        public override async Task CreatePDF()
        {
            try
            {
                // Mappings are grouped by DisplayOrder, so orders 1, 1, 2 make two groups. Each
                // group's SetCount is taken from its first mapping's set count.
                var exercisesList = this.WorkoutExercises
                                  .GroupBy(grp => grp.DisplayOrder).Select(
                                          (grp) => new WorkoutExercisesGrouped
                                          {
                                              DisplayOrder = grp.Key,
                                              SetCount = grp.Select(i => i.WorkoutSetMappings.Count())
                                                .FirstOrDefault(),
                                              WorkoutExerciseMappings = grp.ToList()
                                          }).ToList();
                // A PDF is created only when at least one group exists.
                if (exercisesList?.Count > 0)
                {
                    await this.CreatePDFforFullVersion(exercisesList.ToList(), this.Workout);
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "CreatePDF", this.WorkoutExercises);
            }
        }
    }
}
