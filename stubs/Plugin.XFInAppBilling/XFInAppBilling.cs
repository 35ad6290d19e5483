// Stand-in for Plugin.XFInAppBilling: a store that answers unpaid (nothing owned, a purchase ends cancelled) unless a test lists owned products.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.XFInAppBilling
{
    public static class CrossXFInAppBilling
    {
        public static IXFInAppBilling Current { get; } = new UnpaidBilling();

        // For tests only (nothing in the app sets it): product id -> type of the products the store reports as owned.
        public static Dictionary<string, ItemType> TestOwnedProducts { get; } = new Dictionary<string, ItemType>();
    }

    public interface IXFInAppBilling
    {
        string ReceiptData { get; }
        Task<bool> ConnectAsync();
        bool Disconnect();
        Task<List<InAppBillingProduct>> GetProductsAsync(List<string> productIds, ItemType itemType);
        Task<PurchaseResult> PurchaseAsync(string productId, ItemType itemType);
        Task<List<PurchaseResult>> GetPurchasesAsync(ItemType itemType);
        Task<bool> AcknowledgePurchase(string purchaseToken);
        Task<bool> CheckIfUserHasActiveSubscriptionAsync(string productId, ItemType itemType);
    }

    sealed class UnpaidBilling : IXFInAppBilling
    {
        static Dictionary<string, ItemType> Owned => CrossXFInAppBilling.TestOwnedProducts;

        static PurchaseResult OwnedPurchase(string id) => new PurchaseResult
        {
            Sku = id, PurchaseToken = id, OrderId = id, PurchaseState = PurchaseState.Purchased, IsAcknowledged = true,
            PurchaseDate = DateTime.UtcNow, ExpirationDate = DateTime.MaxValue
        };

        public string ReceiptData => string.Empty;

        /// <summary>
        /// Connecting always succeeds here without contacting any store, whereas the real plugin
        /// binds to the platform billing service, which can be unavailable.
        /// </summary>
        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public bool Disconnect() => true;

        /// <summary>
        /// Every requested id comes back as a product named after itself, with no price or
        /// description, and a null list gives an empty one; the real plugin asks the store, which
        /// returns only the products it knows, with localized prices.
        /// </summary>
        public Task<List<InAppBillingProduct>> GetProductsAsync(List<string> productIds, ItemType itemType) =>
            Task.FromResult((productIds ?? new List<string>()).Select(id => new InAppBillingProduct { ProductId = id, Name = id }).ToList());

        public Task<PurchaseResult> PurchaseAsync(string productId, ItemType itemType) =>
            Task.FromResult(productId != null && Owned.ContainsKey(productId) ? OwnedPurchase(productId)
                : new PurchaseResult { Sku = productId, PurchaseState = PurchaseState.UserCancelled });

        public Task<List<PurchaseResult>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult(Owned.Where(o => o.Value == itemType).Select(o => OwnedPurchase(o.Key)).ToList());

        public Task<bool> AcknowledgePurchase(string purchaseToken) => Task.FromResult(purchaseToken != null && Owned.ContainsKey(purchaseToken));

        public Task<bool> CheckIfUserHasActiveSubscriptionAsync(string productId, ItemType itemType) =>
            Task.FromResult(Owned.Any(o => o.Value == itemType && (productId == null || o.Key == productId)));
    }

    public class PurchaseResult
    {
        public string Sku { get; set; }
        public string PurchaseToken { get; set; }
        public string OrderId { get; set; }
        public DateTime PurchaseDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public PurchaseState PurchaseState { get; set; }
        public bool IsAcknowledged { get; set; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
        public string FreeTrialPeriod { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message) => PurchaseError = error;

        public PurchaseError PurchaseError { get; }
    }

    public enum ItemType { InAppPurchase, Subscription, Product }

    public enum PurchaseState { Unspecified, Purchased, Restored, UserCancelled, PurchasedPending, Deferred }

    public enum PurchaseError
    {
        AppStoreUnavailable, BillingUnavailable, PaymentInvalid, PaymentNotAllowed, GeneralError,
        ServiceUnavailable, ServiceTimeout, ServiceDisconnected, UserCancelled
    }
}
