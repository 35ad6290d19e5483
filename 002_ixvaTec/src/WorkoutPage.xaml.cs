/*
 * Code-behind for a tabbed page that shows a workout's exercises in a Syncfusion SfListView. On
 * scroll it reads the list's scroll offset through reflection, then fades the slTrack panel out
 * when the user scrolls down and back in when they scroll up. A long press on a footer clears
 * grouping and asks the view model to delete that data. A long press on a row hands the exercise
 * mapping to the view model, and swipes in progress suppress both. Size changes switch the list
 * between vertical and horizontal layouts by swapping its templates and header.
 */
using XamFormsAnimations;
using System;
using System.Linq;
using System.Reflection;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutPage : TabbedPage
    {
        /// <summary>
        /// Taken from BindingContext on first use in OnAppearing or list_ItemHolding;
        /// btnHelp_Clicked reads it null-conditionally.
        /// </summary>
        public WorkoutPageModel vm { get; set; }
        public bool PopupIsActive { get; private set; }

        /// <summary>
        /// Offset seen at the previous scroll event; it starts at 0, so the first event always
        /// counts as visible.
        /// </summary>
        double previousOffset;
        /// <summary>
        /// Whether slTrack was last faded in; it starts true, so no fade-in runs before a fade-out
        /// has happened.
        /// </summary>
        bool previousVisibility = true;

        public WorkoutPage()
        {
            InitializeComponent();
        }

        private void ScrollRows_Changed(object sender, ScrollStateChangedEventArgs e)
        {
            try
            {
                bool isVisible = true;

                // Both VisualContainer and ScrollOffset are found by name at runtime; First throws
                // if either is missing, and the catch below reports it.
                var propertyInfo = list.GetType().GetRuntimeProperties().First(p => p.Name == "VisualContainer");
                var container = propertyInfo.GetValue(list) as VisualContainer;

                var scrollPropertyInfo = container.GetType().GetRuntimeProperties().First(p => p.Name == "ScrollOffset");
                var currentScrollOffset = (double)scrollPropertyInfo.GetValue(container);

                // For example, with a previous offset of 120, a current 80 means scrolling up and
                // shows the panel, 200 hides it, and 120 keeps the last state; a previous offset
                // of 0 always shows it.
                if (previousOffset > 0)
                {
                    if (previousOffset > currentScrollOffset)
                    {
                        isVisible = true;
                    }
                    else if (previousOffset == currentScrollOffset)
                    {
                        isVisible = previousVisibility;
                    }
                    else
                    {
                        isVisible = false;
                    }
                }
                else
                {
                    isVisible = true;
                }

                // Animating only on a change keeps repeated events in the same direction from
                // restarting the fade.
                if (previousVisibility != isVisible)
                {
                    previousVisibility = isVisible;

                    if (isVisible)
                    {
                        slTrack.Animate(new XamFormsAnimations.FadeToAnimation()
                        {
                            Duration = "1000",
                            Opacity = 100,
                            Easing = XamFormsAnimations.EasingType.BounceIn
                        });
                    }
                    else
                    {
                        slTrack.Animate(new XamFormsAnimations.FadeToAnimation()
                        {
                            Duration = "1000",
                            Opacity = 0,
                            Easing = XamFormsAnimations.EasingType.BounceOut
                        });
                    }
                }

                // Stored after every event, whether or not visibility changed.
                previousOffset = currentScrollOffset;
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "ScrollRows_Changed", "WorkouttemplatePage.xaml.cs");
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                if (vm == null)
                    vm = (WorkoutPageModel)BindingContext;

                // Workouts flagged IsOthers get no add button.
                if (vm.Workout.IsOthers)
                {
                    btnAdd.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }
        }

        async void list_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            // isSwiping is set by list_Swiping and cleared by list_SwipeEnded, so a hold during a
            // swipe does nothing.
            if (!isSwiping)
            {
                if (vm == null)
                    vm = ((WorkoutPageModel)BindingContext);

                if (e.ItemType == Syncfusion.ListView.XForms.ItemType.Footer)
                {
                    // Grouping is cleared before the footer's data is deleted.
                    list?.DataSource?.GroupDescriptors?.Clear();

                    await vm.DeleteData(e.ItemData);
                }
                else
                {
                    // The as cast yields null when ItemData is not a WorkoutExerciseMapping, and
                    // that null is what LongTapActions receives.
                    var exeMap = e.ItemData as WorkoutExerciseMapping;

                    await vm.LongTapActions(exeMap);
                }
            }
        }

        public bool isSwiping { get; set; }
        private void list_Swiping(object sender, SwipingEventArgs e)
        {
            isSwiping = true;
        }

        private void list_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            isSwiping = false;
            // The threshold is 250 on phones, 300 on tablets and 350 otherwise; a swipe of 280
            // resets on a phone but stays open on a tablet.
            var offset = Device.Idiom == TargetIdiom.Phone ? 250 : (Device.Idiom == TargetIdiom.Tablet ? 300 : 350);

            if (e.SwipeOffset > offset)
            {
                (list as SfListView).ResetSwipe();
            }
        }

        private void btnHelp_Clicked(object sender, EventArgs e)
        {
            // A null vm or Workout does not equal true, so the add button is shown in that case.
            btnAdd.IsVisible = vm?.Workout?.IsOthers != true;
            btnTrack.IsVisible = true;
        }

        /// <summary>
        /// Null until the first layout, so the first GetLayout call applies whichever orientation
        /// fits.
        /// </summary>
        public bool? IsVertical { get; set; }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            GetLayout();
        }

        void GetLayout()
        {
            try
            {
                // Templates are rebuilt only when the orientation actually flips; equal height and
                // width change nothing.
                if (Height > Width && (IsVertical == null || IsVertical == false))
                {
                    IsVertical = true;

                    (list as SfListView).Orientation = Orientation.Vertical;
                    (list as SfListView).ItemTemplate = new DataTemplate(() =>
                    {
                        return new Pages.ContentViews.Shared._workoutTemplate();
                    });
                    (list as SfListView).HeaderTemplate = new DataTemplate(typeof(Pages.ContentViews.Shared._workoutInfoHeader));
                    // In vertical mode the info header sits inside the list as its HeaderTemplate,
                    // so the standalone header is hidden; horizontal mode reverses this.
                    ucWorkoutInfoHeader.IsVisible = false;
                }
                else if (Height < Width && (IsVertical == null || IsVertical == true))
                {
                    IsVertical = false;

                    (list as SfListView).Orientation = Orientation.Horizontal;
                    (list as SfListView).ItemTemplate = new DataTemplate(() =>
                    {
                        return new Pages.ContentViews.Shared._workoutTemplateHorizontal();
                    });

                    ucWorkoutInfoHeader.IsVisible = true;
                    (list as SfListView).HeaderTemplate = null;
                }
            }
            catch (Exception ex)
            {
                // The page dimensions are sent as context for the failure.
                ExceptionComponent.Report(ex, "Height/Width:", Height.ToString() + "/" + Width.ToString());
            }
        }
    }
}
