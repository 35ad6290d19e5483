/*
 * Builds an unsaved Workout from wizard choices and an ordered list of exercises. The category
 * names give the workout's name, and that name plus a timestamp gives its key. Totals, level and
 * gender are copied from the wizard modal. Each exercise becomes one mapping holding its own set
 * rows. Any exception is reported together with the wizard modal, and null is returned.
 */
using System;
using System.Collections.Generic;
using ixvaTec.Database.Akavache;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;

namespace ixvaTec.Components
{
    public class WorkoutComponent
    {
        public Workout CreateWorkout(WizardModal wizardModal, DateTime workoutDate, List<Exercise> exercises, int locationTypeId = 0, int predefinedSetCount = 3)
        {
            try
            {
                // The timestamp is precise to the second, so two workouts with the same categories
                // in the same second get equal keys.
                string StrworkoutDate = workoutDate.ToString("yyyy-MM-dd HH:mm:ss");
                string Key = null;
                // Category names are joined in order with "_", so "Chest" then "Back" gives
                // "Chest_Back". With no categories, Key stays null and the workout key begins with
                // "_".
                foreach (ExerciseCategory workoutCategory in wizardModal.ExerciseCategories)
                {
                    if (Key == null)
                        Key = workoutCategory.name;
                    else
                        Key = Key + "_" + workoutCategory.name;
                }

                string workoutkey = Key + "_" + StrworkoutDate;
                
                Workout workout = new Workout();
                {
                    workout.Key = workoutkey;
                    workout.DateCreated = workoutDate;
                    workout.deleted = false;
                    workout.IsReadOnly = false;
                    workout.name = Key;
                    workout.LevelId = wizardModal.Level.id;
                    workout.totalCardioTime = wizardModal.TotalCardioTime;
                    workout.totalExercises = wizardModal.TotalExercises;
                    workout.totalSets = wizardModal.TotalSets;
                    workout.totalTime = wizardModal.TimeInMins;
                    workout.GenderId = wizardModal.GenderId;
                    // The owner is read from Settings at call time, not taken from the wizard
                    // modal.
                    workout.UserId = Settings.UserAuthId;
                    workout.LocationTypeId = locationTypeId;
                    workout.DateModified = DateTime.Now;
                }

                List<WorkoutExerciseMapping> workoutExerciseMappings = new List<WorkoutExerciseMapping>();

                // A null list throws here and is reported through the catch. An empty list leaves
                // the workout with an empty mapping list.
                if (exercises.Count > 0)
                {
                    int i = 0;
                    foreach (Exercise exercise in exercises)
                    {
                        // DisplayOrder is 1-based and follows the order of the list.
                        i++;
                        WorkoutExerciseMapping workoutExerciseMapping = new WorkoutExerciseMapping();
                        {
                            workoutExerciseMapping.deleted = false;
                            workoutExerciseMapping.DisplayOrder = i;
                            workoutExerciseMapping.Exerciseid = exercise.id;
                            workoutExerciseMapping.IsSuperSet = false;
                            // SetCount starts at 3 and is replaced by the number of set rows
                            // built below.
                            workoutExerciseMapping.SetCount = 3;
                        }

                        List<WorkoutSetMapping> workoutSetMappings = new List<WorkoutSetMapping>();

                        int loopCount;
                        // A category-70 exercise gets a single set only when the list has more
                        // than one exercise. For example, with four exercises, one in category 70,
                        // and predefinedSetCount 3, that exercise gets one set and the others get
                        // three each.
                        if (exercise.ExerciseCategoryid == 70 && exercises.Count > 1)
                        {
                            loopCount = 1;
                        }
                        else
                        {
                            loopCount = predefinedSetCount;
                        }

                        // A predefinedSetCount of zero or less builds no sets, so SetCount ends up
                        // 0.
                        for (int j = 1; j <= loopCount; j++)
                        {
                            int sType = exercise.ExerciseCategoryid == 70 ? 2 : 1;
                            // Category-70 sets are type 2, with AmountExec set to the wizard's
                            // total cardio time. Other sets are type 1, with 15 when Goal is
                            // exactly "LoseFat" and 8 otherwise. Weight always starts at 0.
                            WorkoutSetMapping workoutSetMapping = new WorkoutSetMapping()
                            {
                                AmountExec = exercise.ExerciseCategoryid == 70 ? wizardModal.TotalCardioTime : (wizardModal.Goal == "LoseFat" ? 15 : 8),
                                SetTypeId = sType,
                                SetNumber = j,
                                Weight = 0,
                            };

                            workoutSetMappings.Add(workoutSetMapping);
                        }

                        workoutExerciseMapping.SetCount = workoutSetMappings.Count;
                        workoutExerciseMapping.WorkoutSetMappings = workoutSetMappings;
                        workoutExerciseMappings.Add(workoutExerciseMapping);
                    }
                }

                workout.workoutExerciseMappings = workoutExerciseMappings;

                return workout;
            }
            catch (Exception e) { e.Report("WizardModal", wizardModal, Severity.error); return null; }
        }
    }
}
