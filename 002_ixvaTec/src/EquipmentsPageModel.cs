/*
 * Builds a workout from the fitness wizard's answers once the user picks equipment. Init loads the
 * wizard state, either passed in or read from the Akavache cache under "WizardModal", and then
 * GetExerciseEquipments fills the equipment choices. The Save command writes the chosen equipment
 * back into that cached state and calls CreateWorkout. CreateWorkout splits the available minutes
 * into sets and exercise counts per category. For each slot, FindExerciseAndSave queries the
 * exercise database, falling back step by step when no exercise fits. The finished workout is
 * stored, the workout page is pushed, and the wizard pages are removed from the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using ixvaTec.Components;
using ixvaTec.Database;
using ixvaTec.Database.Akavache;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ixvaTec
{
    public class EquipmentsPageModel : WizardBasePageModel
    {
        public Command SaveClick { get; set; }
        public WizardModal WizardModal { get; set; }
        public List<Equipment> Equipments { get; set; }

        private List<Equipment> selectedEquipments;
        /// <summary>
        /// The setter calls ChangeCanExecute so the Save button re-evaluates its enabled state
        /// whenever the selection is replaced.
        /// </summary>
        public List<Equipment> SelectedEquipments
        {
            get { return selectedEquipments; }
            set
            {
                selectedEquipments = value;
                SaveClick.ChangeCanExecute();
            }
        }

        public EquipmentsPageModel()
        {
            // Shows a loading popup around the whole save and page push, then hides it. The second
            // lambda enables the command only when at least one equipment item is selected; a null
            // list counts as none.
            SaveClick = new Command(async () =>
            {
                var navigation = DependencyService.Get<INavigation>();

                await PopupEssentials.Dialogs.ShowLoading(AppRes.Loading, navigation);
                await SaveAndNextPage();
                await PopupEssentials.Dialogs.HideLoading(navigation);
            },
            () =>
            {
                return (SelectedEquipments?.Count > 0);
            });
        }

        /// <summary>
        /// Persists the wizard state with the selected equipment, then builds the workout and moves
        /// to it. If the wizard state is missing or the cache save fails, it returns to the root
        /// page instead. If workout creation throws, the error is reported and the user stays on
        /// this page.
        /// </summary>
        private async Task SaveAndNextPage()
        {
            AkavacheDB cacheDb = new AkavacheDB();

            if (WizardModal != null)
            {
                WizardModal.Equipments = SelectedEquipments;
                var saveResult = await cacheDb.Save(WizardModal, "WizardModal", true);

                if (saveResult)
                {
                    try
                    {
                        var workout = await CreateWorkout(cacheDb);
                        await CoreMethods.PushPageModel<WorkoutPageModel>(workout, false, true);

                        // These removals run after the workout page has been pushed, so back
                        // navigation from the workout skips every wizard step.
                        CoreMethods.RemoveFromNavigation<WizardPageModel>();
                        CoreMethods.RemoveFromNavigation<PersonalinfoPageModel>();
                        CoreMethods.RemoveFromNavigation<GoalPageModel>();
                        CoreMethods.RemoveFromNavigation<ExerciseCategoriesPageModel>();
                        CoreMethods.RemoveFromNavigation<EquipmentsPageModel>();
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex, "CreateWorkout failed-WizardModal:", WizardModal, Severity.Error);
                    }
                }
                else
                {
                    await CoreMethods.PopToRoot(true);
                }
            }
            else
            {
                await CoreMethods.PopToRoot(true);
            }
        }

        /// <summary>
        /// Worked example: 40 minutes, goal LoseFat, two non-cardio categories, one of them
        /// big-muscle. A cardio exercise is added first and totalMins is halved to 20. TotalSets
        /// becomes 20, totalEachTime is 20/2 = 10, leftoverSet is 10%3 = 1 and the base per
        /// category is 10/3 = 3. The big-muscle category then gets 3+1+1 = 5 exercises, the last
        /// two isolation, and the other category gets 2, the last one isolation.
        /// </summary>
        private async Task<Workout> CreateWorkout(AkavacheDB cacheDb)
        {
            int totalSelectedExerciseCategories = WizardModal.ExerciseCategories.Count();
            List<Exercise> exercises = new List<Exercise>();

            var cardioIncl = false;
            ixvaTecDB db = new ixvaTecDB();

            int predefinedSetCount = 3;
            int totalMins = WizardModal.TimeInMins;
            int levelId = WizardModal.Level?.id ?? 0;

            // Category id 70 is the one the code pairs with the Cardio mechanic type throughout
            // this method.
            var cardioIsSelected = WizardModal.ExerciseCategories.Any(c => c.id == 70);

            // For LoseFat without a chosen cardio category, one cardio exercise is placed first
            // and half the minutes go to cardio. Because chosenExercises and equipmentIds are null
            // here, FindExerciseAndSave only searches the equipment-7 exercises.
            if (WizardModal.Goal == "LoseFat" && cardioIsSelected == false)
            {
                var cardioEx = await FindExerciseAndSave(cacheDb, new ExerciseCategory { id = 70 }, 1, 1, new MechanicType { id = 3, name = "Cardio" }, null, null, levelId);

                totalMins /= 2;
                cardioIncl = true;
                WizardModal.TotalCardioTime = totalMins;

                if (cardioEx != null)
                {
                    exercises.Add(cardioEx);
                }
            }

            // A selected cardio category is not counted when dividing the sets, as long as other
            // categories remain.
            if (cardioIsSelected && totalSelectedExerciseCategories > 1)
            {
                totalSelectedExerciseCategories -= 1;
            }

            // Above 20 minutes, one set is assumed per two minutes; at 20 or less, one set per
            // minute.
            if (totalMins > 20)
            {
                WizardModal.TotalSets = totalMins / 2;
            }
            else
            {
                WizardModal.TotalSets = totalMins;
            }

            // When there are no more minutes than categories, each exercise gets a single set, and
            // this value also becomes the divisor below and the set count passed to the workout.
            if (totalMins <= totalSelectedExerciseCategories)
            {
                predefinedSetCount = 1;
            }

            // This is a ceiling division: 7 sets over 2 categories gives 4 sets per category.
            int totalEachTime = WizardModal.TotalSets / totalSelectedExerciseCategories;
            if (WizardModal.TotalSets % totalSelectedExerciseCategories > 0)
            {
                totalEachTime += 1;
            }

            int totalExercisePerCategory = 1;
            int leftoverSet = 0;

            // At three sets or fewer per category, a single exercise is used; otherwise the sets
            // are spread across exercises of predefinedSetCount sets each.
            if (totalEachTime > 3)
            {
                leftoverSet = totalEachTime % predefinedSetCount;
                totalExercisePerCategory = totalEachTime / predefinedSetCount;
            }

            List<int> equipmentIds = WizardModal.Equipments.Select(e => e.id).ToList();

            int bigMuscleExerciseCount = WizardModal.ExerciseCategories.Count(e => e.IsBigMuscle == true);
            int smallMuscleExerciseCount = WizardModal.ExerciseCategories.Count(e => e.IsBigMuscle == false);

            int totalExercisePerCategoryTmp = totalExercisePerCategory;

            // Higher ExecutionPriority categories are filled first, which sets their display order
            // and lets them claim exercises before lower-priority categories.
            foreach (var exerciseCategory in WizardModal.ExerciseCategories.OrderByDescending(e => e.ExecutionPriority))
            {
                totalExercisePerCategory = totalExercisePerCategoryTmp;

                // When any big-muscle category is selected, big-muscle categories take one
                // exercise from the others. With a base of 3 or more, big gets +1, plus 1 more if
                // sets were left over, and small gets -1. With a base of 2, big gets 3 and small
                // gets 1.
                if (bigMuscleExerciseCount > 0)
                {
                    if (totalExercisePerCategoryTmp >= 3)
                    {
                        if (exerciseCategory.IsBigMuscle == true)
                        {
                            totalExercisePerCategory = totalExercisePerCategoryTmp + 1;

                            if (leftoverSet > 0)
                            {
                                totalExercisePerCategory += 1;
                            }
                        }
                        else
                        {
                            totalExercisePerCategory = totalExercisePerCategoryTmp - 1;
                        }
                    }
                    else if (totalExercisePerCategoryTmp == 2)
                    {
                        if (exerciseCategory.IsBigMuscle == true)
                        {
                            totalExercisePerCategory = totalExercisePerCategoryTmp + 1;
                        }
                        else
                        {
                            totalExercisePerCategory = 1;
                        }
                    }
                }

                // A cardio category gets only one exercise when it shares the workout with other
                // categories.
                if (exerciseCategory.id == 70 && totalSelectedExerciseCategories > 1)
                {
                    totalExercisePerCategory = 1;
                }

                // With five or more exercises, the last two slots are isolation; otherwise only
                // the last slot is.
                var totalIsolationCount = totalExercisePerCategory > 4 ? 2 : 1;

                for (int i = 1; i <= totalExercisePerCategory; i++)
                {
                    var mechanicType = new MechanicType { id = 1, name = "Compound" };

                    if (exerciseCategory.id == 70)
                    {
                        mechanicType = new MechanicType { id = 3, name = "Cardio" };
                    }

                    // The final slot of a multi-exercise category asks for isolation, overriding
                    // compound or cardio.
                    if (totalExercisePerCategory != 1 && totalExercisePerCategory == i)
                    {
                        mechanicType = new MechanicType { id = 2, name = "Isolation" };
                    }

                    if (totalIsolationCount == 2 && totalExercisePerCategory <= (i + 1))
                    {
                        mechanicType = new MechanicType { id = 2, name = "Isolation" };
                    }

                    // Categories 8, 14 and 15 always request isolation, whatever the earlier steps
                    // chose.
                    if (exerciseCategory.id == 8 || exerciseCategory.id == 14 || exerciseCategory.id == 15)
                    {
                        mechanicType = new MechanicType { id = 2, name = "Isolation" };
                    }

                    // Display order shifts by one when a cardio exercise already occupies the
                    // first position.
                    var exercise = await FindExerciseAndSave(cacheDb, exerciseCategory, cardioIncl ? i + 1 : i, 3, mechanicType, exercises, equipmentIds, levelId);

                    if (exercise != null)
                    {
                        // A cardio exercise found here sets the cardio time: 5 minutes for goals
                        // other than LoseFat, or a fifth of the remaining minutes for LoseFat (20
                        // becomes 4).
                        if (exercise.ExerciseCategoryid == 70)
                        {
                            cardioIncl = true;

                            if (WizardModal.Goal != ("LoseFat"))
                            {
                                WizardModal.TotalCardioTime = 5;
                            }
                            else
                            {
                                WizardModal.TotalCardioTime = totalMins / 5;
                            }
                        }

                        exercises.Add(exercise);
                    }
                }
            }

            WizardModal.TotalExercises = exercises.Count();

            WorkoutComponent workoutCore = new ixvaTec.Components.WorkoutComponent();

            // predefinedSetCount is passed along so the workout uses the same set count as the
            // split above.
            var workout = workoutCore.CreateWorkout(WizardModal, DateTime.Now, exercises.ToList(), 0, predefinedSetCount);
            var saveResult = await db.SaveAsync(workout, workout.Key, true);

            // The toast reports whether the save worked, but the workout is returned and shown
            // either way.
            NotificationComponent.ShowToast(saveResult ? AppRes.WorkoutWizardCompletedMsg : AppRes.SaveFailed, false);

            return workout;
        }

        /// <summary>
        /// Searches with fallbacks. It first uses the selected equipment, where id 0 ("All")
        /// accepts any equipment. Next it tries equipment id 7 exercises. Last, it swaps isolation
        /// and compound and retries with the selected equipment. With no equipment selection or a
        /// null equipmentIds, only the equipment-7 search runs. All searches keep exercises at or
        /// below the user's level.
        /// </summary>
        private async Task<Exercise> FindExerciseAndSave(AkavacheDB cacheDb, ExerciseCategory exerciseCategory, int displayOrder, int setCount, MechanicType mechanicType, List<Exercise> chosenExercises, List<int> equipmentIds, int levelId)
        {
            try
            {
                ixvaTecDB db = new ixvaTecDB(false);

                var exercises = await db.GetExerciseByCategoryIdAsync(exerciseCategory.id);
                List<Exercise> newEx = null;

                if (WizardModal.Equipments.Count > 0 && equipmentIds?.Count > 0)
                {
                    if (equipmentIds.Contains(0))
                    {
                        newEx = exercises.Where(i => i.MechanicTypeId == mechanicType.id && i.LevelId <= levelId).OrderByDescending(e => e.LevelId).ThenBy(e => e.status).OrderByDescending(e => e.Equipments[0].ExecutionPriority).ToList();
                    }
                    else
                    {
                        newEx = exercises.Where(i => i.Equipments != null && i.Equipments.Any(e => equipmentIds.Contains(e.id)) && i.MechanicTypeId == mechanicType.id && i.LevelId <= levelId).OrderByDescending(e => e.LevelId).ThenBy(e => e.status).OrderByDescending(e => e.Equipments[0].ExecutionPriority).ToList();
                    }

                    if (newEx.Count == 0)
                    {
                        newEx = exercises.Where(i => i.Equipments != null && i.Equipments.Any(e => e.id == 7) && i.MechanicTypeId == mechanicType.id && i.LevelId <= levelId).OrderByDescending(e => e.LevelId).ThenBy(e => e.status).OrderByDescending(e => e.Equipments[0].ExecutionPriority).ToList();

                        if (newEx.Count == 0)
                        {
                            if (mechanicType.id == 2)
                            {
                                mechanicType = new MechanicType { id = 1, name = "Compound" };
                            }
                            else
                            {
                                mechanicType = new MechanicType { id = 2, name = "Isolation" };
                            }

                            newEx = exercises.Where(i => i.Equipments != null && (equipmentIds.Contains(0) || i.Equipments.Any(e => equipmentIds.Contains(e.id))) && i.MechanicTypeId == mechanicType.id && i.LevelId <= levelId).OrderByDescending(e => e.LevelId).ThenBy(e => e.status).OrderByDescending(e => e.Equipments[0].ExecutionPriority).ToList();
                        }
                    }
                }
                else
                {
                    newEx = exercises.Where(i => i.Equipments != null && i.Equipments.Any(e => e.id == 7) && i.MechanicTypeId == mechanicType.id && i.LevelId <= levelId).OrderByDescending(e => e.LevelId).ThenBy(e => e.status).OrderByDescending(e => e.Equipments[0].ExecutionPriority).ToList();
                }

                // Returns the first candidate not already in chosenExercises. It returns null when
                // all candidates are taken, none match, or the lookup throws.
                if (newEx.Count > 0)
                {
                    Exercise ex = null;
                    foreach (var exercise in newEx)
                    {
                        if (chosenExercises != null && chosenExercises.Count > 0 && chosenExercises.Any(e => e.id == exercise.id))
                        {
                            continue;
                        }
                        else
                        {
                            ex = exercise;
                            break;
                        }
                    }

                    return ex;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<object>(ex, null, null, Severity.Error);
                return null;
            }
        }

        /// <summary>
        /// The wizard state must be set before GetExerciseEquipments runs, because that method
        /// filters by the state's exercise categories.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);

            AssignButton = true;

            if (initData is WizardModal data)
            {
                WizardModal = data;
            }
            else
            {
                AkavacheDB cacheDb = new AkavacheDB();
                WizardModal = await cacheDb.Get<WizardModal>("WizardModal", true);
            }

            await GetExerciseEquipments();
        }

        /// <summary>
        /// Offers only equipment used by exercises in the selected categories; if that set is
        /// empty, every equipment item is kept. An "All" entry with id 0 is put first, and
        /// FindExerciseAndSave treats id 0 as matching any equipment.
        /// </summary>
        public async Task GetExerciseEquipments()
        {
            try
            {
                ixvaTecDB db = new ixvaTecDB();
                var dbEquipments = await db.GetAllEquipmentsAsync();

                var exercisesInDb = await db.GetExercisesAsync();

                List<int> exerciseEquipments = exercisesInDb?.Where(e => WizardModal.ExerciseCategories.Select(ec => ec.id).ToList().Contains(e.ExerciseCategoryid)).SelectMany(e => e.Equipments.Select(eq => eq.id)).Distinct().ToList();

                if (exerciseEquipments?.Count > 0)
                {
                    dbEquipments = dbEquipments.Where(e => exerciseEquipments.Contains(e.id)).ToList();
                }

                var allEquipment = new Equipment
                {
                    id = 0,
                    name = AppRes.All,
                    imageurl = "resource://ixvaTec.Images.Equipments.allequipment.svg"
                };

                Equipments = dbEquipments?.Select(e =>
                        {
                            // Each stored image name is turned into an embedded-resource path in
                            // the same place as the "All" icon.
                            e.imageurl = "resource://ixvaTec.Images." + $"Equipments.{e.imageurl}";
                            return e;
                        }).ToList();

                Equipments?.Insert(0, allEquipment);
                // The list is replaced rather than changed in place, so the change is raised by
                // hand for the bound view.
                RaisePropertyChanged("Equipments");
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "WizardModel", WizardModal, Severity.Error);
            }
        }
    }
}
