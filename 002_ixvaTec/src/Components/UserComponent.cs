/*
 * Reads and writes the user's preferences and score in the Akavache cache, and pushes changes to
 * the server in the background. Preferences are stored under "UserPreferences" and mirrored in the
 * static AkavacheDB.UserPreferences, which other components read. The score is stored under
 * "UserScore". It also checks battery optimization on Android, sends OneSignal tags on Android and
 * iOS, and derives the weight unit id from preferences.
 */
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Components;
using ixvaTec.Database.Azure;
using Com.OneSignal;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ixvaTec.Components
{
    public static class UserComponent
    {
        /// <summary>
        /// When nothing is stored or the read fails, returns a new User with countdown, auto-play
        /// of sets and speech turned on. That default is neither saved nor copied into the static,
        /// so the static keeps its earlier value.
        /// </summary>
        public static async Task<User> GetUserPreferences()
        {
            User user = null;
            try
            {
                user = await new AkavacheDB().Get<User>("UserPreferences");
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "get User Failed", AkavacheDB.UserPreferences);
            }
            if (user == null)
            {
                user = new User()
                {
                    IsCountDownEnabled = true,
                    IsSetsPlayAuto = true,
                    IsSpeechEnabled = true,
                };              
            }
            else
            {
                AkavacheDB.UserPreferences = user;
            }
            return user;
        }

        /// <summary>
        /// On Android, sets IsNotificationEnabled from whether the app is exempt from battery
        /// optimization. A null user, another platform or a missing IBattery service leaves it
        /// unchanged.
        /// </summary>
        public static void GetBatteryOptimizer(User user)
        {
            if(user == null || Device.RuntimePlatform != Device.Android) return;
            try 
            { 
                var power = DependencyService.Get<IBattery>();
                if (power != null)
                    user.IsNotificationEnabled = power.IsIgnoringOptimization();
            }
            catch(Exception ex)
            {
                ExceptionComponent.Report(ex, "GetBatteryOptimizer", user);
            }
        }

        /// <summary>
        /// The cache write and the static update happen first. The server post is started on the
        /// thread pool and not awaited, so its outcome does not affect the result. True means only
        /// that the local steps did not throw.
        /// </summary>
        public static async Task<bool> SaveUser(User user)
        {
            try
            {
                using (var cacheDb = new AkavacheDB())
                {
                    await cacheDb.Save(user, "UserPreferences");
                    AkavacheDB.UserPreferences = user;
                    //run in background
                    var task = Task.Run(async () =>
                    {
                        var put = await SyncService.PostItemAsync("UserPreferences/new", user);
                        return put;
                    }).ConfigureAwait(false);
                }
            }

            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, 
                    new Dictionary<string, object>
                    {
                        { nameof(AkavacheDB.UserPreferences), AkavacheDB.UserPreferences },
                        { nameof(user), user }
                    }
                );
                return false;
            }
            return true;
        }

        /// <summary>
        /// coins and coinsSpent are always added, while score is added only when positive. For
        /// example, stored Coins 10 with coins 5 and coinsSpent 2 gives Coins 15 and adds 2 to
        /// CoinsSpent. A supplied userScore is used instead of the stored one and overwrites it.
        /// </summary>
        public static async Task<bool> SaveScoreAndSync(int coins, int score = 0, int coinsSpent = 0, UserScore userScore = null)
        {
            try{
                //get local value
                var db = new AkavacheDB();
                if (userScore == null){
                    var userScoreL = await db.Get<UserScore>("UserScore");
                    userScore = userScoreL ?? new UserScore();                                        
                }
                userScore.Coins += coins;
                if (score > 0) userScore.Score += score;
                userScore.CoinsSpent += coinsSpent;
                userScore.UpdatedAt = DateTime.UtcNow;
                //save
                var saved = await db.Save(userScore, "UserScore");
                // Server sync starts only after the local save succeeds, and it is not awaited.
                if (saved)
                {
                    //sync
                    var task = Task.Run(() =>
                    {
                        return SyncService.SyncUserScore(userScore);
                    }).ConfigureAwait(false);
                }
                return saved;
            }
            catch (Exception ex){
                ExceptionComponent.Report(ex, 
                    new Dictionary<string, object>
                    {
                        { nameof(coins), coins },
                        { nameof(score), score },
                        { nameof(userScore), userScore }
                    }
                );
                return false;
            }
        }

        /// <summary>
        /// Tags are sent only on Android and iOS, and any error is swallowed.
        /// </summary>
        public static void SendTag(string name, string value)
        {
            try
            {
                if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                    OneSignal.Default.SendTag(name, value);
            }
            catch (Exception) { }            
        }

        /// <summary>
        /// Defaults to 1 when preferences have no positive UnitSystemId. It goes through
        /// GetUserPreferences, so each call reads the cache and may refresh the static preferences.
        /// </summary>
        public static async Task<int> GetWeightUnitId()
        {
            var user = await UserComponent.GetUserPreferences();
            int weightMeasureId = 1;
            if (user?.UnitSystemId > 0)
                weightMeasureId = user.UnitSystemId;

            return weightMeasureId;
        }
    }
}
