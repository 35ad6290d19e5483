/*
 * Bindable base models for a workout's exercises and sets. WorkoutExerciseBase raises change
 * notifications through SetProperty and looks up its Exercise lazily from
 * AkavacheDB.CacheExercises by Exerciseid, falling back to an empty Exercise.
 * WorkoutSetMappingBase works out a set type and amount from RepCount or totalTimeInMins when none
 * is stored. It looks up SetType and WeightUnit objects through AkavacheDB and raises "Self" so
 * that bindings on the whole set refresh.
 */
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Akavache;
using System.Collections.Generic;
using System.Linq;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;

namespace Fitness.Shared.Database.Model.Shared {
    public class WorkoutExerciseBase : BaseDynamic, IWorkoutExerciseBase {

        private bool isCompleted;
        public bool IsCompleted {
            get { return isCompleted; }
            set { SetProperty(ref isCompleted, value); }
        }
        private int exerciseid;
        public int Exerciseid {
            get { return exerciseid; }
            set { SetProperty(ref exerciseid, value); }
        }
        private int setCount;
        public int SetCount {
            get { return setCount; }
            set { SetProperty(ref setCount, value); }
        }
        private int displayOrder;
        public int DisplayOrder {
            get { return displayOrder; }
            set { SetProperty(ref displayOrder, value); }
        }
        public bool? IsSuperSet { get; set; }
        [global::Akavache.Sqlite3.Internal.Ignore]
        public bool IsCurrent { get; set; }

        Exercise _exercise;
        [Newtonsoft.Json.JsonIgnore]
        [global::Akavache.Sqlite3.Internal.Ignore]
        public Exercise exercise {
            get {
                // The lookup runs only while _exercise is null; once a match or the placeholder is
                // held, later reads return that object even if Exerciseid changes.
                if (_exercise == null) {
                    _exercise = AkavacheDB.CacheExercises?.Find(e => e.id == Exerciseid);

                    if (_exercise == null) {
                        // The placeholder has empty lists, so code reading its muscles, images,
                        // gifs or equipment gets empty lists rather than null.
                        _exercise = new Exercise() {
                            Muscles = new List<Muscle>(),
                            ExerciseImages = new List<ExerciseImage>(),
                            Gifs = new List<ExerciseGif>(),
                            Equipments = new List<Equipment>(),
                            SecondaryMuscles = new List<Muscle>()
                        };
                    }
                }
                return _exercise;
            }
            set { SetProperty(ref _exercise, value); }
        }
    }

    public class WorkoutSetMappingBase : BaseDynamic {
        private int setTypeId;
        public int SetTypeId {
            get {
                // Zero means unset, and the inferred value is written back: RepCount 10 gives 1;
                // with RepCount 0 and totalTimeInMins 5 it gives 2; if both are zero it stays 0.
                if (setTypeId == 0) {
                    if (RepCount > 0) {
                        setTypeId = 1;
                    } else if (totalTimeInMins > 0) {
                        setTypeId = 2;
                    }
                }
                return setTypeId;
            }
            set { setTypeId = value; }
        }
        SetType setType;
        [global::Akavache.Sqlite3.Internal.Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public SetType SetTypeExec {
            get {
                if (setTypeId > 0) {
                    // The load is started but not awaited, so the lookup below uses whatever the
                    // cache holds at that moment.
                    if (!(AkavacheDB.CacheSetTypes?.Count > 0)) {
                        AkavacheDB b = new AkavacheDB();
                        b.GetAllSetTypesAsync().GetAwaiter();
                    }
                }
                // SingleOrDefault gives null when no cached set type has this id, and throws if
                // two share it.
                setType = AkavacheDB.CacheSetTypes?.Where(s => s.id == setTypeId).SingleOrDefault();
                return setType;
            }
            // Assigning a SetType also sets SetTypeId to its id; assigning null leaves the id
            // unchanged.
            set {
                setType = value;
                if (setType != null) {
                    SetTypeId = setType.id;
                }
            }
        }

        private int? restTimeInSecs;
        public int? RestTimeInSecs {
            get { return restTimeInSecs; }
            set { SetProperty(ref restTimeInSecs, value); }
        }
        private int setNumber;
        public int SetNumber {
            get { return setNumber; }
            set { SetProperty(ref setNumber, value); }
        }

        WeightUnit weightUnit;
        [global::Akavache.Sqlite3.Internal.Ignore]
        public WeightUnit WeightUnitExec {
            get {
                // Every read creates an AkavacheDB, fetches the weight units and matches
                // WeightUnitId, which defaults to 1.
                AkavacheDB AkavacheDB = new AkavacheDB();
                List<WeightUnit> WeightUnits = AkavacheDB.GetWeightUnits();
                weightUnit = WeightUnits.Where(w => w.id == WeightUnitId).SingleOrDefault();
                return weightUnit;
            }
            set { weightUnit = value; }
        }
        public int WeightUnitId { get; set; } = 1;

        double weight;
        public double Weight {
            get { return weight; }
            set {
                // Negative or unchanged values are ignored; a change raises "SetNumber" and
                // "Self", so bindings on the whole set redraw.
                if (weight != value && value >= 0) {
                    weight = value;
                    RaisePropertyChanged("SetNumber");
                    RaisePropertyChanged("Self");
                }
            }
        }

        private int amountExec;
        public int AmountExec {
            get {
                // Same inference as SetTypeId: with 0 stored, RepCount 12 gives 12 and SetTypeId
                // 1; otherwise totalTimeInMins 5 gives 5 and SetTypeId 2.
                if (amountExec == 0) {
                    if (RepCount > 0) {
                        amountExec = RepCount;
                        SetTypeId = 1;
                    } else if (totalTimeInMins > 0) {
                        SetTypeId = 2;
                        amountExec = totalTimeInMins;
                    }
                }
                // Negative values are clamped to 0 on read.
                if (amountExec < 0) {
                    amountExec = 0;
                }
                return amountExec;
            }
            set {
                // The setter stores any value, including a negative one, which the getter then
                // clamps to 0.
                amountExec = value;
                RaisePropertyChanged("AmountExec");
                RaisePropertyChanged("Self");
            }
        }
        public int RepCount { get; set; }
        public int totalTimeInMins { get; set; }

        /// <summary>
        /// The set itself, for bindings that redraw the whole set when "Self" is raised.
        /// </summary>
        [global::Akavache.Sqlite3.Internal.Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public WorkoutSetMappingBase Self => this;
    }
}
