/*
 * Wraps the in-app billing plugin so the app can sell items, restore owned ones and read store
 * prices. GetIAPbilling picks the billing object, a DependencyService implementation for the
 * Amazon build and CrossXFInAppBilling.Current otherwise. PurchaseAsync connects, checks ownership
 * through WasItemPurchased, buys through the store branch that fits the platform, verifies and
 * acknowledges Google and iOS purchases, and records the result through SavePurchase. SavePurchase
 * writes per-item purchases to AkavacheDB or flips the Settings flags. The public billing calls
 * other than SavePurchase and VerifyPurchasedItem disconnect in a finally block. On service
 * connection errors, PurchaseAsync and GetProductPrices retry once.
 */
using FreshMvvm;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Models;
using Fitness.Shared.Resx;
using PopupEssentials;
using Plugin.XFInAppBilling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Fitness.Shared.Helpers;

namespace Fitness.Shared.Components
{
  /// <summary>
  /// Instances are created per page model so that alerts can go through that page's CoreMethods.
  /// </summary>
  public class IapComponent
  {
    /// <summary>
    /// Resolved once in the constructor and used by PurchaseAsync and VerifyPurchasedItem to check
    /// a purchase token, or the iOS receipt, for Google and iOS purchases.
    /// </summary>
    IInAppBillingVerify inAppBillingVerify;

    /// <summary>
    /// Resolved on every call, so the store choice follows Settings.IsAmazonApp at that moment;
    /// Connect, purchase and Disconnect calls each go through here.
    /// </summary>
    IXFInAppBilling GetIAPbilling()
    {
      if (Settings.IsAmazonApp)
        return DependencyService.Get<IXFInAppBilling>();

      return CrossXFInAppBilling.Current;
    }

    public IPageModelCoreMethods CoreMethods { get; set; }


    /// <summary>
    /// coreMethods may be null; DisplayAlert and ShowAlert then show nothing, while events and
    /// reports still fire.
    /// </summary>
    public IapComponent(IPageModelCoreMethods coreMethods)
    {
      CoreMethods = coreMethods;

      inAppBillingVerify = DependencyService.Get<IInAppBillingVerify>();

    }

    /// <summary>
    /// Only ItemType.Subscription maps to true; any other type passes null, so SavePurchase leaves
    /// Settings.IsSubscribed as it was. The success toast is shown whatever SavePurchase returns.
    /// </summary>
    private async Task<bool> SavePurchaseAndShowMessage(bool? isFullVersion, ItemType iapType,
      Program program, int workoutId)
    {
      bool? isSubscription = null;
      if (iapType == ItemType.Subscription) isSubscription = true;
      var result = await SavePurchase(isFullVersion, isSubscription, program, workoutId);
      NotificationComponent.ShowToast(AppRes.PurchaseSuccesfull, true, "#008000");
      return result;
    }


