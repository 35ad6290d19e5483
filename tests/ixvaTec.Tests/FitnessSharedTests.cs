/*
 * Checks three parts of the shared library on the test phone that TestPhone.Init sets up in the
 * constructor. An object written through AkavacheDB must still be found after the user-account
 * blob cache is disposed and dropped. TranslateExtension must turn a resource key into its AppRes
 * text. IapComponent must report a product as owned only once the billing plugin's owned-product
 * table lists it.
 */
using System.Threading.Tasks;
using Akavache;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using Plugin.XFInAppBilling;
using Xunit;

namespace ixvaTec.Tests
{
    public class FitnessSharedTests
    {
        public FitnessSharedTests() => TestPhone.Init();

        [Fact]
        public async Task SavedObject_SurvivesReopeningTheCache_AndAMissingKeyGivesTheFallback()
        {
            Assert.True(await new AkavacheDB().NewWorkoutPurchase(7));

            // The cache is disposed and its static set to null, so the reads below go through a
            // cache opened anew rather than the instance that did the write.
            BlobCache.UserAccount.Dispose();
            BlobCache.UserAccount = null;

            var reopened = new AkavacheDB();
            Assert.True(await reopened.FindWorkoutPurchase(7));
            Assert.Empty(await reopened.GetProgramPurchases());
        }

        [Fact]
        public void TranslateExtension_GivesTheAppResText()
        {
            Settings.PreferredLanguageCode = "en";
            Settings.PreferredLanguageName = "en";

            var text = new TranslateExtension { Text = nameof(AppRes.AddExercise) }.ProvideValue(null);

            Assert.Equal(AppRes.AddExercise, text);
            Assert.NotEqual(nameof(AppRes.AddExercise), text);
        }

        [Fact]
        public async Task IapComponent_ReportsNotOwned_UntilTheStoreOwnsTheProduct()
        {
            var iap = new IapComponent(null);
            Assert.False(await iap.WasItemPurchased(ItemType.InAppPurchase, "fullversion"));

            CrossXFInAppBilling.TestOwnedProducts["fullversion"] = ItemType.InAppPurchase;
            try
            {
                Assert.True(await iap.WasItemPurchased(ItemType.InAppPurchase, "fullversion"));
            }
            finally
            {
                // The owned-product table is static and is seen by other tests, so it is emptied
                // even when the assertion fails.
                CrossXFInAppBilling.TestOwnedProducts.Clear();
            }
        }
    }
}
