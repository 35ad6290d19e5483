/*
 * Builds the state for a popup shown between sets of a logged workout. For a given set number it
 * takes that set from each exercise mapping, copies the previous set's weight into it, and builds
 * a next-set text that may advise raising or lowering the weight. The constructor does all of this
 * once, next to the workout log and active mappings kept by the base class.
 * SaveStartDateForWorkoutLogExerciseMapping later stamps the log and those same active mappings
 * with the current time and saves them through the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Resx;




namespace ixvaTec
{
    public class TimerPopupPageModel : BaseSetsLogPageModel
    {

        
        public ObservableCollection<WorkoutLogExerciseMapping> NextExerciseMappings { get; set; }

        /// <summary>
        /// Backing list. The getter creates an empty collection on first read, so a binding never
        /// gets null, and the setter ignores null, so that list cannot be replaced by null.
        /// </summary>
        private ObservableCollection<WorkoutLogSetMapping> completedWorkoutSetWeightLogs;
        public ObservableCollection<WorkoutLogSetMapping> CompletedWorkoutSetWeightLogs
        {
            get
            {
                if (completedWorkoutSetWeightLogs == null)
                    completedWorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>();
                return completedWorkoutSetWeightLogs;
            }
            set
            {
                if (value == null) return;
                completedWorkoutSetWeightLogs = value;
                RaisePropertyChanged(nameof(CompletedWorkoutSetWeightLogs));
            }
        }

        /// <summary>
        /// Each mapping that has the requested set overwrites this value, so the last such mapping
        /// in the input list wins.
        /// </summary>
        public WorkoutLogSetMapping NextWorkoutLogSetMapping { get; set; }
        public string WeightFormat { get; set; }
        public int SetNumber { get; set; }

        /// <summary>
        /// Holds the next-set label, the reps and the set-type name, plus any advice. It stays null
        /// when no mapping has the requested set.
        /// </summary>
        public string WeightSuggestion { get; internal set; }



        /// <summary>
        /// Nothing below runs unless the list has at least one mapping and setNumber is positive.
        /// Otherwise only WorkoutLog and the active mappings are stored, NextExerciseMappings stays
        /// null and the weight log reads as empty.
        /// </summary>
        public TimerPopupPageModel(WorkoutLog workoutLog, List<WorkoutLogExerciseMapping> workoutLogExerciseMappings, int setNumber)
        {
            WorkoutLog = workoutLog;
            ActiveWorkoutLogExerciseMappings = workoutLogExerciseMappings;

            if (workoutLogExerciseMappings?.Count > 0 && setNumber > 0)
            {
                SetNumber = setNumber;

                var weightLog = new List<WorkoutLogSetMapping>();
                

                foreach (var mapping in workoutLogExerciseMappings)
                {
                    if (SetNumber > 0)
                    {
                        // SingleOrDefault throws if a mapping holds two sets with this number, and
                        // because this call sits outside the try, that exception leaves the
                        // constructor. A mapping without the set is skipped.
                        var set = mapping.WorkoutLogSetMappings.SingleOrDefault(s => s.SetNumber == SetNumber);
                        if (set != null)
                        {
                            try
                            {
                                NextWorkoutLogSetMapping = mapping?.WorkoutLogSetMappings.FirstOrDefault(s => s.SetNumber == SetNumber);
                                WorkoutLogSetMapping previousSet = null;
                                // From set 2 on, the set's weight is overwritten with the previous
                                // set's weight, or with 0 when that set is missing. For setNumber
                                // 3, the weight of set 2 is copied.
                                if (setNumber > 1)
                                {
                                    previousSet = mapping?.WorkoutLogSetMappings.SingleOrDefault(s => s.SetNumber == SetNumber - 1);
                                    set.Weight = previousSet?.Weight ?? 0d;
                                }


                                // When previousSet is null, as for set 1, both lifted comparisons
                                // below are false, so no advice is added.
                                if (NextWorkoutLogSetMapping != null)
                                {
                                    var suggestion = AppRes.NextSet + " " + NextWorkoutLogSetMapping.AmountExec + " " + NextWorkoutLogSetMapping.SetTypeExec.name;
                                    // Fewer reps than the previous set advise more weight and more
                                    // reps advise less; equal counts add no advice. For example, 8
                                    // against 10 gives IncreaseWeight.
                                    if (NextWorkoutLogSetMapping.AmountExec < previousSet?.AmountExec)
                                    {
                                        suggestion = suggestion + " " + AppRes.IncreaseWeight;
                                    }
                                    else if (NextWorkoutLogSetMapping.AmountExec > previousSet?.AmountExec)
                                    {
                                        suggestion = suggestion + " " + AppRes.DecreaseWeight;
                                    }
                                    WeightSuggestion = suggestion;
                                }

                                else
                                {
                                    NextWorkoutLogSetMapping = CurrentWorkoutLogExerciseMapping.WorkoutLogSetMappings[0];
                                }
                            }
                            catch (Exception ex)
                            {
                                // The failure is reported together with the log, and the set is
                                // still added to the weight log below.
                                ExceptionComponent.Report(ex, "WorkoutLog", workoutLog);
                            }


                            weightLog.Add(set);
                            
                        }
                    }
                    else
                    {

                        NextWorkoutLogSetMapping = CurrentWorkoutLogExerciseMapping.WorkoutLogSetMappings[0];
                        var uncompletedMappings = mapping?.WorkoutLogSetMappings.Where(s => !s.IsCompleted).OrderBy(s => s.SetNumber).ToList();


                        weightLog.AddRange(uncompletedMappings);
                        
                    }



                }

                // Entries follow the order of the input mappings, one set per mapping that has the
                // requested number.
                CompletedWorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>(weightLog);

                string weightUnit = "";
                // A WeightUnitId of 1 selects the kilogram sign, and any other value, including 0,
                // selects pounds.
                if (WorkoutLog.WeightUnitId == 1)
                {
                    WeightFormat = weightUnit + AppRes.kgSign;
                }
                else
                {
                    WeightFormat = weightUnit + AppRes.lbsSign;
                }

                RaisePropertyChanged(nameof(WeightFormat));

                // The constructor copies the list, so later changes to the input list do not show
                // here.
                NextExerciseMappings = new ObservableCollection<WorkoutLogExerciseMapping>(workoutLogExerciseMappings);
                RaisePropertyChanged(nameof(NextExerciseMappings));
            }
        }


        

        /// <summary>
        /// Sets the log's modified time and each active mapping's DateCreated to the local
        /// DateTime.Now, then saves through SaveData(false). Now is read separately for each item,
        /// so the stamps can differ slightly. Any exception, including one from a null mapping
        /// list, is reported and returns false.
        /// </summary>
        public async Task<bool> SaveStartDateForWorkoutLogExerciseMapping()
        {
            try
            {

                WorkoutLog.DateModified = DateTime.Now;
                foreach (var exMap in ActiveWorkoutLogExerciseMappings)
                {

                    exMap.DateCreated = DateTime.Now;
                }
                return await SaveData(false);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "SaveStartDateForWorkoutLogExerciseMapping on TimerpopupPageModel", WorkoutLog);
                return false;
            }

        }


    }
}
