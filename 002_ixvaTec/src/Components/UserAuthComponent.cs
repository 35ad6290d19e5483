/*
 * Manages the signed-in user's auth record and restores store purchases. The record is kept in the
 * Akavache cache under the key "UserAuth" and mirrored in App.CurrentUser. GetUser loads it,
 * SaveUser writes it, and RemoveCurrentUser deletes it and resets login and purchase state.
 * RestorePurchasesAsync fetches product purchases from the store through IapComponent and
 * processes them newest first. UpdatePurchase then records each one according to its SKU prefix.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database;
using Fitness.Shared.Helpers;
using Fitness.Shared.Models;
using ixvaTec.Authentication;
using ixvaTec.Database;
using Plugin.XFInAppBilling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using FreshMvvm;

namespace ixvaTec.Components
{
    public static class UserAuthComponent
    {
        /// <summary>
        /// Never returns null. A missing record or a failed read yields an empty UserAuth, which is
        /// also stored in App.CurrentUser.
        /// </summary>
        public static async Task<UserAuth> GetUser()
        {
            try
            {
                App.CurrentUser = await new AkavacheDB().Get<UserAuth>("UserAuth");
                if (App.CurrentUser == null) App.CurrentUser = new UserAuth();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<User>(ex, "get UserAuth Failed", AkavacheDB.UserPreferences);
            }
            // This covers the exception path, where the assignment inside the try may not have
            // run.
            if (App.CurrentUser == null) App.CurrentUser = new UserAuth();
            return App.CurrentUser;
        }

        /// <summary>
        /// Returns false only when the save throws. The result of Save itself is not checked.
        /// </summary>
        public static async Task<bool> SaveUser(UserAuth user)
        {
            try
            {
                using (var CacheDB = new AkavacheDB())
                {
                    await CacheDB.Save(user, "UserAuth");
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<User>(ex, "get UserAuth Failed", AkavacheDB.UserPreferences);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns whether the cached record was deleted. Sign-out state is cleared only when it
        /// was.
        /// </summary>
        public static async Task<bool> RemoveCurrentUser()
        {
            bool deleted = false;
            try
            {
                using (var cacheDb = new AkavacheDB())
                {
                    deleted = await cacheDb.Delete<UserAuth>("UserAuth");
                }
                if (deleted)
                {
                    //remove current user
                    App.CurrentUser = null;
                    Settings.LoginAccessToken = null;
                    Settings.UserAuthId = null;
                    //remove user purchases
                    using (var cacheDb = new AkavacheDB())
                    {
                        // The cached purchase lists are removed and the flags reset to free and
                        // unsubscribed, so the license checks apply free-version limits again.
                        await cacheDb.Delete<List<int>>("WorkoutPurchases");
                        await cacheDb.Delete<List<int>>("ProgramPurchases");
                        Settings.IsFreeVersion = true;
                        Settings.IsSubscribed = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<object>(ex);
            }
            return deleted;
        }

        /// <summary>
        /// Returns the store's list as fetched, which may be null or empty. Only product-type items
        /// are requested here.
        /// </summary>
        public static async Task<List<PurchaseResult>> RestorePurchasesAsync(bool showWarning, IPageModelCoreMethods coreMethods)
        {
            var iapComponent = new IapComponent(coreMethods);
            var purchases = await iapComponent.GetAllPurchases(showWarning, ItemType.Product);
            if (purchases?.Count > 0)
            {
                using (var db = new ixvaTecDB(downloadRemoteContent: false))
                {
                    foreach (var purchase in purchases.OrderByDescending(p => p.PurchaseDate))
                    {
                        // On Google, unacknowledged purchases are verified first. One that fails
                        // verification is passed with notverified set, which makes UpdatePurchase
                        // do nothing. On other stores, or for acknowledged purchases, the purchase
                        // is applied directly.
                        if (Settings.CurrentStore == Store.Google && !purchase.IsAcknowledged)
                        {
                            if (await iapComponent.VerifyPurchasedItem(ItemType.Product, purchase))
                                await UpdatePurchase(iapComponent, db, purchase);
                            else
                                await UpdatePurchase(iapComponent, db, purchase, true);
                        }
                        else
                            await UpdatePurchase(iapComponent, db, purchase);
                    }
                }
            }
            return purchases;
        }

        /// <summary>
        /// The SKU prefix picks the action. "workout" and "program" SKUs are matched against cached
        /// items by IAPid, and SingleOrDefault throws if two items share an IAPid. An item that is
        /// not cached or has no positive id is skipped.
        /// </summary>
        private static async Task UpdatePurchase(IapComponent iapComponent, ixvaTecDB db, PurchaseResult purchase, bool notverified = false)
        {
            if (notverified) return;
            if (purchase.Sku.StartsWith("workout"))
            {
                //dynamic workout
                var localWorkout = (await db.GetAllCacheWorkoutsAsync(false, false)).SingleOrDefault(w => w.IAPid == purchase.Sku);
                if (localWorkout?.id > 0)
                {
                    await iapComponent.SavePurchase(workoutId: localWorkout.id);
                }
            }
            else if (purchase.Sku.StartsWith("program"))
            {
                //dynamic programs
                var p = (await db.GetAllCacheProgramsWithChildrenAsync(false, false)).SingleOrDefault(w => w.IAPid == purchase.Sku);
                if (p?.id > 0)
                {
                    await iapComponent.SavePurchase(program: p);
                }
            }
            else if (purchase.Sku.StartsWith("proversion"))
            {
                // A "proversion" SKU unlocks the full version and is recorded as not subscribed.
                await iapComponent.SavePurchase(isFullVersion: true, isSubscribed: false);
            }
            else
            {
                // Any other SKU is treated as a subscription. Off iOS, it is saved every time, as
                // subscribed only when the token starts with "sub_" and has not expired. On iOS,
                // it is verified with the store and saved only when verification passes.
                if (Device.RuntimePlatform != Device.iOS)
                    await iapComponent.SavePurchase(isSubscribed: (purchase.PurchaseToken.StartsWith("sub_") && purchase.ExpirationDate > DateTime.Now));
                else
                {
                    if (await iapComponent.VerifyPurchasedItem(ItemType.Subscription, purchase))
                        await iapComponent.SavePurchase(isSubscribed: true);
                }
            }
        }
    }
}
