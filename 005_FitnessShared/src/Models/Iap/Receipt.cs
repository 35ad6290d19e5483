/*
 * Plain purchase receipt record with the purchase token, user, id, bundle and transaction
 * identifiers, plus an IsSubscription flag.
 */
namespace Fitness.Shared.Models.Iap
{
    public class Receipt
    {
        public string PurchaseToken { get; set; }
        public string UserId { get; set; }
        public string Id { get; set; }
        public string BundleId { get; set; }
        public string TransactionId { get; set; }
        public bool IsSubscription { get; set; }
    }
}
