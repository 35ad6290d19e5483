using System;
using System.Threading.Tasks;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using myNotifications;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Fitness.Shared.Components
{
    /// <summary>
    /// Toasts, workout reminders and the rate-us state kept under the "RatingModal" key.
    /// </summary>
    public static class NotificationComponent
    {
        const string LastNotificationIdKey = "LastNotificationId";

        /// <summary>
        /// A phone without a screen shows a toast as a line on standard error; length and colour
        /// change nothing there.
        /// </summary>
        public static void ShowToast(string message, bool isLongToast = false, string color = null)
        {
            Console.Error.WriteLine($"[Toast] {message}");
        }

        /// <summary>
        /// Local notifications need no grant on the phone: asking succeeds when the phone can post
        /// them, and is remembered. Not asking (a switch turned off) gives false.
        /// </summary>
        public static Task<bool> GetPermission(bool request = true)
        {
            if (request)
            {
                Settings.IsPermissionNotifyRequested = true;
            }
            return Task.FromResult(request && CrossNotifications.Current != null);
        }

        /// <summary>
        /// Gives the notification an id above both the one passed in and the last one handed out,
        /// posts it (scheduled at its SendTime) and returns the id.
        /// </summary>
        public static async Task<int> SaveNotification(AkavacheDB db, Notification notification, int notificationId)
        {
            var lastId = await db.Get<int>(LastNotificationIdKey);
            notification.Id = Math.Max(notificationId, lastId) + 1;

            await CrossNotifications.Current.Send(notification);
            await db.Save(notification.Id.Value, LastNotificationIdKey);
            return notification.Id.Value;
        }

        /// <summary>
        /// The rate-us popup is due when asked for, or after 3 workouts when the user has neither
        /// rated nor declined and was not asked in the last 7 days.
        /// </summary>
        public static async Task<bool> CheckRating(int workoutCount, bool showRateUs)
        {
            if (showRateUs)
                return true;

            using (var db = new AkavacheDB())
            {
                var rating = await db.Get<RatingModal>(nameof(RatingModal)) ?? new RatingModal { FirstSession = DateTime.Now };
                if (rating.HasUserRated || rating.Nothanks || workoutCount < 3)
                    return false;

                if (rating.LastPrompt.HasValue && (DateTime.Now - rating.LastPrompt.Value).TotalDays < 7)
                    return false;

                rating.LastPrompt = DateTime.Now;
                await db.Save(rating, nameof(RatingModal));
                return true;
            }
        }

        /// <summary>
        /// Records the answer to the rate-us or feedback popup. Written feedback is also sent, with
        /// the user's token when signed in.
        /// </summary>
        public static async Task UpdateRatingModal(int records, double? visitedRate = null, string feedback = null, bool? hasRate = null,
            string email = null, bool? hasSkipedModal = null, bool? remindMeLater = null, string firebaseToken = null)
        {
            bool hasFeedback = !string.IsNullOrWhiteSpace(feedback);
            using (var db = new AkavacheDB())
            {
                var rating = await db.Get<RatingModal>(nameof(RatingModal)) ?? new RatingModal { FirstSession = DateTime.Now };
                rating.session_count += records;
                rating.LastPrompt = DateTime.Now;
                rating.Rating = visitedRate ?? rating.Rating;
                rating.HasUserRated = hasRate ?? rating.HasUserRated;
                rating.Nothanks = hasSkipedModal ?? rating.Nothanks;
                rating.RemindMeLater = remindMeLater ?? rating.RemindMeLater;
                if (hasFeedback)
                {
                    rating.ReturnedFeedback = true;
                    rating.FeedbackTime = DateTime.Now;
                }
                await db.Save(rating, nameof(RatingModal));
            }

            if (!hasFeedback)
                return;

            var item = new Feedback { Text = feedback, Email = email, Rating = (int?)visitedRate, Version = AppInfo.VersionString, OS = DeviceInfo.Platform.ToString() + "-" + DeviceInfo.VersionString, DeviceType = DeviceInfo.Manufacturer + "-" + DeviceInfo.Model };
            var api = DependencyService.Get<IApiMaster>();
            if (firebaseToken != null)
                await api.PostDataAsync("NewFeedback", item, authType: "Bearer", accessToken: firebaseToken);
            else
                await api.PostDataAsync("NewFeedback", item);
        }
    }
}
