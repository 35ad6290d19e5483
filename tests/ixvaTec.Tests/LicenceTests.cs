/*
 * Restores purchases with the store reporting nothing bought, then checks that the app is free and
 * unsubscribed. LicenseComponent then returns false for CreateEditWorkout at 3 but true at 2,
 * false for HistoricExercisesList even at 0, and true for WorkoutLog at 0.
 */
using System.Threading.Tasks;
using Fitness.Shared.Helpers;
using ixvaTec.Components;
using Xunit;
using static Fitness.Shared.Helpers.PageType;

namespace ixvaTec.Tests
{
    public class LicenceTests
    {
        public LicenceTests() => TestPhone.Init();

        [Fact]
        public async Task LimitedPages_StayLimited_WhenTheStoreAnswersUnpaid()
        {
            await UserAuthComponent.RestorePurchasesAsync(false, null);

            Assert.True(Settings.IsFreeVersion);
            Assert.False(Settings.IsSubscribed);
            Assert.False(await LicenseComponent.CheckIfTrialAndReturnMessage(3, pagename.CreateEditWorkout));
            Assert.True(await LicenseComponent.CheckIfTrialAndReturnMessage(2, pagename.CreateEditWorkout));
            Assert.False(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.HistoricExercisesList));
            Assert.True(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.WorkoutLog));
        }
    }
}
