/*
 * Code-behind for a Xamarin.Forms page that shows a workout log's exercises in a Syncfusion list
 * view bound to a WorkoutLogPageModel. On appearing, it trims duplicate log pages and SetsPlayPage
 * instances from the navigation stacks, loads data through the view model, and then either jumps
 * to set playback or clears the selection and any open popups. Size changes switch the list
 * between vertical and horizontal templates. Scrolling fades the action controls in or out by
 * comparing the list's scroll offset, read through reflection, with the previous offset. Swipe
 * state is tracked so that a hold gesture during a swipe is ignored.
 */
using XamFormsAnimations;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model.Shared;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms.Control.Helpers;
using XFNumericUpDownEntry.Shared;
using ixvaTec.Pages.ContentViews.Shared;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutLogPage : ContentPage
    {
        /// <summary>
        /// Null until OnAppearing, List_ItemHolding, ScrollToIndex or BtnHelp_Clicked copies
        /// BindingContext into it; after that the same instance is reused.
        /// </summary>
        public WorkoutLogPageModel vm { get; set; }
        public WorkoutLogPage()
        {
            // A failure while inflating the XAML is reported rather than rethrown, so the
            // constructor still goes on to SizedLayout.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex, nameof(WorkoutLogPage), nameof(InitializeComponent), Fitness.Shared.Components.Severity.High);
            }
            SizedLayout();
        }

        /// <summary>
        /// Keeps one WorkoutLogPage on the navigation stack and detaches and removes play pages, so
        /// returning here does not leave older pages or play screens behind it.
        /// </summary>
        void ClearStackBefore()
        {
            var pagesToRemove = Navigation.NavigationStack.Where(p => p is WorkoutLogPage).ToList();
            if (pagesToRemove != null)
            {


                // Only exactly two instances trigger a removal, and the older one at index 0 goes;
                // with three copies, none are removed.
                if (pagesToRemove.Count() == 2)
                {
                    Navigation.RemovePage(pagesToRemove[0]);
                }
            }
            var focusPages = Navigation.NavigationStack.Where(p => p is SetsPlayPage).ToList();
            if (focusPages?.Count > 0)
            {
                foreach (var item in focusPages)
                {
                    // The binding context is detached before removal so the removed page stops
                    // reacting to view model changes.
                    item.BindingContext = null;
                    Navigation.RemovePage(item);
                }
            }

            var focusModalPages = Navigation.ModalStack.Where(p => p is SetsPlayPage).ToList();
            if (focusModalPages?.Count > 0)
            {
                foreach (var item in focusModalPages)
                {
                    item.BindingContext = null;
                    // PopModalAsync removes only the top modal, so a SetsPlayPage lower in the
                    // modal stack has its BindingContext cleared but stays in place.
                    if (Navigation.ModalStack.LastOrDefault() == item)
                    {
                        Navigation.PopModalAsync(false);
                    }
                }
            }
        }

        /// <summary>
        /// Overrides the "NameStyle" and "LabelStyle" resources with smaller fonts only when
        /// App.PhoneSizeInInches is in [3, 5); for example, 4.7 gets 8-point labels, while 5.0
        /// keeps the XAML styles.
        /// </summary>
        void SizedLayout()
        {


            if (App.PhoneSizeInInches >= 3 && App.PhoneSizeInInches < 5)
            {
                // phone small screen
                Style lableStyle = new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{ Property = Label.TextColorProperty, Value = Color.White},
                        new Setter{ Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center},
                        new Setter{ Property=VisualElement.BackgroundColorProperty,Value= Color.Black}
                    }
                };

                // The font size is added after the initializer, giving the label style four
                // setters in total.
                lableStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 8 });
                Style nameStyle = new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{ Property = Label.FontSizeProperty, Value = 14},
                        new Setter{ Property = Label.LineBreakModeProperty, Value = LineBreakMode.NoWrap},
                        new Setter{ Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},

                    }
                };

                Resources["NameStyle"] = nameStyle;
                Resources["LabelStyle"] = lableStyle;
            }

            
        }
        /// <summary>
        /// Scroll state carried between ScrollRows_Changed calls; an offset of 0 means the start or
        /// the top, which always counts as visible.
        /// </summary>
        double previousOffset = 0;
        bool previousVisibility = true;

        void ScrollRows_Changed(object sender, ScrollStateChangedEventArgs e)
        {
            try
            {
                bool visibility = true;
                // VisualContainer and ScrollOffset are looked up by property name; if either is
                // absent, First throws, and the catch below reports the error.
                var visul = list.GetType().GetRuntimeProperties().First(p => p.Name == "VisualContainer");
                var visualContainer = visul.GetValue(list) as VisualContainer;
                var p = visualContainer.GetType().GetRuntimeProperties().First(pro => pro.Name == "ScrollOffset");
                var offset = (double)p.GetValue(visualContainer);

                // A smaller offset than before shows the controls, an equal one keeps the last
                // state, and a larger one hides them; for example, 80 then 120 hides, and 120 then
                // 80 shows.
                if (previousOffset > 0)
                {
                    if (previousOffset > offset)
                    {
                        visibility = true;
                    }
                    else if (previousOffset == offset)
                    {
                        visibility = previousVisibility;
                    }
                    else
                    {
                        // swiped down, hide controls
                        visibility = false;

                    }
                }
                else
                {
                    visibility = true;
                }

                // Fades run only when visibility flips, so a stream of scroll events in one
                // direction does not restart the animation each time.
                if (previousVisibility != visibility)
                {
                    previousVisibility = visibility;
                    if (visibility)
                    {
                        // Only one of slComplete or slTrack is faded, chosen by whether the log is
                        // completed; btnAdd fades in both cases.
                        if (!vm.WorkoutLog.IsCompleted)
                        {
                            slComplete.Animate(
                                    new XamFormsAnimations.FadeToAnimation
                                    {
                                        Duration = "1000",
                                        Opacity = 100,
                                        Easing = XamFormsAnimations.EasingType.Linear

                                    }
                            );
                        }
                        else
                        {
                            slTrack.Animate(
                                    new XamFormsAnimations.FadeToAnimation
                                    {
                                        Duration = "1000",
                                        Opacity = 100,
                                        Easing = XamFormsAnimations.EasingType.Linear

                                    }
                            );
                        }

                        btnAdd.Animate(
                                new XamFormsAnimations.FadeToAnimation
                                {
                                    Duration = "1000",
                                    Opacity = 100,
                                    Easing = XamFormsAnimations.EasingType.Linear

                                }
                        );

                    }
                    else
                    {
                        // The hide branch picks the same control as the show branch, so the pair
                        // stays consistent as IsCompleted stays the same.
                        if (!vm.WorkoutLog.IsCompleted)
                        {
                            slComplete.Animate(
                                    new XamFormsAnimations.FadeToAnimation
                                    {
                                        Duration = "1000",
                                        Opacity = 0,
                                        Easing = XamFormsAnimations.EasingType.SinOut

                                    }
                            );
                        }
                        else
                        {
                            slTrack.Animate(
                                    new XamFormsAnimations.FadeToAnimation
                                    {
                                        Duration = "1000",
                                        Opacity = 0,
                                        Easing = XamFormsAnimations.EasingType.SinOut

                                    }
                            );
                        }

                        btnAdd.Animate(
                                new XamFormsAnimations.FadeToAnimation
                                {
                                    Duration = "1000",
                                    Opacity = 0,
                                    Easing = XamFormsAnimations.EasingType.SinOut

                                }
                        );
                    }
                }

                // The offset is stored on every event, even when visibility is unchanged, so the
                // next comparison is always against the latest position.
                previousOffset = offset;


            }
            catch (Exception ex)
            {
                // The report carries the current exercise list for context.
                ExceptionComponent.Report<System.Collections.ObjectModel.ObservableCollection<WorkoutLogExerciseMapping>>(ex, "WorkoutLogpage ScrollRows_Changed", vm.WorkoutExercises);

            }
        }



        /// <summary>
        /// Holds are ignored while isSwiping is true; List_Swiping sets it and List_SwipeEnded
        /// clears it.
        /// </summary>
        async void List_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            if (!isSwiping)
            {
                if (this.vm == null)
                {
                    this.vm = (WorkoutLogPageModel)this.BindingContext;
                }
                // Holding a footer clears the grouping before DeleteData gets the footer's data;
                // any other item is cast to WorkoutLogExerciseMapping (null if the cast fails) and
                // passed to LongTapActions.
                if (e.ItemType == ItemType.Footer)
                {

                    list?.DataSource?.GroupDescriptors?.Clear();
                    await vm.DeleteData(e.ItemData);
                }
                else
                {
                    WorkoutLogExerciseMapping wel = e.ItemData as WorkoutLogExerciseMapping;
                    await vm.LongTapActions(wel);
                }
            }

        }

        /// <summary>
        /// Stack cleanup runs before data loading; after loading, ContinuePlay decides between
        /// redirecting to playback and staying on the list.
        /// </summary>
        protected async override void OnAppearing()

        {
            ClearStackBefore();

            base.OnAppearing();
            try
            {
                if (this.vm == null)
                {
                    this.vm = (WorkoutLogPageModel)this.BindingContext;
                }
                await vm.GetInitialData();

                
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<System.Collections.ObjectModel.ObservableCollection<WorkoutLogExerciseMapping>>(ex, "WorkoutLogpage onappearing", vm.WorkoutExercises);
            }

            // This runs even if GetInitialData threw, using whatever exercises the view model
            // already holds.
            if (vm.WorkoutExercises?.Count > 0)
            {
                if (vm.WorkoutLog.ContinuePlay)
                {
                    await vm.RedirectToSetsPlay();

                }
                else
                {
                    try
                    {
                        // Clearing the selection prevents an item from being shown as selected
                        // when the user comes back from another page.
                        list.SelectedItem = null;
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report<System.Collections.ObjectModel.ObservableCollection<WorkoutLogExerciseMapping>>(ex, "WorkoutLogpage onappearing 2", vm.WorkoutExercises);
                    }

                    try
                    {
                        // if popups stack is not empty
                        if (PopupNavigation.Instance.PopupStack.Any())
                        {
                            // dismiss popups
                            await PopupNavigation.Instance.PopAllAsync();

                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report<System.Collections.ObjectModel.ObservableCollection<WorkoutLogExerciseMapping>>(ex, "WorkoutLogpage popup popall", vm.WorkoutExercises);
                    }


                }



            }
            // ContinuePlay is reset after each appearance, so the next appearance redirects only
            // if something sets it again.
            vm.WorkoutLog.ContinuePlay = false;

        }




        void OnSizeChanged(object sender, EventArgs e)
        {
            GetLayout();
        }
        /// <summary>
        /// Null before the first layout, so the first size change always applies one of the two
        /// orientations.
        /// </summary>
        public bool? IsVertical { get; set; }

        void GetLayout()
        {
            try
            {
                // Portrait uses the vertical template with the info header inside the list;
                // landscape moves the header out to UcWorkoutInfoHeader. Equal height and width
                // changes nothing.
                if (this.Height > this.Width)
                {
                    // This check stops the templates from being rebuilt on every size change
                    // within the same orientation.
                    if (IsVertical == null || IsVertical == false)
                    {
                        IsVertical = true;
                        list.Orientation = Orientation.Vertical;
                        list.ItemTemplate = new DataTemplate(() => new _workoutTemplate());
                        list.HeaderTemplate = new DataTemplate(typeof(_workoutLogInfoHeader));
                        UcWorkoutInfoHeader.IsVisible = false;
                    }
                }
                if (this.Height < this.Width)
                {
                    if (IsVertical == null || IsVertical == true)
                    {

                        IsVertical = false;
                        list.Orientation = Orientation.Horizontal;
                        list.ItemTemplate = new DataTemplate(() => new _workoutTemplateHorizontal());
                        UcWorkoutInfoHeader.IsVisible = true;
                        list.HeaderTemplate = null;
                    }

                }
            }
            catch (Exception ex)
            {
                // The report records the page's height and width at the time of the failure.
                ExceptionComponent.Report<string>(ex, "Height/Width:", $"{ this.Height }/{ this.Width}");

            }

        }

        /// <summary>
        /// Shared with List_ItemHolding to suppress hold actions while a swipe is in progress.
        /// </summary>
        public bool isSwiping { get; set; }
        void List_Swiping(object sender, SwipingEventArgs e)
        {
            isSwiping = true;
        }
        void List_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            isSwiping = false;
            // The threshold depends on device idiom: 250 for phones, 300 for tablets and 350
            // otherwise; for example, a tablet swipe of 320 passes it.
            var deletingLimit = Device.Idiom == TargetIdiom.Phone ? 250
                : Device.Idiom == TargetIdiom.Tablet ? 300 : 350;

            if (e.SwipeOffset > deletingLimit)
            {
                // Past the threshold, the swipe is reset without animation instead of leaving the
                // swipe view open.
                list.ResetSwipe(false);

            }
        }



        /// <summary>
        /// When a new ItemsSource arrives and the list has display items, it scrolls to the first
        /// unfinished exercise.
        /// </summary>
        void List_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {


            if (e.PropertyName == nameof(list.ItemsSource))
            {
                if (list.ItemsSource != null)
                {
                    if (list.DataSource?.DisplayItems?.Count > 0)
                    {
                        ScrollToIndex();
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls so the first incomplete exercise is in view, or scrolls to the end when every
        /// exercise is complete.
        /// </summary>
        void ScrollToIndex()
        {
            try
            {
                if (this.vm == null)
                {
                    this.vm = (WorkoutLogPageModel)this.BindingContext;
                }
                if (vm.WorkoutExercises?.Count > 0)
                {
                    int removeOffset = 1;
                    // Exercises are checked in collection order, so an earlier incomplete item
                    // wins over later ones.
                    var selectedExercise = vm.WorkoutExercises?.Where(eg => !eg.IsCompleted)?.FirstOrDefault();

                    if (selectedExercise != null)
                    {
                        // The index comes from DisplayItems rather than WorkoutExercises, because
                        // display rows can differ from the source list; IndexOf gives -1 if the
                        // item is not displayed.
                        removeOffset = list.DataSource.DisplayItems.IndexOf(selectedExercise);

                    }
                    else
                    {
                        // scroll to end
                        removeOffset = vm.WorkoutExercises != null ? vm.WorkoutExercises.Count() : 1;
                    }
                    (list.LayoutManager as LinearLayout).ScrollToRowIndex(removeOffset, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<ObservableCollection<WorkoutLogExerciseMapping>>(ex, "WorkoutLogpag ScrollTo", vm.WorkoutExercises);
            }
        }

        /// <summary>
        /// Shows btnAdd, and shows btnComplete only while the workout log is not completed.
        /// </summary>
        void BtnHelp_Clicked(object sender, EventArgs e)
        {
            btnAdd.IsVisible = true;
            if (this.vm == null)
            {
                this.vm = (WorkoutLogPageModel)this.BindingContext;
            }
            btnComplete.IsVisible = !vm.WorkoutLog.IsCompleted;
        }
    }
}
