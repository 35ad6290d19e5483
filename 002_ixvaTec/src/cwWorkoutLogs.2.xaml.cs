using ixvaTec.Convertors;
using ixvaTec.Helpers;
using ixvaTec.ViewModels.Workouts;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using DateTimeConvertor = Fitness.Shared.Convertors.DateToDayConvertor;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource.Extensions;
using Fitness.Shared.Models.Workouts;
using ixvaTec.Pages.ContentViews.Analytics;
using ixvaTec.Pages.ContentViews.Shared;
using Fitness.Shared.ActiveWorkout;
using Fitness.Shared.DTO;
using Fitness.Shared.Models;
using System.Reactive.Linq;
using FreshMvvm;
using Rg.Plugins.Popup.Events;
using System.Reactive;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwWorkoutLogs : ContentView
    {
        WorkoutLogsViewModel _viewModel => (WorkoutLogsViewModel)this.BindingContext;
        

        public cwWorkoutLogs()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            mycwWorkoutLogs = this;

            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new ResDics.SwapStyles());
            resources.MergedDictionaries.Add(new ResDics.WorkoutListStyles());
            this.Resources = resources;

            var swipeWorkoutLoader = new SwipeWorkoutTemplateLoader { root = this };
            var swipeWorkoutTemplate = new DataTemplate(swipeWorkoutLoader.LoadDataTemplate);
            swipeWorkoutLoader.parentValues = new object[] { swipeWorkoutTemplate, resources, this };
            resources.Add("SwipeWorkoutTemplate", swipeWorkoutTemplate);

            resources.Add("BoolToColorConverter", new Fitness.Shared.Convertors.BoolToColorConverter());
            resources.Add("DateToDayConvertor", new DateTimeConvertor());
            resources.Add("AppColorToButtonConverter", new Fitness.Shared.Convertors.AppColorToButtonConverter());
            resources.Add("YearWeekGroupHeaderConverter", new YearWeekGroupHeaderConverter());
            resources.Add("TimeConvertor", new TimeConvertor());
            resources.Add("NumericToTextConvertor", new Fitness.Shared.Convertors.NumericToTextConvertor());
            resources.Add("WeightConverter", new Fitness.Shared.Convertors.WeightConverter());
            resources.Add("WorkoutPropsConverter", new Fitness.Shared.Convertors.WorkoutPropsConverter());
            resources.Add("BoolToImageConverter", new Fitness.Shared.Convertors.BoolToImageConverter());

            var groupHeaderLoader = new GroupHeaderTemplateLoader { root = this };
            GroupHeaderTemplate = new DataTemplate(groupHeaderLoader.LoadDataTemplate);
            groupHeaderLoader.parentValues = new object[] { GroupHeaderTemplate, resources, this };
            resources.Add("GroupHeaderTemplate", GroupHeaderTemplate);

            formView = new StackLayout();
            formView.Children.Add(new _searchBar());

            list = new SfListView();
            list.AllowGroupExpandCollapse = true;
            list.AllowSwiping = true;
            list.GroupHeaderTemplate = GroupHeaderTemplate;
            list.ItemHolding += list_ItemHolding;
            list.SetBinding(SfListView.ItemsSourceProperty, "WorkoutLogs");
            list.LeftSwipeTemplate = swipeWorkoutTemplate;
            list.RightSwipeTemplate = swipeWorkoutTemplate;
            list.SetBinding(SfListView.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
            list.Style = (Style)resources["SfListViewMainCommonStyle"];
            list.SwipeEnded += ListView_SwipeEnded;
            list.Swiping += ListView_Swiping;

            var dataSource = new DataSource();
            dataSource.SortDescriptors.Add(new SortDescriptor { PropertyName = "Year", Direction = ListSortDirection.Descending });
            dataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = "Year" });
            dataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = "WeekNo" });
            list.DataSource = dataSource;
            list.LayoutManager = new LinearLayout();

            var itemLoader = new WorkoutLogItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] { itemTemplate, list, formView, this };
            list.ItemTemplate = itemTemplate;

            formView.Children.Add(list);
            Content = formView;
        }

        protected override void OnBindingContextChanged()
        {
            if (this.BindingContext == null || !(this.BindingContext is WorkoutLogsViewModel))
                return;

            // A handler is added on every binding-context change and none is removed, so rebinding
            // the same view model adds another handler that runs each time ScrollToIndex fires.
            _viewModel.ScrollToIndex += (object sender, int index) =>
            {
                // Groups are expanded first because the searched entry may sit inside a collapsed
                // year or week group and could not be brought into view.
                list.ExpandAll();
                
                list.BringIntoView(_viewModel.SelectedGroup);
                list.SelectedItem = _viewModel.SearchedItemInGroup;
            };


        }

        private void list_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
           
        }

        private void ListView_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            // An offset of zero means the item returned to rest, so its swipe content is cleared.
            if (e.SwipeOffSet == 0)
            {
                e.SwipeContent = null;
                return;
            }
        }

        private void ListView_Swiping(object sender, SwipingEventArgs e)
        {
            // Swipes are allowed only between -150 and 90 offset; a swipe of 100 right or 160 left
            // is cancelled.
            if (e.SwipeOffset > 90 || e.SwipeOffset < -150)
            {
                e.Cancel = true;
            }
            else
                e.Cancel = false;
        }
    }
}
