/*
 * Shows the purchase screen with subscriptions and one-time products, and runs the buy flow. Init
 * stores the optional BuyProRQ and creates the IapComponent. ViewIsAppearing then loads prices
 * through GetIapAndSubs, plus GetPurchaseProduct on Android builds where IsAmazonApp is off.
 * GetIapProducts moves the requested product and "proversion" out of IapProducts into their own
 * properties. Every buy command goes through BuyAction, which pops the page with the request only
 * after a confirmed purchase. ViewIsDisappearing disconnects the component, so Init must run
 * before the page appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using FreshMvvm;
using ixvaTec.Pages;
using Plugin.XFInAppBilling;
using PopupEssentials;
using Xamarin.Forms;

namespace ixvaTec
{
    public class BuyProPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Created in Init and disconnected in ViewIsDisappearing; every price query and purchase
        /// goes through it.
        /// </summary>
        IapComponent iapComponent;
        /// <summary>
        /// Starts as an empty request so BuyAction and the error reports have an object even when
        /// the page gets no init data.
        /// </summary>
        public BuyProRQ BuyProRQ { get; set; } = new BuyProRQ();
        Plugin.XFInAppBilling.InAppBillingProduct selectedIap;
        INavigation navigation;

        public BuyProPageModel()
        {
            navigation = DependencyService.Get<INavigation>();
        }
        public override void Init(object initData)
        {
            base.Init(initData);
            // Init data of any other type is ignored, and the default empty request is kept.
            if (initData != null)
            {
                var buyProRQ = initData as BuyProRQ;
                if (buyProRQ != null)
                {
                    this.BuyProRQ = buyProRQ;
                    RaisePropertyChanged(nameof(BuyProRQ));
                }
            }

            iapComponent = new IapComponent(CoreMethods);
        }

        public List<InAppBillingProduct> IapProducts { get; set; }

        public InAppBillingProduct SelectedIap
        {
            get => selectedIap;
            // A null value is ignored, so clearing the list selection never starts a purchase.
            set
            {
                if (value != null)
                {
                    selectedIap = value;
                    // IapPurchase must be set before the command runs, because BuyAction returns
                    // early when IapPurchase is null for non-full purchases.
                    IapPurchase = selectedIap;
                    CompleteSubClick.Execute(SelectedIap);
                }
            }
        }

        public InAppBillingProduct IapPurchase { get; set; }
        public InAppBillingProduct IapFullPurchase { get; set; }

        public Command CompleteSubClick
        {
            // Each read of the property builds a new Command that buys the selected item as a
            // subscription.
            get => new Command(async () =>
            {
                await BuyAction(SelectedIap?.ProductId, false, ItemType.Subscription);
            });
        }
        public Command BuyIapCommand
        {
            get => new Command(async () =>
            {
                try
                {
                    await BuyAction(IapPurchase?.ProductId, false, ItemType.InAppPurchase);
                }
                catch (Exception e)
                {
                    ExceptionComponent.Report(e, "IapPurchase", IapPurchase);
                }

            });
        }

        public Command BuyIapFullCommand
        {
            get => new Command(async () =>
             {
                 // The full version always uses the fixed "proversion" id and skips the
                 // IapPurchase null check in BuyAction.
                 await BuyAction("proversion", true, ItemType.InAppPurchase);
             });
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            try
            {
                await Dialogs.ShowLoading(AppRes.Loading, navigation);
                // On UWP, iOS or with IsAmazonApp set, one call loads the requested product,
                // "proversion" and the subscriptions together. Otherwise subscriptions load first
                // and the one-time products load separately.
                if (Device.RuntimePlatform == Device.UWP || Settings.IsAmazonApp || Device.RuntimePlatform == Device.iOS)
                {
                    await GetIapAndSubs(BuyProRQ.productid);
                }
                else
                {
                    await GetIapAndSubs();
                    await GetPurchaseProduct();
                }

            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, object> {
                    {"productid", BuyProRQ.productid },
                    {"IapProducts", IapProducts }
                    };
                ExceptionComponent.Report(ex, properties);
            }
            finally
            {
                // Runs even after a reported exception, so the loading dialog is always dismissed.
                await Dialogs.HideLoading(navigation);
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            iapComponent.Disconnect();
        }

        public async Task GetPurchaseProduct()
        {
            var productIds = new List<string>() { "proversion" };
            if (BuyProRQ?.productid != null)
            {
                productIds.Add(BuyProRQ.productid);
            }

            try
            {
                // Replaces IapProducts with the product list, then splits out the requested
                // product and the full version.
                IapProducts = await iapComponent.GetProductPrices(productIds.ToArray(), new string[0], ItemType.Product);
                FixProductName();
                GetIapProducts(BuyProRQ?.productid);
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, object> {
                    {"productIds", productIds },
                    {"IapProducts", IapProducts }
                    };
                ExceptionComponent.Report(ex, properties);
            }

        }

        /// <summary>
        /// Builds the one-time id list (optional productId, plus "proversion" on the combined
        /// platforms) and queries it together with the four fixed subscription ids.
        /// </summary>
        public async Task GetIapAndSubs(string productId = null)
        {
            var productIds = new List<string>();
            try
            {
                if (productId != null)
                {
                    productIds.Add(productId);
                }

                if (Device.RuntimePlatform == Device.UWP || Settings.IsAmazonApp || Device.RuntimePlatform == Device.iOS)
                {
                    productIds.Add("proversion");
                }

                var subsProductIds = new List<string>()
                {
                     "sub_monthly2","sub_annual2","sub_3months2","sub_6months2"
                };
                IapProducts = await iapComponent.GetProductPrices(productIds.ToArray(), subsProductIds.ToArray(), ItemType.Subscription);
                // An empty or null result closes the page with a connection alert instead of
                // showing an empty list.
                if (IapProducts == null || IapProducts.Count == 0)
                {
                    await HandleProblem();
                    return;
                }

                FixProductName();
               
                // Items with a non-blank FreeTrialPeriod sort first and the original order is kept
                // otherwise. For example, [monthly without trial, annual with trial] becomes
                // [annual, monthly].
                IapProducts = IapProducts.OrderByDescending(i => !string.IsNullOrWhiteSpace(i.FreeTrialPeriod))
                .ToList();
                GetIapProducts(productId);
                RaisePropertyChanged(nameof(IapProducts));
               
            }
            catch (Exception ex)
            {
                var e = ex;
                var properties = new Dictionary<string, object> {
                    {"productIds", productIds },
                    {"IapProducts", IapProducts }
                    };
                ExceptionComponent.Report(e, properties);
                // Failures also close the page through HandleProblem, after the product ids and
                // current list are reported.
                await HandleProblem();
            }
        }

        /// <summary>
        /// Hides the loading dialog, pops this page, then shows the alert, so the alert appears
        /// over the previous page.
        /// </summary>
        private async Task HandleProblem()
        {
            await Dialogs.HideLoading();
            await CoreMethods.PopPageModel();
            await CoreMethods.DisplayAlert("", AppRes.ConnectionIAPEror, AppRes.OK);
        }

        private void GetIapProducts(string productId)
        {
            // Whatever is left in IapProducts after these removals is the list bound to the view;
            // the removed items are exposed through IapPurchase and IapFullPurchase.
            if (IapProducts?.Count > 0)
            {
                // We will add special treatment for TRIAL, so remove IAP
                if (productId != null)
                {
                    IapPurchase = IapProducts.FirstOrDefault(p => p.ProductId == productId);
                    if (IapPurchase != null)
                    { IapProducts.Remove(IapPurchase);
                        RaisePropertyChanged(nameof(IapPurchase));
                    }

                }
                IapFullPurchase = IapProducts.FirstOrDefault(p => p.ProductId == "proversion");
                if (IapFullPurchase != null)
                {
                    IapProducts.Remove(IapFullPurchase);
                    RaisePropertyChanged(nameof(IapFullPurchase));
                }
            }
        }

        private void FixProductName()
        {
            // SO, yeah, I'm using this because it's easier than fixing this on play store
            if (Device.RuntimePlatform == Device.Android && !Settings.IsAmazonApp)
            {
                if (IapProducts?.Count > 0)
                {
                    foreach (var item in IapProducts)
                    {
                        // Only a '(' after the first character triggers the cut, and trailing text
                        // is dropped. For example, "Monthly (App)" becomes "Monthly " with the
                        // trailing space kept, while "(x)" stays unchanged.
                        var parenthesisIndex = item.Name.IndexOf("(");
                        if (parenthesisIndex > 0)
                        {
                            item.Name = item.Name.Substring(0, parenthesisIndex);
                        }
                    }
                }

            }
        }

        public Command PrivacyCommand
        {
            get => new Command(async () =>

            {
               // Passes a tuple of the policy address, the localized title and a flag to
               // WebPageModel.
               await CoreMethods.PushPageModel<WebPageModel>(new Tuple<string, string, bool>("https://www.trainer-app.example/PrivacyPolicy", AppRes.PrivacyPolicy, true));


            });
        }
        private async Task BuyAction(string productId, bool isFullVersion, ItemType itemType)
        {
            // Subscription and single-product purchases need IapPurchase, which SelectedIap or
            // GetIapProducts sets. The full version does not.
            if (!isFullVersion && IapPurchase == null)
            {
                return;
            }


            bool success = false;
            try
            {
                // Init may have left the request empty, and its program and workoutId are passed
                // to the purchase call.
                if (BuyProRQ == null)
                {
                    BuyProRQ = new BuyProRQ();
                }
                success = await iapComponent.PurchaseAsync(productId, itemType, isFullVersion, BuyProRQ.program, BuyProRQ.workoutId);
            }
            catch (Exception exception)
            {

                var properties = new Dictionary<string, object> {
                    {"productId", productId },
                    {"IapProducts", IapProducts },
                    {"ItemType", itemType },
                    {"BuyProRQ", BuyProRQ }
                    };

                ExceptionComponent.Report(exception, properties);
            }

            // A failed or thrown purchase is still checked with WasItemPurchased, so an item the
            // store reports as owned counts as success.
            if (!success)
            {
                success = await iapComponent.WasItemPurchased(itemType, productId);
            }

            // Hiding is wrapped separately so that a failure here cannot stop the page from
            // closing after a successful purchase.
            try
            {
                await Dialogs.HideLoading();
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, "HideLoading crashed", "");
            }

            if (success)
            {
               // The request is handed back to the caller only on success; on failure the page
               // stays open. Callers mostly open it modally, so it closes the way it was opened.
               await CoreMethods.PopPageModel(BuyProRQ, IsModalAndHasPreviousNavigationStack());
            }
        }
    }

    public class BuyProRQ
    {
        /// <summary>
        /// The constructor creates the program, so program is not null unless a caller sets it to
        /// null.
        /// </summary>
        public BuyProRQ()
        {
            program = new Program();
        }
        public string Title { get; set; }
        public string BuyWorkoutText { get; set; }
        public string productid { get; set; }
        public bool lblTrialMessageVisible { get; set; }
        public int workoutId { get; set; }
        public Program program { get; set; }
    }
}
