/*
 * Verifies an Android in-app purchase with the app's backend. It packs the purchase into a Receipt
 * tagged with the signed-in user and the package name, posts it to "google/verify" and returns the
 * backend's boolean answer.
 */
using System.Threading.Tasks;
using Fitness.Shared.Database;
using Fitness.Shared.Helpers;
using Fitness.Shared.Models.Iap;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(ixvaTec.Droid.IapVerify))]

namespace ixvaTec.Droid
{
	public class IapVerify : IInAppBillingVerify
	{
		public async Task<bool> VerifyPurchase(string signedData, string productId, string orderId, bool issub)
		{
			// The signed data is sent as PurchaseToken and the order id as TransactionId.
			var receipt = new Receipt { UserId = Fitness.Shared.Helpers.Settings.UserAuthId, IsSubscription = issub, BundleId = AppInfo.PackageName, Id = productId, TransactionId = orderId, PurchaseToken = signedData };

			ApiMaster Api = new ApiMaster();
			bool result = await Api.InAppPurchaseVerify("google/verify", receipt);

			return result;
		}
	}
}
