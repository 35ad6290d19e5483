/*
 * Moves a stored workout schedule to start one hour from now, saves it, and sends its local
 * notification again. Pending notifications with the id are cancelled first. The schedule is then
 * loaded from the local database using the id's string form, so the notification id also serves as
 * the schedule's key. Errors while loading or sending are reported and do not propagate.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using myNotifications;
using ixvaTec.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Fitness.Shared.Resx;

namespace ixvaTec.Components
{
    public static class ScheduleComponent
    {
        /// <summary>
        /// Returns false for an id of zero or less, a missing schedule or a failed save. Otherwise
        /// it returns true, even when sending the notification fails.
        /// </summary>
        public static async Task<bool> UpdateSchedule(int notificationId, string message = null)
        {
            WorkoutSchedule schedule = null;
            if (notificationId > 0)
            {
                // The existing notification is cancelled first so that the old reminder does not
                // fire alongside the rescheduled one.
                CrossNotifications.Current.Cancel(notificationId, removeAll: true); //remove all
                using (var dB = new ixvaTecDB(downloadRemoteContent: false))
                {
                    try
                    {
                        schedule = await dB.Get<WorkoutSchedule>(notificationId.ToString());
                        if (schedule == null) return false;
                        // For example, a call at 14:00 sets the start to 15:00 and the end to
                        // 16:00.
                        schedule.StartTime = DateTimeOffset.Now.AddHours(1);
                        schedule.EndTime = schedule.StartTime.AddHours(1);
                        //also save here
                        var saved = await dB.Save(schedule, schedule.Key);
                        if (saved)
                        {
                            if (message != null) NotificationComponent.ShowToast(message, false);
                        }
                        else return false;
                        // The workout is loaded only when it is not already attached. Built-in
                        // workouts are looked up by numeric id and custom ones by key.
                        if (schedule.workout == null)
                        {
                            schedule.workout = !schedule.isCustomWorkout ? await dB.GetWorkoutByIdAsync(schedule.workoutid) : await dB.GetWorkoutByKey(schedule.WorkoutKey);
                        }
                    }
                    catch (Exception ex)
                    {
                        // After a reported error, execution carries on to the notification step,
                        // which has its own handler.
                        ExceptionComponent.Report<object>(ex);
                    }
                }
            }
            else return false;
            //notification
            try
            {
                // The metadata tells the tap handler which workout to open. A read-only workout
                // passes its numeric id with istemplate "1", and a custom workout passes its Key
                // with "0". With no workout, the id is "0" and istemplate is "1".
                var n = new Notification()
                {
                    Id = notificationId,
                    Date = schedule.StartTime.DateTime,
                    Message = schedule.notes,
                    Title = AppRes.WorkoutDayNotify,
                    Vibrate = true,
                    ImageBig = (schedule.workout?.imageurl ?? "icon.png"),
                    Metadata = new Dictionary<string, string>
                    {
                        { "workout", (schedule.workout !=null && schedule.workout.IsReadOnly) ? schedule.workout.id.ToString() : (schedule.workout !=null ? schedule.workout.Key:("0")) },
                        { "istemplate", (schedule.workout == null || schedule.workout.IsReadOnly) ? "1" : "0" }
                    }
                };
                await CrossNotifications.Current.Send(n);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<object>(ex);
            }
            return true;
        }
    }
}
