/*
 * Drives a five-page onboarding carousel through CurrentIndex and two buttons. Init sets
 * IsFirstPage from a bool init value (true by default) and builds the pages. The CurrentIndex
 * setter switches the right button to the start text and disables the left button on the last
 * page. Both buttons end in SkipOnBoarding, which pops the page when it was opened from elsewhere.
 * On a first run it replaces the root navigation with the main or the authentication container.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using FreshMvvm;
using ixvaTec.Models;
using Xamarin.Forms;

namespace ixvaTec
{
    public class OnBoardingPageModel : FreshBasePageModel
    {
        /// <summary>
        /// False only when Init receives false. It decides whether finishing pops the page or
        /// switches root navigation.
        /// </summary>
        public bool IsFirstPage { get; set; }

        int currentIndex;

        bool _leftButtonEnabled;
        public bool LeftButtonEnabled
        {
            get => _leftButtonEnabled;
            set => SetProperty(ref _leftButtonEnabled, value);
        }
        string _rightButtonText;

        public string RightButtonText
        {
            get => _rightButtonText;
            set => SetProperty(ref _rightButtonText, value);
        }

        public int CurrentIndex
        {
            get => currentIndex;
            set
            {
                // Nothing is raised when the value is unchanged, so setting 0 again in Init does
                // not update the buttons; Init sets them itself.
                if (currentIndex != value)
                {

                    currentIndex = value;
                    // With five pages the last index is 4, where the left button is disabled and
                    // the right button shows the start text.
                    if (currentIndex == OnBoardings.Count - 1)
                    {
                        LeftButtonEnabled = false;
                        RightButtonText = AppRes.SpeechSetStart;
                    }
                    else
                    {
                        LeftButtonEnabled = true;
                        RightButtonText = AppRes.Next;
                    }

                    RaisePropertyChanged();
                }
            }
        }

        public ObservableCollection<OnBoarding> OnBoardings { get; set; }


        public Command LeftButtonCmd =>
            new Command(async () =>
             {
                 await SkipOnBoarding();

             });

        async Task SkipOnBoarding()
        {
            if (!IsFirstPage)
            {
                await CoreMethods.PopPageModel();
                return;
            }

            // Logged-in users and builds with IsAmazonApp set go straight to the default
            // navigation container.
            if (Settings.IsLoggedIn || Settings.IsAmazonApp)
            {

                CoreMethods.SwitchOutRootNavigation("DefaultNavigationServiceName");
            }
            else
            {
                var loginPage = FreshPageModelResolver.ResolvePageModel<LoginPageModel>(true);
                // Building the FreshNavigationContainer registers it under
                // "AuthenticationContainer", which must happen before SwitchOutRootNavigation
                // looks that name up.
                var login = new FreshNavigationContainer(loginPage, "AuthenticationContainer");
                CoreMethods.SwitchOutRootNavigation("AuthenticationContainer");
            }
        }

        public Command RightButtonCmd =>
            new Command(async () =>
             {
                 // On the last page the right button finishes onboarding; on earlier pages it
                 // advances one page, and the setter updates the buttons.
                 if (currentIndex == OnBoardings.Count - 1)
                 {
                     await SkipOnBoarding();
                 }
                 else
                 {
                     CurrentIndex++;
                 }

             });

        public override void Init(object initData)
        {
            base.Init(initData);
            // Any non-bool init data, or none, is treated as the first-run case.
            if (initData != null && initData is bool)
            {
                var isFirstPage = (bool)initData;
                IsFirstPage = isFirstPage;
            }
            else
            {
                IsFirstPage = true;
            }

            OnBoardings = new ObservableCollection<OnBoarding>()
            {
                new OnBoarding(){Order = 1, Image = "resource://ixvaTec.Images.Onboarding.tracker.svg",Text = AppRes.Onboarding1},
                new OnBoarding(){Order = 2, Image = "resource://ixvaTec.Images.Onboarding.workingout.svg",Text = AppRes.Onboarding2},
                new OnBoarding(){Order = 3, Image = "resource://ixvaTec.Images.Onboarding.health_habit.svg",Text = AppRes.Onboarding3},
                new OnBoarding(){Order = 4, Image = "resource://ixvaTec.Images.Onboarding.stats.svg",Text = AppRes.Onboarding4},
                new OnBoarding(){Order = 5, Image = "resource://ixvaTec.Images.Onboarding.goals.svg",Text = AppRes.Onboarding5},
            };
            RaisePropertyChanged(nameof(OnBoardings));
            // Set directly because currentIndex already starts at 0, so the setter call below
            // leaves the buttons unchanged on the first Init.
            RightButtonText = AppRes.Next;
            LeftButtonEnabled = true;
            CurrentIndex = 0;
        }
    }
}
