/*
 * Base for program screens: Init keeps a passed Program, which the Kanban command and the rest-day
 * builders read. Custom programs open the Kanban view on its default page; others pair it with
 * ProgramPlanPage. TrackWorkout checks the trial licence first. If the check passes, it loads the
 * workout by key for custom workouts or by id otherwise, and shows a settings popup carrying the
 * program log and schedule keys. If the check fails, it opens the buy-pro page modally.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Components;
using ixvaTec.Database;
using ixvaTec.Helpers.Models;
using PopupEssentials;
using Xamarin.Forms;

namespace ixvaTec
{
    public class BaseProgramPageModel : BaseWorkoutPageModel
    {
        public System.Collections.ObjectModel.ObservableCollection<ProgramWorkoutMapping> ProgramWorkoutMappings { get; set; }
        public Program Program { get; set; }
        public int DayToEdit { get; set; }

        public Command ShowKanbanClick
        {
            get
            {
                return new Command(async () =>
                {
                    // Program is read without a null check, so Init must already have received a
                    // Program.
                    if (Program.isCustom)
                    {
                        await this.CoreMethods.PushPageModel<ProgramKanbanPageModel>(Program);
                    }
                    else
                    {
                        await this.CoreMethods.PushPageModel<ProgramKanbanPageModel, ProgramPlanPage>(Program);
                    }
                });
            }
        }

        protected async Task TrackWorkout(WorkoutKanbanModel programKanbanModel, string programLogKey = null)
        {
            if (await LicenseComponent.CheckIfTrialAndReturnMessage(0, PageType.pagename.ProgramKanbanPage))
            {
                // A new database instance is created on each call.
                ixvaTecDB db = new ixvaTecDB(false);
                Workout workout;

                if (programKanbanModel.IsCustomWorkout)
                {
                    workout = await db.GetWorkoutByKey(programKanbanModel.WorkoutKey);
                }
                else
                {
                    workout = await db.GetWorkoutByIdAsync(programKanbanModel.WorkoutId);
                }
                await PromptDialogs.PushNewPopup(new SettingsPopupPage(workout, null, false, programLogKey, programKanbanModel.WorkoutScheduleKey), _navigation);
            }
            else
            {
                await CoreMethods.PushPageModel<BuyProPageModel>(null, true);
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData is Program program)
            {
                Program = program;
            }
        }

        /// <summary>
        /// Builds a placeholder rest day for the given day and week. It has zero length, since
        /// start equals end, the rest-day icon and a workout named RestDay with no exercises, and
        /// it is linked to the current Program.
        /// </summary>
        protected WorkoutSchedule GetEmptyTempleteSchedule(int day, int weekNo, DateTimeOffset starttime)
        {
            return new WorkoutSchedule
            {
                IsRestDay = true,
                DayNo = day,
                WeekNo = weekNo,
                program = Program,
                StartTime = starttime,
                EndTime = starttime,
                ImagePath = "resource://ixvaTec.Images.Icons.restday.svg",
                workout = new Workout() { name = AppRes.RestDay, workoutExerciseMappings = new List<WorkoutExerciseMapping>() }
            };
        }

        /// <summary>
        /// Builds the same rest-day placeholder as a program mapping, without start or end times.
        /// </summary>
        protected ProgramWorkoutMapping GetEmptyTemplete(int day, int weekNo)
        {
            return new ProgramWorkoutMapping
            {
                IsRestDay = true,
                DayNo = day,
                WeekNo = weekNo,
                program = Program,
                ImagePath = "resource://ixvaTec.Images.Icons.restday.svg",
                workout = new Workout() { name = AppRes.RestDay, workoutExerciseMappings = new List<WorkoutExerciseMapping>() }
            };
        }
    }
}
