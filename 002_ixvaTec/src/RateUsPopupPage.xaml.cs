/*
 * Shows a star-rating popup whose behaviour depends on the pagename mode passed in. In journal
 * mode it returns the rating and description to the caller through CallbackEvent. In exercise mode
 * it saves the rating when online. In upsell mode it sends high ratings to a store review and low
 * ones to feedback. The constructor sets up visibility and layout, OnAppearing runs the animations
 * and may load a stored rating, and Send_Clicked branches on RateType. Every closing path sets
 * Parent to null.
 */
using XamFormsAnimations;
using System;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using PopupEssentials;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfRating.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Fitness.Shared.Components.EventComponent;
using static Fitness.Shared.Components.NotificationComponent;
using static Fitness.Shared.Helpers.PageType;
using static Fitness.Shared.Helpers.PageType.pagename;
using static Fitness.Shared.Resx.AppRes;
using static Fitness.Shared.Helpers.Settings;
using static Fitness.Shared.Components.ExceptionComponent;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RateUsPopupPage : PopupPage
    {
        /// <summary>
        /// Carries the star value and description text; exercise mode passes an empty description,
        /// and journal mode raises it both on send and on close.
        /// </summary>
        public event EventHandler<(double rating, string description)> CallbackEvent;
        public pagename RateType { get; set; }
        public int ExerciseId { get; set; }
        public WorkoutLog WorkoutLog { get; set; }

        /// <summary>
        /// Exceptions here are reported rather than thrown, so a failure partway through still
        /// yields a page with the remaining setup skipped.
        /// </summary>
        public RateUsPopupPage(string title, pagename rateType, string subtitle = null, int exerciseId = 0, WorkoutLog workoutLog = null, bool isRightAligned = false, bool hasBackgroundColor = true)
        {
            try
            {
                InitializeComponent();

                RateType = rateType;
                WorkoutLog = workoutLog;
                ExerciseId = exerciseId;

                rating.RatingSettings = new SfRatingSettings
                {
                    RatedStroke = Color.FromHex(PreferredColor),
                    UnRatedStroke = Color.FromHex(PreferredColor),
                    RatedFill = Color.FromHex(PreferredColor),
                    UnRatedFill = Color.White,
                };

                lblSubTitle.Text = subtitle;
                lblSubTitle.IsVisible = !string.IsNullOrEmpty(subtitle);

                lblTitle.Text = title;

                // Only journal mode shows the trophy and editor; an existing log fills them in,
                // and a null Rating shows as 0 stars.
                if (rateType == myJournalPage)
                {
                    (trophyView.IsVisible, editorDesc.IsVisible) = (true, true);

                    if (workoutLog != null)
                    {
                        editorDesc.Text = workoutLog.description;
                        rating.Value = workoutLog.Rating ?? 0;
                    }
                }
                else
                {
                    (trophyView.IsVisible, editorDesc.IsVisible) = (false, false);
                }

                // Star size depends on the device idiom: phone 25, desktop 35, any other idiom
                // such as tablet 30.
                rating.ItemSize = Device.Idiom switch
                {
                    TargetIdiom.Phone => 25,
                    TargetIdiom.Desktop => 35,
                    _ => 30
                };

                // Upsell mode keeps the frame options from the XAML. A right-aligned popup in
                // another mode ends up vertically centred and horizontally at End, because the
                // next block overrides only the horizontal option.
                if (rateType != rateupsell)
                {
                    frmMain.VerticalOptions = frmMain.HorizontalOptions = LayoutOptions.Center;
                }

                if (isRightAligned)
                {
                    frmMain.HorizontalOptions = LayoutOptions.End;
                }

                // Without a background colour the page becomes transparent, and tapping outside
                // the frame closes it.
                if (!hasBackgroundColor)
                {
                    BackgroundColor = Color.Transparent;
                    CloseWhenBackgroundIsClicked = true;
                }
            }
            catch (Exception e)
            {
                e.Report("ratetype", rateType);
            }
        }

        /// <summary>
        /// Nothing awaits this async void method, so the try block is what catches failures from
        /// the animations or the lookup.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                await rating.Animate(new XamFormsAnimations.HeartAnimation());

                // trophyView is visible only in journal mode, so the flip runs only there.
                if (trophyView.IsVisible)
                {
                    await trophyView.Animate(new XamFormsAnimations.FlipAnimation
                    {
                        Delay = 100,
                        Duration = "1500",
                        Easing = XamFormsAnimations.EasingType.SinInOut
                    });
                }

                // The stored exercise rating is loaded after the animations, so it can replace the
                // stars the user first sees.
                if (RateType == ratingExercise)
                {
                    EntityRating exerciseRating = await LocalData.GetExerciseRating(ExerciseId);

                    if (exerciseRating != null)
                        rating.Value = exerciseRating.Rating;
                }
            }
            catch (Exception e)
            {
                e.Report("RateType", RateType);
            }
        }

        async void Send_Clicked(object sender, EventArgs args)
        {
            try
            {
                switch (RateType)
                {
                    case myJournalPage:
                        CallbackEvent?.Invoke(this, (rating.Value, editorDesc.Text));

                        await RemovePopup();
                        break;

                    case ratingExercise:
                        // When offline, only a toast is shown and the popup stays open so the user
                        // can retry.
                        if (!IsOnline())
                        {
                            ShowToast(NoInternet, false, "#00b200");
                        }
                        else
                        {
                            // The popup is closed and the callback raised before the save, so both
                            // happen even if NewRatedExercise throws. The cast truncates the
                            // rating, so 3.5 is stored as 3.
                            ShowToast(Saved, false);

                            CallbackEvent?.Invoke(this, (rating.Value, ""));

                            await RemovePopup();

                            using ixvaTecDB db = new(false);
                            await db.NewRatedExercise(ExerciseId, (int)rating.Value, this);
                        }
                        break;

                    case rateupsell:
                        await RemovePopup();

                        // A rating of 4 or more counts as positive, so 3.5 goes to feedback.
                        // Android builds that are not the Amazon app launch the in-app review and
                        // return without showing the confirmation popup.
                        if (rating.Value >= 4) // Send to store
                        {
                            TrackEvent("RatePopup-positive", "Stars", rating.Value.ToString());

                            if (Device.RuntimePlatform == "Android" && !IsAmazonApp)
                            {
                                DependencyService.Get<IInAppReview>().LaunchReview();
                                return;
                            }

                            await PromptDialogs.PushNewPopup(new RateUsConfirmationPopupPage(rating.Value));
                        }
                        else // Send a suggestions/complaint email
                        {
                            TrackEvent("RatePopup-negative", "Stars", rating.Value.ToString());

                            await PromptDialogs.PushNewPopup(new FeedBackPopupPage(rating.Value));
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                e.Report("RateType", RateType);
            }
        }

        /// <summary>
        /// Pops the RateUsPopupPage popups without animation, then detaches the page from its
        /// parent.
        /// </summary>
        async Task RemovePopup()
        {
            await PromptDialogs.PopAllPopupAsync<RateUsPopupPage>(Navigation, false);

            Parent = null;
        }

        /// <summary>
        /// Closing in journal mode still delivers the current values to the caller, the same as
        /// sending.
        /// </summary>
        async void Close_Clicked(object sender, EventArgs e)
        {
            if (RateType == myJournalPage)
                CallbackEvent?.Invoke(this, (rating.Value, editorDesc.Text));

            if (RateType == rateupsell)
                await UpdateRatingModal(1, null, null, null, null, true);

            // This pops every popup on the stack, not only this one.
            if (PopupNavigation.Instance.PopupStack.Any())
                await PopupNavigation.Instance.PopAllAsync();

            Parent = null;
        }

        /// <summary>
        /// Also clears Parent when the popup disappears by other means, such as the back button.
        /// </summary>
        protected override void OnDisappearing() // Close popup with the "Android back button"
        {
            base.OnDisappearing();

            Parent = null;
        }
    }
}
