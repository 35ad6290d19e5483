/*
 * Creates a new custom exercise or edits an existing one. Init sets the header from the exercise
 * id and calls GetData. GetData loads the category, muscle, equipment, force and mechanic lists
 * from ixvaTecDB and preselects values, either the exercise's own or each list's first entry.
 * SaveCommand then calls SaveDataAsync, which copies the selections back onto Exercise, saves it
 * under its id as key and updates the in-memory exercise cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Controls;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using Xamarin.Forms;

namespace ixvaTec
{

    public class CreateExercisePageModel : BaseExercisePageModel
    {
        public Exercise Exercise { get; set; }

        ExerciseCategory selectedExerciseCategory;
        public ExerciseCategory SelectedExerciseCategory
        {
            get => selectedExerciseCategory;
            set
            {
                selectedExerciseCategory = value;
                RaisePropertyChanged(nameof(SelectedExerciseCategory));
            }
        }

        Muscle selectedMuscle;
        public Muscle SelectedMuscle
        {
            get => selectedMuscle;
            set
            {
                selectedMuscle = value;
                RaisePropertyChanged(nameof(SelectedMuscle));
            }
        }

        Equipment selectedEquipment;
        public Equipment SelectedEquipment
        {
            get => selectedEquipment;
            set
            {
                selectedEquipment = value;
                RaisePropertyChanged(nameof(SelectedEquipment));
            }
        }

        ForceType selectedForceType;
        public ForceType SelectedForceType
        {
            get => selectedForceType;
            set
            {
                selectedForceType = value;
                RaisePropertyChanged(nameof(SelectedForceType));
            }
        }


        MechanicType selectedMechanicType;
        public MechanicType SelectedMechanicType
        {
            get => selectedMechanicType;
            set
            {
                selectedMechanicType = value;
                RaisePropertyChanged(nameof(SelectedMechanicType));
            }
        }

        public List<MechanicType> MechanicTypes { get; set; }
        public List<ForceType> ForceTypes { get; set; }
        public List<Muscle> Muscles { get; set; }
        public List<Equipment> Equipments { get; set; }
        public List<ExerciseCategory> ExerciseCategorys { get; set; }
        bool assignButton;
        public bool AssignButton
        {
            get => assignButton;
            set
            {
                assignButton = value;
                RaisePropertyChanged(nameof(AssignButton));
            }
        }
        public string ModalHeader { get; set; }
        /// <summary>
        /// async void: base initialization and the header run right away, but the lists and
        /// selections arrive later when GetData completes.
        /// </summary>
        public override async void Init(object initData)
        {

            base.Init(initData);
            AssignButton = true;
            if (initData != null)
            {
                // Init data that is not an Exercise leaves Exercise null and the header at New.
                // GetData then builds a new exercise.
                Exercise = initData as Exercise;
                ModalHeader = Exercise?.id > 0 ? AppRes.Edit : AppRes.New;
            }
            else
            {
                ModalHeader = AppRes.New;
            }
            await GetData();
            RaisePropertyChanged(nameof(ModalHeader));
        }

        public CreateExercisePageModel()
        {

            SaveCommand = new Command(async () =>
            {
                // A failed save shows the failure toast and keeps the page open. A successful save
                // pops with true as the return value.
                var saved = await SaveDataAsync();
                NotificationComponent.ShowToast(saved ? AppRes.Saved : AppRes.SaveFailed);
                if (saved)
                {
                    await CoreMethods.PopPageModel(true);
                }
            });
        }

        /// <summary>
        /// Errors are reported rather than thrown, and the method returns true in every case, so
        /// callers cannot detect a failed load from the result.
        /// </summary>
        protected async Task<bool> GetData()
        {
            try
            {
                List<Exercise> CustomExercises;
                using (var db = new ixvaTecDB())
                {
                    // Only used below to pick the next free id for a new exercise.
                    CustomExercises = await db.GetExercisesAsync(true);

                    ExerciseCategorys = await db.GetAllExerciseCategoriesAsync();

                    RaisePropertyChanged(nameof(ExerciseCategorys));


                    Muscles = await db.GetAllMusclesAsync();


                    RaisePropertyChanged(nameof(Muscles));


                    Equipments = await db.GetAllEquipmentsAsync();

                    RaisePropertyChanged(nameof(Equipments));


                    ForceTypes = await db.GetAllForceTypesAsync();

                    RaisePropertyChanged(nameof(ForceTypes));

                    MechanicTypes = await db.GetAllMechanicTypesAsync();

                    RaisePropertyChanged(nameof(MechanicTypes));
                }
                // Edit path: each selection is matched by id. SingleOrDefault leaves a selection
                // null when no entry matches and throws on duplicate ids, which lands in the
                // catch. Only the first muscle and first equipment of the exercise are used.
                if (Exercise?.id > 0)
                {
                    SelectedForceType = ForceTypes.SingleOrDefault(e => e.id == Exercise.ForceTypeId);
                    SelectedMechanicType = MechanicTypes.SingleOrDefault(e => e.id == Exercise.MechanicTypeId);
                    SelectedExerciseCategory = ExerciseCategorys.SingleOrDefault(e => e.id == Exercise.ExerciseCategoryid);
                    SelectedMuscle = Muscles.SingleOrDefault(e => e.id == Exercise.Muscles[0].id);
                    SelectedEquipment = Equipments.SingleOrDefault(e => e.id == Exercise.Equipments[0].id);
                }
                else
                {
                    // New path: these lines assume every lookup list has at least one entry. An
                    // empty list throws into the catch.
                    SelectedForceType = ForceTypes[0];
                    SelectedMechanicType = MechanicTypes[0];
                    // Reads the category from the incoming Exercise before it is replaced on the
                    // next lines. An unmatched id gives a null selection from Find.
                    SelectedExerciseCategory = Exercise?.ExerciseCategoryid > 0 ? ExerciseCategorys.Find(s => s.id == Exercise.ExerciseCategoryid) : ExerciseCategorys[0];
                    SelectedMuscle = Muscles[0];
                    SelectedEquipment = Equipments[0];
                    // Any incoming Exercise without a positive id is dropped here, and only its
                    // category id survives.
                    Exercise = new Exercise();
                    if (CustomExercises?.Count > 0)
                    {
                        // The new id is one above the highest existing one. For example, existing
                        // ids 10000 and 10003 give 10004; with none, ids start at 10000.
                        Exercise.id = CustomExercises.Max(s => s.id) + 1;
                    }
                    else
                    {
                        Exercise.id = 10000;
                    }
                }
                RaisePropertyChanged(nameof(Exercise));

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "Exercise", Exercise);
            }


            return true;
        }

        public Command SaveCommand { get; set; }

        private async Task<bool> SaveDataAsync()
        {

            try
            {
                var db = new ixvaTecDB();
                // A null selection throws here and is reported, and the method returns false.
                Exercise.ExerciseCategoryid = SelectedExerciseCategory.id;
                Exercise.IsCustom = true;
                // The form edits one muscle and one equipment, so any other muscles or equipment
                // stored on an edited exercise are replaced.
                var muscles = new List<Muscle>() { SelectedMuscle };
                var equipments = new List<Equipment>() { SelectedEquipment };
                Exercise.Muscles = muscles;
                Exercise.Equipments = equipments;
                Exercise.ForceTypeId = SelectedForceType.id;
                Exercise.MechanicTypeId = SelectedMechanicType.id;

                // Both timestamps are set to now on every save, including edits.
                Exercise.DateCreated = DateTime.Now;
                Exercise.DateModified = DateTime.Now;
                // The key is the id as text, so saving an edited exercise uses the same key as its
                // earlier save.
                Exercise.Key = Exercise.id.ToString();
                var result = await db.SaveAsync(Exercise, Exercise.Key, true);
                if (result)
                {
                    // The cached copy with the same id is swapped for this instance, so the cache
                    // holds one entry per id.
                    var resultSource = AkavacheDB.CacheExercises.SingleOrDefault(e => e.id == Exercise.id);
                    if (resultSource == null)
                    {
                        AkavacheDB.CacheExercises.Add(Exercise);
                    }
                    else
                    {
                        AkavacheDB.CacheExercises.Remove(resultSource);
                        AkavacheDB.CacheExercises.Add(Exercise);
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, "Exercise", Exercise);
                return false;
            }


        }
    }
}
