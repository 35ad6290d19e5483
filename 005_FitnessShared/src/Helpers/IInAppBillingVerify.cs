using System.Threading.Tasks;

namespace Fitness.Shared.Helpers
{
    /// <summary>
    /// Checks a store purchase with the server before the app unlocks it.
    /// </summary>
    public interface IInAppBillingVerify
    {
        Task<bool> VerifyPurchase(string signedData, string productId, string orderId, bool issub);
    }
}
