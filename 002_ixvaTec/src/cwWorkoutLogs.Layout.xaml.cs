/*
 * Builds this view in code: registers converters and templates as resources, then shows a search
 * bar above a swipeable list bound to WorkoutLogs, sorted by Year descending and grouped by Year,
 * then WeekNo.
 */
using ixvaTec.Convertors;
using ixvaTec.Helpers;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using DateTimeConvertor = Fitness.Shared.Convertors.DateToDayConvertor;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource.Extensions;
using ixvaTec.Pages.ContentViews.Shared;
using Fitness.Shared.Models;
using FreshMvvm;

namespace ixvaTec
{
    public partial class cwWorkoutLogs : ContentView
    {
        private cwWorkoutLogs mycwWorkoutLogs;
        private DataTemplate GroupHeaderTemplate;
        private StackLayout formView;
        private SfListView list;

        /// <summary>
        /// The merged style dictionaries are added before the list is built, so the list's style
        /// lookup can also search them.
        /// </summary>
        private void InitializeComponent()
        {
            mycwWorkoutLogs = this;

            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new ResDics.SwapStyles());
            resources.MergedDictionaries.Add(new ResDics.WorkoutListStyles());
            this.Resources = resources;

            var swipeWorkoutTemplate = new DataTemplate(LoadDataTemplate);
            resources.Add("SwipeWorkoutTemplate", swipeWorkoutTemplate);

            resources.Add("BoolToColorConverter", new Fitness.Shared.Convertors.BoolToColorConverter());
            resources.Add("DateToDayConvertor", new DateTimeConvertor());
            resources.Add("AppColorToButtonConverter", new PopupEssentials.Converters.AppColorToButtonConverter());
            resources.Add("YearWeekGroupHeaderConverter", new YearWeekGroupHeaderConverter());
            resources.Add("TimeConvertor", new TimeConvertor());
            resources.Add("NumericToTextConvertor", new Fitness.Shared.Convertors.NumericToTextConvertor());
            resources.Add("WeightConverter", new Fitness.Shared.Convertors.WeightConverter());
            resources.Add("WorkoutPropsConverter", new Fitness.Shared.Convertors.WorkoutPropsConverter());
            resources.Add("BoolToImageConverter", new Fitness.Shared.Convertors.BoolToImageConverter());

            GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);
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

            list.ItemTemplate = new DataTemplate(CreateWorkoutLogItemView);

            formView.Children.Add(list);
            Content = formView;
        }
    }
}
