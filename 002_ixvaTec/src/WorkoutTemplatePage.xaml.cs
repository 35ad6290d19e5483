/*
 * Shows a workout's exercises in a Syncfusion list on a tabbed page. It fades the slTrack element
 * out while the list scrolls down and back in when it scrolls up, and swaps list templates when
 * the page flips between portrait and landscape. OnAppearing takes the view model from
 * BindingContext and, for an unlocked workout, calls ShowHelp, which uses a stored flag so the
 * help popup appears on its own only once. The help button forces the popup again. Handler errors
 * are passed to ExceptionComponent.Report instead of being rethrown.
 */
using XamFormsAnimations;
using System;
using System.Threading.Tasks;
using System.Linq;
using FFImageLoading.Transformations;
using Xamarin.Essentials;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;
using Syncfusion.DataSource;
using ixvaTec.Pages.ContentViews.Shared;
using Fitness.Shared.Components;
using Fitness.Shared.Resx;
using Syncfusion.XForms.Buttons;
using Fitness.Shared.Helpers;
using Fitness.Shared.Database.Model;
using FFImageLoading.Forms;
using Fitness.Shared;
using PopupEssentials;
using Fitness.Shared.Database;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutTemplatePage : TabbedPage
    {
        
        /// <summary>
        /// Scroll offset from the previous scroll event, compared with the next one to tell the
        /// scroll direction; it starts at 0, so the first event shows slTrack.
        /// </summary>
        double previousOffset = 0;
        public bool PopupIsActive { get; set; }
        public WorkoutTemplatePageModel _viewmodel { get; set; }
        public WorkoutTemplatePage()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Visibility last applied to slTrack, so a fade only runs when the state actually changes.
        /// </summary>
        private bool previousVisibility = true;
        void ScrollRows_Changed(object sender, ScrollStateChangedEventArgs e)
        {
            try
            {
                var newVisibility = true;

                // VisualContainer and its ScrollOffset are read by reflection using the property
                // name; if either property is missing, First throws and the catch reports it.
                var visualContainer = this.listWorkoutExercises.GetType().GetRuntimeProperties().First(p => p.Name == "VisualContainer").GetValue(this.listWorkoutExercises) as VisualContainer;

                var y1 = (double)visualContainer.GetType().GetRuntimeProperties().First(p => p.Name == "ScrollOffset").GetValue(visualContainer);

                // Example: previous offset 120 and now 80 means scrolling up, so show; now 150
                // means scrolling down, so hide; an equal offset keeps the current state. A
                // previous offset of 0 always shows.
                if (previousOffset > 0)
                {
                    if (previousOffset > y1)
                    {
                        newVisibility = true;
                    }
                    else if (previousOffset == y1)
                    {
                        newVisibility = previousVisibility;
                    }
                    else
                    {
                        newVisibility = false;
                    }
                }
                else
                {
                    newVisibility = true;
                }

                // Restricting the animation to real changes keeps every scroll event from
                // restarting the fade.
                if (previousVisibility != newVisibility)
                {
                    previousVisibility = newVisibility;
                    if (newVisibility == false)
                        slTrack.Animate(new XamFormsAnimations.FadeToAnimation() { Duration = "1000", Opacity = 0, Easing = XamFormsAnimations.EasingType.BounceOut });
                    else
                        slTrack.Animate(new XamFormsAnimations.FadeToAnimation() { Duration = "1000", Opacity = 100, Easing = XamFormsAnimations.EasingType.BounceIn });
                }

                // Saved on every event, even when visibility did not change, so the next
                // comparison uses the latest position.
                previousOffset = y1;
            }
            catch(Exception ex) 
            {
                ExceptionComponent.Report(ex, "ScrollRows_Changed", "WorkouttemplatePage.xaml.cs");
            }
        }
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                _viewmodel = (WorkoutTemplatePageModel)BindingContext;
                // ShowHelp sets PopupIsActive, and nothing here resets it, so after the popup
                // opens, later appearances skip the help check.
                if (!PopupIsActive)
                    if (_viewmodel.Workout != null && _viewmodel.Workout.isLocked == false)
                        await ShowHelp();

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "vm", _viewmodel);
            }
        }
        private async Task ShowHelp(bool Show = false)
        {
            var db = new AkavacheDB();
            var ip = await db.GetInfoPopupAsync();
            // The popup opens when the stored flag is not yet set or when Show forces it. The flag
            // is saved as true before the popup opens, so it will not open on its own again.
            if (!ip.WorkoutTemplate | Show)
            {
                PopupIsActive = true;
                ip.WorkoutTemplate = true;
                await db.Save(ip, "InfoPopup", true);
                slTrack.IsVisible = true;
                

                var m = "* " + AppRes.InfoPrintWorkout + Environment.NewLine;
                m += "* " + AppRes.InfoWorkoutInfo + Environment.NewLine;
                m += "* " + AppRes.InfoShareWorkout + Environment.NewLine;
                m += "* " + AppRes.InfoSchedule;
            
                // A TrackWorkout label is passed only when the current tab's title equals the
                // upper-cased Workout resource; otherwise the argument is null.
                await PromptDialogs.PushNewPopup(new InfoPopupPage(null,m,null, CurrentPage.Title == AppRes.Workout.ToUpper() ? AppRes.TrackWorkout : null, null),Navigation );
            }
        }

        private async void btnHelp_Clicked(object sender, EventArgs e)
        {
            await ShowHelp(Show: true);
        }

        /// <summary>
        /// Null until the first layout pass, so both orientation branches treat null as needing
        /// setup.
        /// </summary>
        public bool? IsVertical { get; set; } = null;

        void OnSizeChanged(object sender, EventArgs e)
        {
            GetLayout();
        }

        void GetLayout()
        {
            try
            {
                // Example: a 400×800 page takes the portrait branch. An equal height and width
                // matches neither branch and leaves the layout as it is.
                if (Height > Width)
                {
                    if (IsVertical == null || IsVertical == false)
                    {
                        this.IsVertical = true;
                        // In portrait the info header moves inside the list as its HeaderTemplate,
                        // so the separate header view is hidden; landscape reverses this.
                        this.ucWorkoutInfoHeader.IsVisible = false;
                        this.listWorkoutExercises.Orientation = Orientation.Vertical;
                        this.listWorkoutExercises.ItemTemplate = new DataTemplate(() =>
                        {
                            return new _workoutTemplate();
                        });
                        this.listWorkoutExercises.HeaderTemplate = new DataTemplate(typeof(_workoutInfoHeader));
                    }
                }
                else if (Height < Width)
                {
                   

                    if (IsVertical == null || IsVertical == true)
                    {
                        this.IsVertical = false;
                        this.listWorkoutExercises.Orientation = Orientation.Horizontal;
                        this.listWorkoutExercises.ItemTemplate = new DataTemplate(() =>
                        {
                            return new _workoutTemplateHorizontal();
                        });
                        this.ucWorkoutInfoHeader.IsVisible = true;
                        this.listWorkoutExercises.HeaderTemplate = null;
                    }
                }
            }
            catch (Exception ex)
            {
      
                ExceptionComponent.Report(ex, $"Height/Width:", Height.ToString() + "/" + Width.ToString());
            }
        }

    }
}
