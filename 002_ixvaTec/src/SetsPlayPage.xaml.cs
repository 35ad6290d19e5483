/*
 * Code-behind for a workout playback page that sets up its header, drawer and icon sizes when
 * built, and adapts its layout to the page size. Each size change recomputes fonts and icon style.
 * It also moves three overlay stacks between the bottom corners in portrait and the vertical
 * middle in landscape, doing so only when the orientation differs from the one last recorded in
 * IsVertical. On appearing, it prunes the navigation stack. Handlers lazily take the view model
 * from BindingContext, send the back button to the view model's workout-completion flow, and run
 * gauge animations on taps.
 */
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using XamFormsAnimations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetsPlayPage : ContentPage
    {
        /// <summary>
        /// Null until a handler first reads it from BindingContext; the cast throws if
        /// BindingContext holds any other non-null type.
        /// </summary>
        SetsPlayPageModel vm;
        public Fitness.Shared.Database.Akavache.WorkoutLog WorkoutLog { get; set; }
        /// <summary>
        /// Any exception during setup is reported with medium severity, and the page then pops
        /// itself.
        /// </summary>
        public SetsPlayPage(Fitness.Shared.Database.Akavache.WorkoutLog workoutLog)
        {
            try
            {
                InitializeComponent();

                //Hide the Back and Title Bar
                NavigationPage.SetHasNavigationBar(this, false);

                // Produces the number 30 followed by the localized long seconds sign.
                lbl30Sec.Text = $"{30.ToString()} {AppRes.SecSignLong}";

                SetTimerHeaderFontSize();

                //Set the Navigation Drawer width for desktop
                if(Device.Idiom == TargetIdiom.Desktop)
                {
                    // Only a starting value: OnSizeChanged later sets half the page width for
                    // every idiom that is neither phone nor tablet.
                    navigationDrawer.DrawerWidth = 400;
                }

                // Called here so the label fonts and the iconStyle resource exist before the first
                // size change.
                GetDynamicSizes();
            }
            catch (Exception ex)
            {
                ex.Report("SetsPlayPage", "InitializeComponent", Severity.Medium);
                Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Phones get the Micro named size for the timer header; all other idioms get Medium.
        /// </summary>
        void SetTimerHeaderFontSize()
        {
            NamedSize size = Device.Idiom == TargetIdiom.Phone ? NamedSize.Micro : NamedSize.Medium;
            lblTimerHeader.FontSize = Device.GetNamedSize(size, typeof(Label));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so pages pushed before this one are dropped each time it
            // shows.
            ClearStackBefore();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Three states: null means no orientation has been applied yet, so the first size change
        /// always repositions the overlays.
        /// </summary>
        public bool? IsVertical { get; set; } = null;

        void OnSizeChanged(System.Object sender, System.EventArgs e)
        {
            if (Device.Idiom != TargetIdiom.Phone && Device.Idiom != TargetIdiom.Tablet)
            {
                // Example: a desktop page 1200 wide gets a 600 wide drawer.
                navigationDrawer.DrawerWidth = Convert.ToSingle(Width / 2);
            }

            GetDynamicSizes();

            // Proportional rectangle (0, 1) with the -1 sizes and the All flag puts sl30Secs and
            // slSetNo at the bottom left and slComplete at the bottom right. A square page matches
            // neither branch.
            if (Height > Width && IsVertical != true)
            {
                AbsoluteLayout.SetLayoutBounds(sl30Secs, new Rectangle(0, 1, -1, -1));
                AbsoluteLayout.SetLayoutFlags(sl30Secs, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(slComplete, new Rectangle(1.0, 1, -1, -1));
                AbsoluteLayout.SetLayoutFlags(slComplete, AbsoluteLayoutFlags.All);


                AbsoluteLayout.SetLayoutBounds(slSetNo, new Rectangle(0, 1, -1, -1));
                AbsoluteLayout.SetLayoutFlags(slSetNo, AbsoluteLayoutFlags.All);

                // Example: width 400 gives a timer font of 40 and a pause label font of 80.
                lblTimer.FontSize = Width / 10;
                IsVertical = true;

                timerGauge.LblPauseTimer.FontSize = Width / 5;
            }

            else if (Height < Width && IsVertical != false)
            {
                // Landscape centers the same stacks vertically, and fonts scale from Height
                // instead, so a height of 360 gives 36 and 72.
                AbsoluteLayout.SetLayoutBounds(sl30Secs, new Rectangle(0, 0.5, -1, -1));
                AbsoluteLayout.SetLayoutFlags(sl30Secs, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(slComplete, new Rectangle(1.0, 0.5, -1, -1));
                AbsoluteLayout.SetLayoutFlags(slComplete, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(slSetNo, new Rectangle(0, 0.5, -1, -1));
                AbsoluteLayout.SetLayoutFlags(slSetNo, AbsoluteLayoutFlags.All);


                lblTimer.FontSize = Height / 10;
                IsVertical = false;

                timerGauge.LblPauseTimer.FontSize = Height / 5;
            }
            // Under 100 high, a height of 300 is requested for phones, 400 for tablets and 500 for
            // other idioms.
            if(Height <100)
            {
                HeightRequest = Device.Idiom == TargetIdiom.Phone ? 300 : Device.Idiom == TargetIdiom.Tablet ? 400 : 500;
            }

        }


        /// <summary>
        /// Example: a phone display 1080 wide moves past the 640 threshold, so it gets the Small
        /// size and 24 high icons. A 600 wide phone stays at Micro and 16.
        /// </summary>
        private void GetDynamicSizes()
        {
            var size = Device.Idiom == TargetIdiom.Phone ? NamedSize.Micro : NamedSize.Small;
            var iconSize = 16.0;
            if (DeviceDisplay.MainDisplayInfo.Width > 640)
            {
                size = NamedSize.Small;
                iconSize = Device.Idiom == TargetIdiom.Phone ? 24 : 36;
            }

            lblSmallTimer.FontSize = lblSetNo.FontSize = Device.GetNamedSize(size, typeof(Label));

            var style = new Style(typeof(SvgCachedImage))
            {
                Setters =
                    {
                        new Setter { Property = VisualElement.HeightRequestProperty, Value = iconSize },
                        new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                     }
            };

            // The style is stored in the page resources under the key iconStyle, replacing any
            // earlier one.
            Resources["iconStyle"] = style;
        }

        void ClearStackBefore()
        {
            // Every SetsPlayPage instance and the MainPage stay. Each other page has its
            // BindingContext cleared before it is removed.
            var NavigationToRemoveStack = Navigation.NavigationStack
                                       .Where(p => !(p is SetsPlayPage))
                                       .Where(p => !(p is MainPage))
                                       .ToList();

            if (NavigationToRemoveStack?.Count > 0)
            {
                foreach (var page in NavigationToRemoveStack)
                {
                    page.BindingContext = null;
                    Navigation.RemovePage(page);
                }
            }

        }

        /// <summary>
        /// Fires before Text changes. The small timer pulses only while the remaining time is
        /// strictly between 1 and 6 seconds, scaling to 0.8 and back over about 200 ms in total.
        /// </summary>
        async void lblTimer_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "Text")
            {
                if (vm is null)
                    vm = (SetsPlayPageModel)BindingContext;

                if (vm.TimeSpan.TotalSeconds > 1 && vm.TimeSpan.TotalSeconds < 6)
                {
                    //Scale Down
                    lblSmallTimer.AnchorX = 0.48;
                    lblSmallTimer.AnchorY = 0.48;
                    await lblSmallTimer.ScaleTo(0.8, 50, Easing.Linear);
                    await Task.Delay(100);
                    await lblSmallTimer.ScaleTo(1.0, 50, Easing.Linear);
                }
            }
        }

        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            if (vm is null)
                vm = (SetsPlayPageModel)BindingContext;

            // A new AkavacheDB is created on each tap. It supplies the info popup and is passed on
            // to ShowHelp.
            var db = new AkavacheDB();
            InfoPopup info = await db.GetInfoPopupAsync();
            await vm.ShowHelp(info, db, true);

            return;
        }

        /// <summary>
        /// Returning true cancels the default back navigation. The completion prompt runs on the
        /// main thread only when no popup is open, and both timer flags are cleared only if
        /// CompleteWorkoutLog returns true.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (vm is null)
            {
                vm = (SetsPlayPageModel)BindingContext;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any() == false && (vm != null))
                {
                    if (await vm.CompleteWorkoutLog(true, false, AppRes.Cancel))
                    {
                        if (vm._isTimerTaskRunning)
                        {
                            vm._isTimerTaskRunning = false;
                        }
                        if (vm.IsPauseTimerRunning)
                        {
                            vm.IsPauseTimerRunning = false;
                        }
                    }
                }
            });

            return true;
        }

        bool IsAnimating = false;

        /// <summary>
        /// Android flips the timer gauge, while other platforms make it jump.
        /// </summary>
        void btnAddSecs_ItemTapped(object sender, System.EventArgs e)
        {
            if (IsAnimating)
                return;

            IsAnimating = true;
            if (Device.RuntimePlatform == Device.Android)
            {
                timerGauge.Animate(new XamFormsAnimations.FlipAnimation());
            }
            else
            {
                timerGauge.Animate(new XamFormsAnimations.JumpAnimation());
            }

            IsAnimating = false;
        }

        /// <summary>
        /// Same pattern for the sets frame, sharing the IsAnimating flag with the gauge handler.
        /// </summary>
        void btnAddSet_ItemTapped(System.Object sender, System.EventArgs e)
        {
            if (IsAnimating)
                return;

            IsAnimating = true;

            if (Device.RuntimePlatform == Device.Android)
            {
                frmSets.Animate(new XamFormsAnimations.FlipAnimation());
            }
            else
            {
                frmSets.Animate(new XamFormsAnimations.JumpAnimation());
            }

            IsAnimating = false;
        }
    }
}
