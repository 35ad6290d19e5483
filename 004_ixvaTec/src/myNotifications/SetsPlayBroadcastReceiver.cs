/*
 * Four Android broadcast receivers link alarm and system broadcasts to the workout schedule store
 * and the cross-platform notification service. One forwards an intent's action over
 * MessagingCenter. One records a snooze against the schedule named by the intent's notification
 * id. One loads that schedule with its workout and posts a notification. The last runs after
 * device boot and sends notifications again for every active schedule, and each failure is passed
 * to Report with the intent or schedule.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Fitness.Shared.Components;
using ixvaTec.Database;
using Xamarin.Forms;

namespace myNotifications
{

	[BroadcastReceiver(Enabled = true, Label = "SetsPlay Broadcast Receiver")]
	public class SetsPlayBroadcastReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			try
			{
				// When the intent is null, nothing is sent; otherwise subscribers to "UpdateLog"
				// receive the intent's action string.
				if (intent != null)
				{
					MessagingCenter.Send<object, string>(this, "UpdateLog", intent.Action);
				}
			}
			catch (Exception ex) { ex.Report("intent:", intent); }
		}
	}

    [BroadcastReceiver(Enabled = true, Label = "Action Broadcast Receiver")]
    public class ActionBroadcastReceiver : BroadcastReceiver
    {
        public override async void OnReceive(Context context, Intent intent)
        {
            try
            {
                if (intent != null)
                {
                    // Because OnReceive is async void, control returns to Android at this await
                    // while the update finishes later; errors from the awaited call still reach
                    // the catch below.
                    await ixvaTec.Components.ScheduleComponent.UpdateSchedule(myNotifications.Helpers.NotificationId(intent), Fitness.Shared.Resx.AppRes.Snoozed);
				}
			}
			catch (Exception ex) { ex.Report("intent:", intent); }
        }
    }

    [BroadcastReceiver(Enabled = true, Label = "Notifications Broadcast Receiver")]
    public class AlarmBroadcastReceiver : BroadcastReceiver
    {
        public override async void OnReceive(Context context, Intent intent)
        {
            try
            {
                int notificationId = myNotifications.Helpers.NotificationId(intent);
                Fitness.Shared.Database.Model.WorkoutSchedule schedule = null;

                // Each broadcast opens its own ixvaTecDB, and it is disposed once the lookup ends,
                // before the notification is built.
                using (var db = new ixvaTecDB(false))
                {
                    try
                    {
					    schedule = await db.Get<Fitness.Shared.Database.Model.WorkoutSchedule>(notificationId.ToString(), true);
                        // The workout is loaded only when the stored schedule lacks one. Custom
                        // workouts are found by WorkoutKey and all others by workoutid.
                        if (schedule?.workout == null)
                        {
                            if (schedule.isCustomWorkout)
                            {
                                schedule.workout = await db.GetWorkoutByKey(schedule.WorkoutKey);
						    }
                            else
                            {
                                schedule.workout = await db.GetWorkoutByIdAsync(schedule.workoutid);
						    }
					    }
                    }
                    catch (Exception ex) { ex.Report("schedule", schedule); }
				}

                // When no workout could be resolved, no notification is posted.
                if (schedule?.workout == null)
                    return;

                // Date and When are left null. ImageBig falls back to "icon.png" when the workout
                // has no image URL. The "workout" metadata holds the Key for editable workouts and
                // the numeric id for read-only ones, and "istemplate" is "1" for read-only
                // workouts.
                var notification = new Notification
                {
                    Id = notificationId,
                    Date = null,
                    When = null,
                    Message = schedule.notes,
                    Title = Fitness.Shared.Resx.AppRes.WorkoutDayNotify,
                    Vibrate = true,
                    ImageBig = schedule.workout.imageurl ?? "icon.png",
                    Metadata = new System.Collections.Generic.Dictionary<string, string> { { "workout", schedule.workout == null ? "0" : (!schedule.workout.IsReadOnly ? ((Fitness.Shared.Database.Model.BaseDynamic)schedule.workout).Key : ((Fitness.Shared.Database.Model.BaseDynamic)schedule.workout).id.ToString()) }, { "istemplate", schedule.workout == null || schedule.workout.IsReadOnly ? "1" : "0" } }
                };
                await CrossNotifications.Current.Send(notification);
            }
			catch (Exception ex) { ex.Report("intent:", intent); }
        }
    }

    [BroadcastReceiver(Enabled = true, Name = "ixvatec.ixvatec.myNotifications.AlarmBootBroadcastReceiver")]
    [IntentFilter(new[] { Android.Content.Intent.ActionBootCompleted })]
    public class AlarmBootBroadcastReceiver : BroadcastReceiver
	{
        public override async void OnReceive(Context context, Intent intent)
        {
            // This is the fallback id for any schedule whose NotificationId is null, so all such
            // schedules are sent with id 0.
            int notificationId = 0;
            using (var db = new ixvaTecDB(false))
            {
                try
                {
					// The connection stays open for the whole loop, because each schedule's
					// workout is fetched through it.
					var schedules = await db.GetAllActiveWorkoutSchedules();
					if (schedules != null)
                    {
						foreach (var schedule in schedules)
                        {
							if (!schedule.isCustomWorkout)
							{
								schedule.workout = await db.GetWorkoutByIdAsync(schedule.workoutid);
							}
							else
							{
								schedule.workout = await db.GetWorkoutByKey(schedule.WorkoutKey);
							}
							// The message is built from the week, the day and at most the first 10
							// characters of the workout name. For example, week 2, day 3 and "Full
							// Body Blast" give the localized labels with "2", "3" and "Full Body
							// ". A missing workout or name leaves the tail empty.
							var message = $"{Fitness.Shared.Resx.AppRes.Week} {schedule.WeekNo} {Fitness.Shared.Resx.AppRes.Day} {schedule.DayNo} {new string((schedule.workout?.name ?? string.Empty).Take(10).ToArray())}";
							// Unlike AlarmBroadcastReceiver, Date is set from StartTime here, and
							// ImageBig stays null when there is no image URL.
							var notification = new Notification
							{
								Id = schedule.NotificationId ?? notificationId,
								Date = schedule.StartTime.DateTime,
								Message = message,
								Title = Fitness.Shared.Resx.AppRes.WorkoutDayNotify,
								Vibrate = true,
								ImageBig = schedule.workout?.imageurl,
								
								Metadata =  new System.Collections.Generic.Dictionary<string, string> { { "workout", schedule.workout == null ? "0" : (!schedule.workout.IsReadOnly ? ((Fitness.Shared.Database.Model.BaseDynamic)schedule.workout).Key : ((Fitness.Shared.Database.Model.BaseDynamic)schedule.workout).id.ToString()) }, { "istemplate", schedule.workout == null || schedule.workout.IsReadOnly ? "1" : "0" } }
							};
                            // Set again under the schedule's own id, which AlarmBroadcastReceiver looks the schedule up by.
                            await CrossNotifications.Current.Send(notification);
						}
                    }
                }
			    catch (Exception ex) { ex.Report("intent:", intent); }
            }
        }
    }
}
