/*
 * Runs an Android foreground service that keeps an ongoing progress notification for a workout set
 * or rest timer, with buttons that send "deleteset", "addset", "donerest" or "30secs" to
 * SetsPlayBroadcastReceiver. Callers use the IForegroundService members. Start serializes a
 * Notification into an intent extra and starts the service, and OnStartCommand reads it into
 * InitialNotification and moves the service to the foreground. Update rebuilds and reposts the
 * notification only while App.IsForegroundServiceRunning is set, and Cancel sends a STOP_SERVICE
 * intent. That static flag is the shared state: CreateForegroundService sets it, and STOP and
 * OnDestroy clear it.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using Fitness.Shared.Components;
using Fitness.Shared.Runtime;
using myNotifications;
using ixvaTec.Droid.Shared;
using Newtonsoft.Json;
using Xamarin.Essentials;
using IntentFilter = Android.Content.IntentFilter;
using Notification = myNotifications.Notification;

[assembly: Xamarin.Forms.Dependency(typeof(myServices.SetsPlayService))]

namespace myServices
{
	[Service]
	[Preserve(AllMembers = true)]
	public class SetsPlayService : Service, IForegroundService
	{
		/// <summary>
		/// StartForeground, every Notify and the cancel in OnDestroy all use this one id, so each
		/// update replaces the single ongoing notification.
		/// </summary>
		const int SERVICE_RUNNING_NOTIFICATION_ID = 1234;
		static readonly string TAG = typeof(SetsPlayService).FullName;

		/// <summary>
		/// Each instance copies this into ChannelId when it is constructed, so changing it affects
		/// only instances created afterwards.
		/// </summary>
		public static string DefaultChannelId { get; set; } = "setsplayId";

		public override void OnCreate()
		{
			base.OnCreate();
		}

		[return: Android.Runtime.GeneratedEnum]
		public override StartCommandResult OnStartCommand(Intent intent, [Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId)
		{
			try
			{
				const string logTitle = nameof(OnStartCommand);
				EventComponent.TrackEvent(logTitle, new Dictionary<string, string> { { "action", "ixvaTec.action.START_SERVICE" }, { "IsForegroundServiceRunning", ixvaTec.App.IsForegroundServiceRunning.ToString() } });
				// The extra is optional. When it is absent, InitialNotification keeps the value
				// from an earlier start on this instance, and CreateForegroundService reuses it.
				var notificationJson = intent.GetStringExtra("notification");
				if (notificationJson != null)
					InitialNotification = JsonConvert.DeserializeObject<Notification>(notificationJson);

				// A START while the flag is already set only logs, so a repeated Start does not
				// call StartForeground again. Any action other than START or STOP takes the
				// foreground path without checking the flag.
				if (intent.Action.Equals("ixvaTec.action.START_SERVICE"))
				{
					if (ixvaTec.App.IsForegroundServiceRunning)
					{
						Log.Info(TAG, "OnStartCommand: The service is already running.");
					}
					else
					{
						CreateForegroundService();
					}
				}
				else if (intent.Action.Equals("ixvaTec.action.STOP_SERVICE"))
				{
					ixvaTec.App.IsForegroundServiceRunning = false;
					// Below Android N the bool overload is used; true removes the notification,
					// like StopForegroundFlags.Remove on newer versions.
					if (Build.VERSION.SdkInt < BuildVersionCodes.N)
					{
						this.StopForeground(true);
					}
					else
					{
						this.StopForeground(StopForegroundFlags.Remove);
					}

					this.StopSelf();
				}
				else
				{
					CreateForegroundService();
				}
			}
			catch (Exception ex)
			{
				// The exception is reported along with the flag, and execution still reaches the
				// Sticky return.
				ExceptionComponent.Report(ex, "isStarted", ixvaTec.App.IsForegroundServiceRunning);
			}


			// Sticky asks the system to recreate the service after it is killed.
			return StartCommandResult.Sticky;
		}

		/// <summary>
		/// Cancels both the pending intent that Helpers builds for this id and any posted
		/// notification with the same id.
		/// </summary>
		protected virtual void CancelInternal(int notificationId)
		{
			PendingIntent pendingIntent = Helpers.GetNotificationPendingIntent(notificationId);
			pendingIntent.Cancel();
			NotificationManagerCompat.From(CurrentContext).Cancel(notificationId);
		}


		/// <summary>
		/// Returning null makes the service start-only, so clients cannot bind to it.
		/// </summary>
		public override IBinder OnBind(Intent intent)
		{
			return null;
		}


		public override void OnDestroy()
		{
			// Clearing the flag here lets a later START go through CreateForegroundService again.
			var manager = (NotificationManager)GetSystemService(NotificationService);
			manager.Cancel(SERVICE_RUNNING_NOTIFICATION_ID);
			ixvaTec.App.IsForegroundServiceRunning = false;
			base.OnDestroy();
		}

		void CreateForegroundService()
		{
			Log.Info(TAG, "OnStartCommand: The service is starting.");

			// GetNotifiation posts the notification itself and returns null if there is no
			// InitialNotification or if building fails.
			Android.App.Notification androidNotification = GetNotifiation(InitialNotification);

			StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, androidNotification);
			ixvaTec.App.IsForegroundServiceRunning = true;
			ixvaTec.Droid.Services.ServiceHelper.StartNotificationMode(false);
		}

		/// <summary>
		/// Builds two notifications from the same data, a plain public version and a full ongoing
		/// one that embeds it through SetPublicVersion. It posts the full one and returns it. A
		/// null argument falls back to InitialNotification.
		/// </summary>
		Android.App.Notification GetNotifiation(Notification notification)
		{
			try
			{
				if (notification == null)
					notification = InitialNotification;

				if (notification == null)
					return null;
				var builder = new NotificationCompat.Builder(CurrentContext, DefaultChannelId)
					.SetContentTitle(notification.Title)
					.SetContentText(notification.Message)
					.SetAutoCancel(false)
					.SetSmallIcon(AppIconResourceId)
					.SetCategory(Android.App.Notification.CategoryProgress);

				// Both values are needed for a bar. Progress is TotalSecs minus CurrentSecs, so
				// TotalSecs 90 and CurrentSecs 30 give 60 of 90.
				if (notification.TotalSecs.HasValue && notification.CurrentSecs.HasValue)
				{
					builder.SetProgress(notification.TotalSecs.Value, notification.TotalSecs.Value - notification.CurrentSecs.Value, false);
				}

				GetActionButtons(notification, builder);

				Android.App.Notification androidNotification = null;
				var bigTextStyle = new NotificationCompat.BigTextStyle();
				bigTextStyle.BigText(notification.Message);
				// The full version adds SetInfo to the title and is ongoing, so the user cannot
				// swipe it away. It uses high priority and BigTextStyle for long messages, and
				// gets the same bar and buttons as the public version.
				var builder2 = new NotificationCompat.Builder(CurrentContext, DefaultChannelId)
					.SetAutoCancel(false)
					.SetContentTitle(notification.Title + " " + notification.SetInfo)
					.SetContentText(notification.Message)
					.SetStyle(bigTextStyle)
					.SetSmallIcon(AppIconResourceId)
					.SetPriority(NotificationCompat.PriorityHigh)
					.SetVisibility(NotificationCompat.VisibilityPublic)
					.SetShowWhen(false)
					.SetOngoing(true)
					.SetPublicVersion(builder.Build())
					.SetCategory(Android.App.Notification.CategoryProgress);

				if (notification.TotalSecs.HasValue && notification.CurrentSecs.HasValue)
				{
					builder2.SetProgress(notification.TotalSecs.Value, notification.TotalSecs.Value - notification.CurrentSecs.Value, false);
				}

				GetActionButtons(notification, builder2);

				var intent = GetLaunchPendingIntent();
				builder2.SetContentIntent(intent);
				// OnlyAlertOnce stops frequent Update reposts from sounding or vibrating again
				// while the notification is still shown.
				builder2.SetOnlyAlertOnce(true);
				if ((int)Build.VERSION.SdkInt >= 21)
				{
					builder2.SetVisibility(NotificationCompat.VisibilityPublic);
				}
				if (notification.Vibrate)
				{
					// The pattern is a 500 ms wait followed by 500 ms of vibration.
					builder2.SetVibrate(new long[] { 500, 500 });
				}
				if (notification.Sound != null)
				{
					if (!notification.Sound.Contains("://"))
					{
						notification.Sound = ContentResolver.SchemeAndroidResource + "://" + Android.App.Application.Context.PackageName + "/raw/" + notification.Sound;
					}
					Android.Net.Uri sound = Android.Net.Uri.Parse(notification.Sound);
					builder2.SetSound(sound);
				}
				// From API 26 a channel is required. The one named by ChannelId is created once
				// with maximum importance if it is missing, and on these versions the channel, not
				// the builder, governs importance and sound.
				if ((int)Build.VERSION.SdkInt >= 26)
				{
					string SetsPlayChannelId = ChannelId;
					NotificationManager manager = NotificationManager.FromContext(CurrentContext);
					NotificationChannel setsPlayChanel = manager.GetNotificationChannel(SetsPlayChannelId);
					if (setsPlayChanel == null)
					{
						const string defaultChannelName = "Channel";
						const string defChannelDesc = "";
						var channel = new NotificationChannel(SetsPlayChannelId, defaultChannelName, NotificationImportance.Max);
						if (!string.IsNullOrWhiteSpace(defChannelDesc))
						{
							channel.Description = defChannelDesc;
						}
						manager.CreateNotificationChannel(channel);
					}
					builder2.SetChannelId(SetsPlayChannelId);

					androidNotification = builder2.Build();
					manager.Notify(SERVICE_RUNNING_NOTIFICATION_ID, androidNotification);
				}
				else
				{
					// Older versions post through the compat manager using the application
					// context.
					NotificationManagerCompat manager = NotificationManagerCompat.From(Android.App.Application.Context);
					androidNotification = builder2.Build();
					manager.Notify(SERVICE_RUNNING_NOTIFICATION_ID, androidNotification);
				}
				return androidNotification;
			}
			catch (Exception ex)
			{
				// Failures are reported and return null, so the exception never reaches callers.
				ExceptionComponent.Report(ex, "notification", notification);
				return null;
			}
		}



		/// <summary>
		/// Adds buttons only when TotalSecs is set. Done is always added; a paused notification
		/// gets a 30-second button, otherwise add-set and delete-set. Every pending intent targets
		/// SetsPlayBroadcastReceiver with request code 1 and carries its action string.
		/// </summary>
		static void GetActionButtons(Notification notification, NotificationCompat.Builder builder)
		{

			try
			{
				if (notification.TotalSecs == null) return;

				var deletePendingIntent = Helpers.ToPendingIntent<SetsPlayBroadcastReceiver>(notification, 1, PendingIntentFlags.UpdateCurrent, "deleteset");
				var addPendingIntent = Helpers.ToPendingIntent<SetsPlayBroadcastReceiver>(notification, 1, PendingIntentFlags.UpdateCurrent, "addset");
				var donePendingIntent = Helpers.ToPendingIntent<SetsPlayBroadcastReceiver>(notification, 1, PendingIntentFlags.UpdateCurrent, "donerest");
				builder.AddAction(Resource.Drawable.done, Fitness.Shared.Resx.AppRes.Done, donePendingIntent);
				if (notification.IsPause)
				{
					var sec30PendingIntent = Helpers.ToPendingIntent<SetsPlayBroadcastReceiver>(notification, 1, PendingIntentFlags.UpdateCurrent, "30secs");
					builder.AddAction(Resource.Drawable.sec30, "30" + Fitness.Shared.Resx.AppRes.secSign, sec30PendingIntent);
				}
				else
				{
					builder.AddAction(Resource.Drawable.plus, Fitness.Shared.Resx.AppRes.New + " " + Fitness.Shared.Resx.AppRes.Set, addPendingIntent);
					builder.AddAction(Resource.Drawable.minus, Fitness.Shared.Resx.AppRes.Delete + " " + Fitness.Shared.Resx.AppRes.Set, deletePendingIntent);
				}

			}
			catch (Exception ex)
			{
				ExceptionComponent.Report(ex, "notification", notification);
			}
		}
		private static PendingIntent GetLaunchPendingIntent()
		{
			// SetPackage(null) clears the package restriction. MAIN and LAUNCHER with NewTask let
			// the intent start the launcher activity from outside an activity.
			var launchIntent = Android.App.Application.Context.PackageManager
				.GetLaunchIntentForPackage(Android.App.Application.Context.PackageName)
				.SetPackage(null);
			launchIntent.SetAction(Intent.ActionMain);
			launchIntent.AddCategory(Intent.CategoryLauncher);
			launchIntent.AddFlags(ActivityFlags.NewTask);

			// While the service runs the existing pending intent is updated; otherwise it is
			// cancelled and recreated. Immutable is added because Android 12 and later require
			// pending intents to declare mutability.
			var pendingIntentFlags = ixvaTec.App.IsForegroundServiceRunning ? PendingIntentFlags.UpdateCurrent : PendingIntentFlags.CancelCurrent;
			pendingIntentFlags |= PendingIntentFlags.Immutable;
			PendingIntent pendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, 0, launchIntent, pendingIntentFlags);

			return pendingIntent;
		}
		private Intent GetStopIntent()
		{
			// The intent targets this same service class, so StartSetPlayService delivers
			// STOP_SERVICE to OnStartCommand.
			var stopIntent = new Intent(CurrentContext, GetType());
			stopIntent.SetAction("ixvaTec.action.STOP_SERVICE");
			return stopIntent;
		}

		/// <summary>
		/// Reuses the launch pending intent from GetLaunchPendingIntent. Failures are reported and
		/// give null.
		/// </summary>
		private NotificationCompat.Action BuildStopServiceActionV4()
		{
			try
			{
				var pendingIntent = GetLaunchPendingIntent();
				var builder = new NotificationCompat.Action.Builder(Android.Resource.Drawable.IcMediaPause,
					Fitness.Shared.Resx.AppRes.Stop,
					pendingIntent);
				return builder.Build();
			}
			catch (Exception ex)
			{
				ExceptionComponent.Report<object>(ex);
				return null;
			}
		}

		private void StartSetPlayService(Intent startServiceIntent)
		{
			// From Android O a service started from the background must use StartForegroundService
			// and then call StartForeground soon after; older versions use StartService.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
			{
				CurrentContext.StartForegroundService(startServiceIntent);
			}
			else
			{
				CurrentContext.StartService(startServiceIntent);
			}
		}


		#region IForegroundService

		/// <summary>
		/// Returns false only if building or sending the intent throws. True means the intent was
		/// sent, not that the service reached the foreground.
		/// </summary>
		public bool Start(Notification notification)
		{
			try
			{
				var startServiceIntent = new Intent(CurrentContext, typeof(SetsPlayService));
				startServiceIntent.SetAction("ixvaTec.action.START_SERVICE");
				// The notification travels as JSON in the "notification" extra, which
				// OnStartCommand reads back.
				var notificationJson = JsonConvert.SerializeObject(notification);
				startServiceIntent.PutExtra("notification", notificationJson);
				StartSetPlayService(startServiceIntent);

			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		public bool Update(Notification notification)
		{
			try
			{
				// When the flag is clear nothing is posted, and true is still returned.
				if (ixvaTec.App.IsForegroundServiceRunning)
					GetNotifiation(notification);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		public bool Cancel()
		{
			try
			{
				// Stopping goes through a start request carrying STOP_SERVICE, so OnStartCommand
				// clears the flag, leaves the foreground and calls StopSelf.
				var startServiceIntent = GetStopIntent();
				StartSetPlayService(startServiceIntent);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		#endregion

		public string ChannelId { get; set; } = DefaultChannelId;

		public Notification InitialNotification { get; set; }

		/// <summary>
		/// Uses the current activity and falls back to the application context when no activity is
		/// current.
		/// </summary>
		private Context CurrentContext => Platform.CurrentActivity ?? Platform.AppContext;

		static public int AppIconResourceId { get; set; }

		/// <summary>
		/// Looks up the small icon by drawable name once per process. GetIdentifier returns 0 if
		/// that drawable is absent.
		/// </summary>
		static SetsPlayService()
		{
			AppIconResourceId = Android.App.Application.Context.Resources.GetIdentifier("ic_stat_onesignal_default", "drawable", Android.App.Application.Context.PackageName);
		}

	}
}
