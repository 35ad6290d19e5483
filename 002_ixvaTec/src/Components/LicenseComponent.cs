/*
 * Decides whether a user on the free version without a subscription may open a given page or
 * feature, returning true to allow and false to block. Users who have paid or subscribed always
 * get true, and no check is made. For free users, the page type picks the rule. Some pages compare
 * the caller's count with a fixed limit, some count stored workout logs, program logs or local
 * workouts, and a few are always allowed or always blocked.
 */
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using ixvaTec.Database;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ixvaTec.Components
{
    public class LicenseComponent
    {
        /// <summary>
        /// count is read only for Exercises, CreateEditWorkout and FeaturePopup, and other page
        /// types ignore it. A type that matches no listed case falls to the default branch and is
        /// allowed.
        /// </summary>
        public static async Task<bool> CheckIfTrialAndReturnMessage(int count = 0, PageType.pagename type = default)
        {
            var success = true;
            // Limits apply only when both flags hold. A non-free version or an active subscription
            // skips the switch and keeps success true.
            if (Settings.IsFreeVersion && !Settings.IsSubscribed)
            {
                switch (type)
                {
                    case PageType.pagename.CreateEditSelectProgram:
                    case PageType.pagename.CreateEditSelectWorkout:
                    case PageType.pagename.CreateEditSelectSuperset:
                    case PageType.pagename.CreateEditSelectExercise:
                    case PageType.pagename.ExerciseStatsView:
                    case PageType.pagename.WorkoutExerciseDetail:
                        //default yes, no allowed
                        var db1 = new AkavacheDB();
                        // Null entries are not counted. With 4 logs the user is allowed, and with
                        // 5 or more they are blocked.
                        var WorkoutLogCount = (await db1.GetAll<WorkoutLog>()).Count(e => e != null);
                        success = WorkoutLogCount > 4 ? false : true;
                        break;
                    case PageType.pagename.WorkoutTimer:
                        success = true;
                        break;
                    case PageType.pagename.Exercises:
                        // Counts 0 to 9 are allowed, so a count of 10 blocks.
                        success = (count <= 9) ? true : false;
                        break;
                    case PageType.pagename.CreateEditWorkout:
                        //default yes, no allowed                        
                        success = (count <= 2) ? true : false;
                        break;
                    case PageType.pagename.PreProgramDetail:
                        //default yes, no allowed                        
                        var db2 = new AkavacheDB();
                        // This uses the same threshold as the workout logs above, applied to
                        // stored program logs: 5 or more blocks.
                        var ProgramLogCount = (await db2.GetAll<ProgramLog>()).Count(e => e != null);
                        success = ProgramLogCount > 4 ? false : true;
                        break;
                    case PageType.pagename.HistoricExercisesListName:
                        //default yes, no allowed                        
                        var db3 = new ixvaTecDB(false);
                        var programs = await db3.GetAllLocalWorkouts();
                        // A null list counts as allowed. A list of 5 or more local workouts
                        // blocks.
                        if (programs != null && programs.Count > 4)
                            success = false;
                        else
                            success = true;
                        break;
                    case PageType.pagename.FeaturePopup:
                        //default yes
                        success = (count <= 4) ? true : false;
                        break;
                    case PageType.pagename.HistoricExercisesList:
                        // Free users are always blocked here, whatever the count.
                        success = false;
                        break;
                    case PageType.pagename.CalculatorViewTemplate:
                        success = false;
                        break;
                    // Any page type not listed above is allowed.
                    default:
                        success = true;
                        break;
                }
            }
            return success;
        }
    }
}
