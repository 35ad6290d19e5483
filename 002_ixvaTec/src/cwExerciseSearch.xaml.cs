/*
 * Drives an exercise list from which the user picks exercises into a superset, and adapts its
 * layout to screen size, orientation and platform. The constructor builds the XAML, installs a
 * sized label style and exposes the named list and superset grid as properties. Selection changes
 * add picked exercises to the view model's SuperSetExercises just before its last entry and drop
 * deselected ones. Tapping an entry in the superset list removes it from the view model and from
 * the main selection. The view model is read from BindingContext inside the handlers, and
 * IsSwiping, set by the swipe events, keeps long presses from acting during a swipe.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Threading.Tasks;
using FFImageLoading;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using ixvaTec.Helpers.Controls;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VM = ixvaTec.BaseExerciseSearchPageModel;



namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class cwExerciseSearch : ContentView
    {
        public Grid GrdSuperSet { get; internal set; }
        public SfListView ListExercises { get; internal set; }

        /// <summary>
        /// Cached view model, filled from BindingContext by the event handlers; the selection
        /// handler always refreshes it, while the others read BindingContext only when it is still
        /// null.
        /// </summary>
        public VM vm { get; set; }
        public int X_newItem { get; set; }
        public int Y_newItem { get; set; }




        public cwExerciseSearch()
        {
            // Must run first, because it creates the listExercises and grdSuperSet elements that
            // are assigned below.
            InitializeComponent();
            SizedLayout();

            if (Device.RuntimePlatform == Device.UWP)
                UwpCommonLayout();

            ListExercises = listExercises;
            GrdSuperSet = grdSuperSet;
            
        }
        void SizedLayout()
        {

            var lblStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter { Property = Label.TextColorProperty , Value = Xamarin.Forms.Color.White},
                }
            };

            // Screens from 3 up to, but not including, 5 inches get 12-point labels; every other
            // size, including below 3 inches, gets 14.
            if (App.PhoneSizeInInches >= 3 && App.PhoneSizeInInches < 5)
                lblStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12 });
            else
                lblStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14 });



            this.Resources["lblStyle"] = lblStyle;

        }
        void UwpCommonLayout()
        {
            // On UWP the superset grid is hidden only on desktop; other UWP idioms keep it.
            if (Device.Idiom == TargetIdiom.Desktop)
                grdSuperSet.IsVisible = false;
        }


        async void ListExercises_SelectionChanged(System.Object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            try
            {
                vm = (VM)BindingContext;

                // Selection only feeds the superset when the view model is in superset mode;
                // otherwise nothing happens here.
                if(vm.IsSuperSet)
                {
                    if(vm.SuperSetExercises==null)
                        vm.SuperSetExercises = new ObservableCollection<Exercise>();

                    if (e.AddedItems?.Count > 0)
                    {
                        // retrieve item pass it to list view provide animation
                        var item = e.AddedItems[0] as Exercise;

                        await GetAnimation(sender, item);
                    }
                    if (e.RemovedItems?.Count > 0)
                    {
                        // Only the first removed item is taken out of the superset list.
                        if (vm.SuperSetExercises?.Count > 0)
                            vm.SuperSetExercises.Remove(e.RemovedItems[0] as Exercise);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure, including a BindingContext that is not the expected view model
                // type, is reported with the added items instead of being thrown.
                ExceptionComponent.Report(ex, "AddedItems", e?.AddedItems);
            }
        }
        void ListSuperSetExercises_PropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // using property changed to listen  on items were select for SuperSet
            if (e.PropertyName == "SelectedItem")
            {
                try
                {

                    if (vm == null)
                        vm = (VM)BindingContext;
                }
                catch (Exception ex)
                {
                    ExceptionComponent.Report(ex, "listExercises_SelectionChanging", "");
                }
            }
        }

        void ListSuperSetExercises_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            try
            {
                if (vm == null)
                    vm = (VM)BindingContext;

                var ex = e.ItemData as Exercise;

                // Entries with id 0 are left in place when tapped.
                if (ex.id == 0)
                    return;

                vm.RemoveSuperSetExercise(ex);
                // Also deselects the exercise in the main list so both lists stay consistent.
                listExercises.SelectedItems.Remove(ex);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "listExercises_ItemTapped", e);
            }
        }		


        async Task GetAnimation(object sender, Exercise item)
        {
            ListViewItem listViewItem = null;
            try
            {
                listViewItem = await GetListViewItem(sender, item);
            }
            finally
            {
                // Runs even if fetching the list item throws, so the exercise is always inserted;
                // the exception then reaches the caller's catch. With three entries, nextToLast is
                // 2, so the new item lands before the current last one.
                var nextToLast = vm.SuperSetExercises.Count - 1;
                vm.SuperSetExercises.Insert(nextToLast, item);
            }

            if (listViewItem != null)
                await RemoveAnimation(listViewItem);
        } 
		
        void ListExercises_ScrollStateChanged(object sender, Syncfusion.ListView.XForms.ScrollStateChangedEventArgs e)
        {
            switch (e.ScrollState)
            {
                // Image loading is paused while the list flings and resumed once it is idle; other
                // scroll states leave the pause setting unchanged.
                case Syncfusion.ListView.XForms.ScrollState.Idle:
                    ImageService.Instance.SetPauseWork(false);
                    break;
                case Syncfusion.ListView.XForms.ScrollState.Fling:
                    ImageService.Instance.SetPauseWork(true);
                    break;
                default:
                    break;
            }
        }
        public bool IsSwiping { get; set; } 
        void ListView_Swiping(object sender, Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            IsSwiping = true;
            // Swipe limit grows with the device: 250 on phones, 300 on tablets, 350 elsewhere.
            var maxSwipeOffset = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 300 : 350;

            //Suspend the swiping
            if (e.ItemIndex == 1 && e.SwipeOffSet > maxSwipeOffset)
                e.Handled = true;
        }
        
        void ListView_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            IsSwiping = false;
            var maxSwipeOffset = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 300 : 350; 

            //Auto close the swipe view when it reaches max limit.
            if (e.SwipeOffset > maxSwipeOffset)
                ListExercises.ResetSwipe();
        }

        async void List_ItemHolding(object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            // A long press during a swipe is ignored, and only custom exercises offer long-tap
            // actions.
            if(!IsSwiping)
            {
                if (vm == null)
                    vm = (VM)BindingContext;

                var ex = e.ItemData as Exercise;
                if (ex.IsCustom)
                    await vm.LongTapActions(ex);
            }

        }

        #region Responsive to the Size Changed
        /// <summary>
        /// Nullable so that the first size change always sets a layout; afterwards the layout is
        /// rebuilt only when the orientation actually flips.
        /// </summary>
        public bool? IsVertical { get; set; }
        void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // When Height equals Width neither branch runs and the current layout is kept. Any
                // exception while switching layouts is swallowed.
                if (Height > Width && IsVertical != true)
                {
                    IsVertical = true;
                    listExercises.LayoutManager = new GridLayout() { SpanCount = 1 };
                }
                else if (Height < Width && IsVertical != false)
                { 
                    IsVertical = false;
                    // In landscape, phones keep a single column and other idioms get two.
                    listExercises.LayoutManager = new GridLayout() { SpanCount = Device.Idiom == TargetIdiom.Phone ? 1 : 2 };
                }
            }
            catch (Exception) { }
        }
        #endregion

		static PointF GetViewLocation(object sender)
		{
            var iLocationFetcher = DependencyService.Get<ILocationFetcher>();
            // Falls back to the origin point (0,0) when no ILocationFetcher is registered or there
            // is no sender; otherwise sender is cast to View.
            return iLocationFetcher == null || sender == null ? new PointF() : iLocationFetcher.GetCoordinates((View)sender);
		}	
    }

}