    /// <summary>
    /// Returns false only when saving throws. With no flag set to true, it records item purchases
    /// in the database. Otherwise it updates Settings. For example, isFullVersion=true with
    /// isSubscribed=null sets only IsFreeVersion=false, and isFullVersion=false with
    /// isSubscribed=true sets IsSubscribed=true and IsFreeVersion=true.
    /// </summary>
    public async Task<bool> SavePurchase(bool? isFullVersion = null, bool? isSubscribed = null, Program program = null, int workoutId = 0)
    {
      try
      {
        // The per-item branch runs only when both flags are null or false, e.g. a single program
        // bought with isFullVersion=false and isSubscribed=null.
        if (isFullVersion == null || !isFullVersion.Value)
        {
          if (isSubscribed == null || !isSubscribed.Value)
          {
            // The database is disposed when the writes are done, before true is returned.
            using (var db = new AkavacheDB())
            {
              if (program != null)
              {
                await db.NewProgramPurchase(program.id);
                // Buying a program also records each of its mapped workouts, so they count as
                // owned on their own; mappings with a Workoutid of zero or below are skipped.
                foreach (var mapping in program.programWorkoutMappings)
                {
                  if (mapping.Workoutid > 0) await db.NewWorkoutPurchase(mapping.Workoutid);
                }
              }
              // A workoutId of 0, the default, means no single workout was bought.
              if (workoutId > 0) await db.NewWorkoutPurchase(workoutId);
            }
            return true;
          }
        }

        // Reached when either flag is true; a null flag leaves its setting untouched.
        if (isSubscribed != null)
          Settings.IsSubscribed = isSubscribed.Value;
        if (isFullVersion != null)
          Settings.IsFreeVersion = !isFullVersion.Value;
      }
      catch (Exception ex)
      {
        // The failing arguments go with the report so the purchase can be traced; the method then
        // returns false.
        var parameters = new Dictionary<string, object> {
          { "isSubscribed", isSubscribed },
          { "isFullVersion", isFullVersion },
          { "program", program },
          { "workoutId", workoutId }
        };
        ExceptionComponent.Report(ex, parameters, Severity.Error);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Only four PurchaseError values have a message; any other error leaves the message empty, and
    /// ShowAlert still shows the alert.
    /// </summary>
    private async Task ShowPurchaseExceptionAsync(InAppBillingPurchaseException purchaseEx)
    {
      var message = string.Empty;
      switch (purchaseEx.PurchaseError)
      {
        case PurchaseError.AppStoreUnavailable:
          message = AppRes.ErrorStoreNotAvailable;
          break;
        case PurchaseError.BillingUnavailable:
          message = AppRes.ErrorBillingUnavailable;
          break;
        case PurchaseError.PaymentInvalid:
          message = AppRes.ErrorPaymentInvalid;
          break;
        case PurchaseError.PaymentNotAllowed:
          message = AppRes.ErrorPaymentNotAllowed;
          break;
      }

      await ShowAlert(message);
    }


    /// <summary>
    /// The message becomes the alert title and ConnectionIAPEror its body. On the Google store the
    /// button reads ConnectStore, and after it is dismissed a store URI is launched. Whether the
    /// launch worked decides which event name is tracked. Without CoreMethods nothing happens.
    /// </summary>
    async Task ShowAlert(string message)
    {
      if (CoreMethods != null)
      {
        await CoreMethods.DisplayAlert(message,
            AppRes.ConnectionIAPEror,
            Settings.CurrentStore == Store.Google ? AppRes.ConnectStore : AppRes.OK);

        if (Settings.CurrentStore == Store.Google)
        {
          var result = await Launcher.TryOpenAsync(new Uri("market://details?id=ixvatec.ixvatec"));
          if (result)
          {
            EventComponent.TrackEvent("IAP_failed_NoLogin", new Dictionary<string, string> {
            {"message", message ?? "" }
            });
          }
          else
          {
            EventComponent.TrackEvent(" IAP_failed_NoStore", new Dictionary<string, string> {
            {"message", message ?? "" }
          });
          }
        }
      }
    }

    /// <summary>
    /// The UWP and Amazon purchases both go through GetIAPbilling with ItemType.InAppPurchase,
    /// whatever iapType PurchaseAsync received.
    /// </summary>
    async Task<PurchaseResult> PurchaseSubsciptionUwp(string productId)
    {
      return await GetIAPbilling().PurchaseAsync(productId, ItemType.InAppPurchase);
    }

    async Task<PurchaseResult> PurchaseSubsciptionAmazon(string productId)
    {
      return await GetIAPbilling().PurchaseAsync(productId, ItemType.InAppPurchase);
    }

    /// <summary>
    /// A null or empty array is passed on as null instead of an empty list.
    /// </summary>
    async Task<List<InAppBillingProduct>> GetSubscriptionsUWP(string[] productIds = null)
    {
      return await GetIAPbilling().GetProductsAsync(productIds?.Length > 0 ? productIds.ToList() : null, ItemType.InAppPurchase);
    }

    async Task<List<InAppBillingProduct>> GetSubscriptionsAmazon(List<string> productIds)
    {
      return await GetIAPbilling().GetProductsAsync(productIds, ItemType.InAppPurchase);
    }

    /// <summary>
    /// Returns true only when the item ends up saved. The order is: track the click, connect, and
    /// check whether the item is already owned, which restores it locally without buying. Then the
    /// purchase is refused if the store is not connected, the purchase runs on the branch for the
    /// platform, and the result is verified and saved. retryOnConnectionFail allows one recursive
    /// retry on service errors.
    /// </summary>
    public async Task<bool> PurchaseAsync(string productId, ItemType iapType, bool isFullVersion, Program program = null, int workoutId = 0, bool retryOnConnectionFail = true)
    {
      EventComponent.TrackEvent("IAP_Clicked", new Dictionary<string, string> {
          {"productId", productId ?? "" }
     });

      // success is assigned only right before a return, so the final return after the catch blocks
      // always yields false.
      bool success = false;
      bool connected = false;

      try
      {
        var connect = await GetIAPbilling().ConnectAsync();
        connected = connect;

        // WasItemPurchased runs its own connect and check; an owned item is saved again through
        // SavePurchase with no store purchase and no toast.
        var wasPurchased = await WasItemPurchased(iapType, productId);
        if (wasPurchased)
        {
          EventComponent.TrackEvent("IAP_WasPurchased", new Dictionary<string, string> {
            {"productId", productId ?? "" }
          });
          bool? isSubscription = null;
          if (iapType == Plugin.XFInAppBilling.ItemType.Subscription) isSubscription = true;
          success = await SavePurchase(isFullVersion, isSubscription, program, workoutId);
          return success;
        }

        // The connection result is checked only after the ownership check, so a missing connection
        // is reported as ServiceUnavailable and shown as a store-unavailable alert.
        if (!connected)
        {
          ExceptionComponent.Report(new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable, productId),
                new Dictionary<string, string> {
                    { "IAP_Failed_" + productId, "IsNotConnected" }
                }, Severity.Error);
          await DisplayAlert(AppRes.ErrorStoreNotAvailable);
          return false;
        }

        // On UWP and Amazon, only Purchased or Restored leads to a save; any other state falls
        // through to the final return false with no alert.
        if (Device.RuntimePlatform == "UWP")
        {
          var result = await PurchaseSubsciptionUwp(productId);
          if (result != null && (result.PurchaseState == Plugin.XFInAppBilling.PurchaseState.Purchased ||
                result.PurchaseState == PurchaseState.Restored))
          {
            success = await SavePurchaseAndShowMessage(isFullVersion, iapType, program, workoutId);
            return success;
          }
        }
        else if (Settings.IsAmazonApp)
        {
          var result = await PurchaseSubsciptionAmazon(productId);
          if (result.PurchaseState == PurchaseState.Purchased ||
                result.PurchaseState == PurchaseState.Restored)
          {
            success = await SavePurchaseAndShowMessage(isFullVersion, iapType, program, workoutId);
            return success;
          }
        }
        else
        {
          // The Google and iOS path. Here GetIAPbilling would give the same
          // CrossXFInAppBilling.Current, because the Amazon case is handled above.
          var result =
              await CrossXFInAppBilling.Current.PurchaseAsync(productId, iapType);

          // The loading dialog is shown only after the store call has returned, while verification
          // and acknowledgement run.
          await PopupEssentials.Dialogs.ShowLoading(AppRes.Loading);

          if (result != null)
          {
            switch (result.PurchaseState)
            {
              // Unspecified is treated as a failed purchase: it is reported and shown as an
              // invalid payment.
              case PurchaseState.Unspecified:
                ExceptionComponent.Report(new InAppBillingPurchaseException(PurchaseError.GeneralError, productId),
                    new Dictionary<string, string> {
                      { "IAP_Failed_" + productId, "purchase is null" }
                    }, Severity.Error);
                await DisplayAlert(AppRes.ErrorPaymentInvalid);
                return false;

              // A user cancel is only tracked; no report and no alert.
              case PurchaseState.UserCancelled:
                EventComponent.TrackEvent("IAP_UserCancelled", new Dictionary<string, string> {
                  {"productId", $"{productId}, {result.PurchaseState}" }
                });

                return false;

              // A pending or deferred payment is not saved; the user is told it is pending, and
              // the call returns false.
              case PurchaseState.PurchasedPending:
              case PurchaseState.Deferred:

                EventComponent.TrackEvent("IAP_Pending", new Dictionary<string, string> {
                  {"productId", $"{productId}, {result.PurchaseState}" }
                });

                await DisplayAlert(AppRes.PendingPurchase);
                return false;

              case PurchaseState.Purchased:
              case PurchaseState.Restored:
                // Verification runs only for the Google and iOS stores; any other store with a
                // Purchased state reaches return false without saving.
                if (Settings.CurrentStore == Store.Google || Settings.CurrentStore == Store.Ios)
                {
                  string purchaseToken = result.PurchaseToken;
                  // On iOS the app receipt, not the per-purchase token, is sent for verification
                  // and used later on.
                  if (Device.RuntimePlatform == "iOS") purchaseToken = GetIAPbilling().ReceiptData;

                  if (await inAppBillingVerify.VerifyPurchase(purchaseToken, productId, result.OrderId, iapType == ItemType.Subscription))
                  {
                    bool acknowledged = false;
                    if (Settings.CurrentStore == Store.Google)
                    {
                      // Acknowledgement is tried up to four times: count goes 1, 2, 3, 4 after
                      // each failed call, and the loop stops when a call succeeds or count reaches
                      // 4. On iOS this block is skipped, so acknowledged stays false in the
                      // tracked event.
                      int count = 0;
                      do
                      {
                        acknowledged = await GetIAPbilling().AcknowledgePurchase(purchaseToken);
                        count++;
                      } while (!acknowledged && count < 4);

                      // If all four attempts fail, the call returns false without saving,
                      // reporting or an alert.
                      if (!acknowledged)
                      {
                        return false;
                      }
                    }

                    EventComponent.TrackEvent("IAP_Purchased", new Dictionary<string, string> {
                      {"productId", $"{productId}, {acknowledged}" }
                    });

                    success = await SavePurchaseAndShowMessage(isFullVersion, iapType, program, workoutId);
                    return success;
                  }
                  else
                  {
                    // The store label only names the failure in the report; a failed verification
                    // returns false without an alert.
                    var store = Device.RuntimePlatform == "iOS" ? "Apple" : "Google";
                    ExceptionComponent.Report(new Exception($"Iap Validation Failed:" + store),
                        new Dictionary<string, object> {
                        { "purchaseToken", purchaseToken },
                        { "productId", productId },
                        { "result", result }
                        }, Severity.Error);
                  }
                }
                return false;

              default:
                ExceptionComponent.Report(new InAppBillingPurchaseException(PurchaseError.GeneralError, productId),
                    new Dictionary<string, string> {
                        { "IAP_Failed_" + productId, $"{result.PurchaseState}" }
                    }, Severity.Error);
                await DisplayAlert(AppRes.ErrorPaymentInvalid);
                return false;
            }
          }
          else
          {
            ExceptionComponent.Report(new InAppBillingPurchaseException(PurchaseError.GeneralError, productId),
                    new Dictionary<string, string> {
                    { "IAP_Failed_" + productId, $"{result?.PurchaseState}" }
                    }, Severity.Error);
            await DisplayAlert(AppRes.ErrorPaymentInvalid);
            return false;
          }
        }
      }
      catch (InAppBillingPurchaseException purchaseEx)
      {
        // Service unavailable, timeout or disconnect errors retry the whole purchase once, with
        // retries turned off. This outer call's finally still disconnects after the inner call has
        // returned.
        if ((purchaseEx.PurchaseError == PurchaseError.ServiceUnavailable ||
            purchaseEx.PurchaseError == PurchaseError.ServiceTimeout ||
            purchaseEx.PurchaseError == PurchaseError.ServiceDisconnected) && retryOnConnectionFail)
        {
          await PopupEssentials.Dialogs.HideLoading();
          return await PurchaseAsync(productId, iapType, isFullVersion, program, workoutId, retryOnConnectionFail: false);
        }

        var parameters = new Dictionary<string, object> {
                    { "reason", purchaseEx.PurchaseError.ToString() },
                    { "connected", connected },
                    { "productId", productId },
                    { "iapType", iapType },
                    { "isFullVersion", isFullVersion },
                    { "programId", program?.id },
                    { "workoutId", workoutId },
        };

        EventComponent.TrackEvent("IAP_Exception", new Dictionary<string, string> {
          { "reason", purchaseEx.PurchaseError.ToString() }
        });

        // A cancel raised as an exception is tracked as IAP_Exception but is not reported or
        // shown.
        if (purchaseEx.PurchaseError != PurchaseError.UserCancelled)
        {
          ExceptionComponent.Report(purchaseEx, parameters, Severity.Error);
          await ShowPurchaseExceptionAsync(purchaseEx);
        }
      }
      catch (Exception ex)
      {
        // Any other exception is reported with the call's arguments, and the user sees
        // NotAvailable through ShowAlert, which on the Google store also launches the store URI.
        var parameters = new Dictionary<string, object> {
          { "reason", "NotAvailable" },
          { "connected", connected },
          { "productId", productId },
          { "iapType", iapType },
          { "isFullVersion", isFullVersion },
          { "programId", program?.id },
          { "workoutId", workoutId },
        };

        ExceptionComponent.Report(ex, parameters, Severity.Error);
        await ShowAlert(AppRes.NotAvailable);
      }
      finally
      {
        // Runs on every exit, including the early returns inside the try.
        GetIAPbilling().Disconnect();
      }
      return success;
    }

    /// <summary>
    /// Shows a plain alert with no title and an OK button; it is skipped when CoreMethods is null.
    /// </summary>
    private async Task DisplayAlert(string text)
    {
      if (CoreMethods != null)
        await CoreMethods.DisplayAlert(null, text, AppRes.OK);
    }

    /// <summary>
    /// Returns true only when a matching owned item is found and confirmed. A failed connection, an
    /// empty purchase list and any exception all give false. Google and iOS read the purchase list
    /// and confirm it through VerifyPurchasedItem; other stores ask the plugin for an active
    /// subscription.
    /// </summary>
    public async Task<bool> WasItemPurchased(ItemType iapType, string productId = null)
    {
      try
      {
        var connected = await GetIAPbilling().ConnectAsync();
        if (!connected)
        {
          return false;
        }

        if (Settings.CurrentStore == Store.Google || Settings.CurrentStore == Store.Ios)
        {
          // GetAllPurchases connects and disconnects on its own and returns null on failure; the
          // ?.Count check treats null like an empty list.
          var purchases = await GetAllPurchases(showWarning: false /*false so it will show when purchase button will be pressed, also we dont want to see it in app start*/, iapType: iapType);
          if (purchases?.Count > 0)
          {
            PurchaseResult purchase = null;
            if (Settings.CurrentStore == Store.Ios)
            {
              // On iOS, a subscription query with no productId takes the newest purchase whose Sku
              // starts with "sub_". Otherwise the newest purchase whose Sku equals productId is
              // used, so a null productId for a non-subscription matches only a null Sku.
              if (productId == null && iapType == ItemType.Subscription)
              {
                purchase = purchases
                                   .Where(p => p.Sku.StartsWith("sub_"))
                                   .OrderByDescending(p => p.PurchaseDate)
                                   .FirstOrDefault();
              }
              else
              {
                purchase = purchases
                                   .OrderByDescending(p => p.PurchaseDate)
                                   .FirstOrDefault(r => r.Sku == productId);
              }
            }
            else
            {
              // On Google, the list order decides: it takes the first purchase for a subscription
              // with no productId, or else the first with a matching Sku.
              if (productId == null && iapType == ItemType.Subscription)
              {
                purchase = purchases.FirstOrDefault();
              }
              else
              {
                purchase = purchases.FirstOrDefault(r => r.Sku == productId);
              }
            }

            // A null purchase, when no Sku matched, makes VerifyPurchasedItem return false.
            return await VerifyPurchasedItem(iapType, purchase);
          }
        }
        else
        {
          return await GetIAPbilling().CheckIfUserHasActiveSubscriptionAsync(productId: productId, itemType: iapType);
        }
      }
      catch (InAppBillingPurchaseException purchaseEx)
      {
        var parameters = new Dictionary<string, object> {
                    { "REASON", purchaseEx.PurchaseError.ToString() },
                    { "productId", productId },
                    { "iapType", iapType },
        };

        ExceptionComponent.Report(purchaseEx, parameters, Severity.Error);
        // Billing errors are reported and shown through the mapped messages, then the method falls
        // through to return false.
        await ShowPurchaseExceptionAsync(purchaseEx);
      }
      catch (Exception ex)
      {
        var parameters = new Dictionary<string, object> {
                    { "REASON", "ConnectionIAPEror" },
                    { "productId", productId },
                    { "iapType", iapType }
                };

        ExceptionComponent.Report(ex, parameters, Severity.Error);
        // Other exceptions show the generic connection error alert.
        await DisplayAlert(AppRes.ConnectionIAPEror);
      }
      finally
      {
        GetIAPbilling().Disconnect();
      }
      return false;
    }

    /// <summary>
    /// Stores other than Google and iOS accept any non-null purchase. An already acknowledged
    /// purchase returns true with no server call. Otherwise the token is verified; on Google a
    /// verified purchase is also acknowledged, and the result of that call decides. Either way the
    /// outcome is written back into purchase.IsAcknowledged, which changes the caller's object.
    /// </summary>
    public async Task<bool> VerifyPurchasedItem(ItemType iapType, PurchaseResult purchase)
    {
      if (purchase != null)
      {
        if (Settings.CurrentStore == Store.Google || Settings.CurrentStore == Store.Ios)
        {
          if (!purchase.IsAcknowledged)
          {
            string purchaseToken = purchase.PurchaseToken;
            if (Device.RuntimePlatform == "iOS") purchaseToken = GetIAPbilling().ReceiptData;

            bool verified = await inAppBillingVerify.VerifyPurchase(purchaseToken, purchase.Sku, purchase.OrderId, iapType == ItemType.Subscription);
            if (verified && Settings.CurrentStore == Store.Google)
            {
              purchase.IsAcknowledged = await GetIAPbilling().AcknowledgePurchase(purchaseToken);
            }
            else
            {
              // On iOS this stores the verification result; on Google it can only be false here,
              // because a verified Google purchase takes the branch above.
              purchase.IsAcknowledged = verified;
            }
          }
          return purchase.IsAcknowledged;
        }
        else
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Returns an empty list when not connected and null after an exception, so callers can tell
    /// the two apart. The store queries differ by platform, and the result holds products followed
    /// by subscriptions where both are fetched.
    /// </summary>
    public async Task<List<InAppBillingProduct>> GetProductPrices(string[] productIds, string[] subscriptionIds, ItemType iapType, bool retryOnConnectionFail = true)
    {
      List<InAppBillingProduct> result = new List<InAppBillingProduct>();
      IEnumerable<InAppBillingProduct> productsSubs = new List<InAppBillingProduct>();

      try
      {
        var connected = await GetIAPbilling().ConnectAsync();
        if (connected)
        {
          if (Device.RuntimePlatform == "UWP")
          {
            // UWP queries only productIds, and subscriptionIds are not used. Ids containing "test"
            // are dropped, and a null plugin result gives a null result.
            productsSubs = await GetSubscriptionsUWP(productIds);
            productsSubs = productsSubs?.Where(p => !p.ProductId.Contains("test"));
            result = productsSubs?.ToList();
          }
          else
          {
            if (Settings.IsAmazonApp || Device.RuntimePlatform == "iOS")
            {
              // On Amazon and iOS, both id sets go out in one query, subscriptions first:
              // productIds ["a"] with subscriptionIds ["s1","s2"] gives one query for
              // ["s1","s2","a"]. subscriptionIds must be non-null here, because ToList on null
              // throws and the general catch then returns null.
              var allSubs = subscriptionIds.ToList();
              if (productIds?.Count() > 0)
              {
                allSubs.AddRange(productIds);
              }
              if (Settings.IsAmazonApp)
              {
                productsSubs = await GetSubscriptionsAmazon(allSubs);
              }
              else
              {
                productsSubs = await CrossXFInAppBilling.Current.GetProductsAsync(allSubs, iapType);
              }
            }
            else
            {
              // On Google, products and subscriptions are queried separately with the same
              // iapType; products fill result first, and subscriptions are appended below.
              if (productIds?.Length > 0)
              {
                var subs = await CrossXFInAppBilling.Current.GetProductsAsync(productIds.ToList(), iapType);
                if (subs != null)
                  result = subs.ToList();
              }

              if (subscriptionIds?.Length > 0)
              {
                productsSubs = await CrossXFInAppBilling.Current.GetProductsAsync(subscriptionIds.ToList(), iapType);
              }
            }

            if (productsSubs?.Count() > 0 && productsSubs.Any())
            {
              result.AddRange(productsSubs);
            }
          }
        }
      }
      catch (InAppBillingPurchaseException purchaseEx)
      {
        if ((purchaseEx.PurchaseError == PurchaseError.ServiceUnavailable ||
            purchaseEx.PurchaseError == PurchaseError.ServiceTimeout ||
            purchaseEx.PurchaseError == PurchaseError.ServiceDisconnected) && retryOnConnectionFail)
        {
          // One retry on service errors; a second failure goes to HandlePurchaseException.
          return await GetProductPrices(productIds, subscriptionIds, iapType, retryOnConnectionFail: false);
        }
        result = await HandlePurchaseException(productIds, subscriptionIds, iapType, productsSubs, purchaseEx);
      }
      catch (Exception ex)
      {
        // null, not an empty list, marks a failed price lookup for the caller.
        result = null;
        var parameters = new Dictionary<string, object> {
          { "REASON", "ConnectionIAPEror" },
          { "productIds", productIds },
          { "subscriptionIds", subscriptionIds },
          { "productsSubs", productsSubs },
          { "iapType", iapType }
        };
        ExceptionComponent.Report(ex, parameters, Severity.Error);
        await DisplayAlert(AppRes.ConnectionIAPEror);

      }
      finally
      {
        GetIAPbilling().Disconnect();
      }
      return result;
    }

    /// <summary>
    /// Reports the error with the query arguments, shows the mapped alert and always returns null,
    /// which becomes GetProductPrices' result.
    /// </summary>
    async Task<List<InAppBillingProduct>> HandlePurchaseException(string[] productIds, string[] subscriptionIds, ItemType iapType, IEnumerable<InAppBillingProduct> productsSubs,
        InAppBillingPurchaseException purchaseEx)
    {
      var parameters = new Dictionary<string, object> {
           { "REASON", purchaseEx.PurchaseError.ToString() },
           { "Message", purchaseEx.Message },
           { "productIds", productIds },
           { "subscriptionIds", subscriptionIds },
           { "productsSubs", productsSubs },
           { "iapType", iapType }
        };

      ExceptionComponent.Report(purchaseEx, parameters, Severity.Error);

      List<InAppBillingProduct> result = null;
      await ShowPurchaseExceptionAsync(purchaseEx);
      return result;
    }

    /// <summary>
    /// Returns the plugin's purchase list for iapType, or null when not connected or on any
    /// exception. showWarning decides only whether a billing exception is shown to the user; other
    /// exceptions are only reported.
    /// </summary>
    public async Task<List<PurchaseResult>> GetAllPurchases(bool showWarning, ItemType iapType)
    {
      var connected = false;
      try
      {
        connected = await GetIAPbilling().ConnectAsync();
        if (!connected)
        {
          return null;
        }

        var purchases = await GetIAPbilling().GetPurchasesAsync(iapType);
        return purchases;
      }
      catch (InAppBillingPurchaseException purchaseEx)
      {
        ExceptionComponent.Report(purchaseEx, "GetAllPurchases, connected:", connected, Severity.Error);
        if (showWarning) await ShowPurchaseExceptionAsync(purchaseEx);
      }
      catch (Exception ex)
      {
        ExceptionComponent.Report(ex, "GetAllPurchases, connected:", connected, Severity.Error);
      }
      finally
      {
        GetIAPbilling().Disconnect();
      }
      return null;
    }

    /// <summary>
    /// Passes on the plugin's disconnect result for callers that hold a connection outside the
    /// methods above.
    /// </summary>
    public bool Disconnect()
    {
      return GetIAPbilling().Disconnect();
    }
  }
}
