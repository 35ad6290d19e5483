/*
 * Builds this view in code: a full-size list of set logs bound to ActiveWorkoutSetWeightLogs and
 * grouped by SetNumber, with an add button bound to NewSet pinned bottom-right.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Models;
using Xamarin.Essentials;
using Fitness.Shared.Helpers;
using Fitness.Shared;
using Fitness.Shared.Convertors;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;

namespace ixvaTec
{
    public partial class cwSetsManual : ContentView
    {
        private cwSetsManual mycwSetsManual;
        /// <summary>
        /// The same template instance is registered as a resource and assigned to the list's group
        /// headers.
        /// </summary>
        private DataTemplate GroupHeaderTemplate;
        private AbsoluteLayout MainLayout;
        private SfListView listSets;
        private XFNumericUpDownEntry.Shared.ImageButton btnAdd;

        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new ResDics.SwapStyles());

            var swipeSetTemplate = CreateSwipeTemplate();
            resources.Add("SwipeSetTemplate", swipeSetTemplate);
            resources.Add("CultureTextConverter", new CultureTextConverter());
            resources.Add("AppColorToButtonConverter", new PopupEssentials.Converters.AppColorToButtonConverter());
            resources.Add("SetLogInfoConvertor", new SetLogInfoConvertor());
            resources.Add("RepsOrTimeConvertorLog", new RepsOrTimeConvertorLog());
            resources.Add("BoolToImageConverter", new BoolToImageConverter());
            resources.Add("RestTimeConverter", new RestTimeConverter());
            resources.Add("InverseBooleanConvertor", new InverseBooleanConvertor());

            GroupHeaderTemplate = CreateGroupHeaderTemplate();
            resources.Add("GroupHeaderTemplate", GroupHeaderTemplate);

            mycwSetsManual = this;
            if (StyleId == null)
                StyleId = "mycwSetsManual";
            Resources = resources;

            MainLayout = new AbsoluteLayout();
            if (MainLayout.StyleId == null)
                MainLayout.StyleId = "MainLayout";
            MainLayout.BackgroundColor = Color.White;
            MainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            MainLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            listSets = new SfListView();
            if (listSets.StyleId == null)
                listSets.StyleId = "listSets";
            AbsoluteLayout.SetLayoutBounds(listSets, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(listSets, AbsoluteLayoutFlags.All);
            listSets.AllowGroupExpandCollapse = true;
            listSets.AllowSwiping = true;
            listSets.AutoFitMode = AutoFitMode.Height;
            listSets.GroupHeaderTemplate = GroupHeaderTemplate;
            listSets.HorizontalOptions = LayoutOptions.FillAndExpand;
            listSets.IsEnabled = true;
            listSets.IsStickyFooter = false;
            listSets.IsStickyHeader = true;
            listSets.ItemHolding += listSets_ItemHolding;
            listSets.ItemSpacing = new Thickness(1);
            listSets.SetBinding(SfListView.ItemsSourceProperty, new Binding("ActiveWorkoutSetWeightLogs"));
            listSets.LeftSwipeTemplate = swipeSetTemplate;
            listSets.PropertyChanged += listSets_PropertyChanged;
            listSets.RightSwipeTemplate = swipeSetTemplate;
            listSets.SetBinding(SfListView.SelectedItemProperty, new Binding("SelectedSetLog"));
            listSets.SelectionBackgroundColor = Color.Yellow;
            listSets.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            listSets.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 350 : 400;
            listSets.SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 350 : 400;
            listSets.VerticalOptions = LayoutOptions.FillAndExpand;

            var dataSource = new Syncfusion.DataSource.DataSource();
            dataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = "SetNumber" });
            listSets.DataSource = dataSource;

            listSets.HeaderTemplate = new DataTemplate(CreateSetEditorView);
            listSets.LayoutManager = new LinearLayout();
            listSets.ItemTemplate = new DataTemplate(new SetRowTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate);
            MainLayout.Children.Add(listSets);

            btnAdd = new XFNumericUpDownEntry.Shared.ImageButton();
            if (btnAdd.StyleId == null)
                btnAdd.StyleId = "btnAdd";
            btnAdd.Margin = new Thickness(10);
            AbsoluteLayout.SetLayoutBounds(btnAdd, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(btnAdd, AbsoluteLayoutFlags.PositionProportional);
            btnAdd.SetBinding(XFNumericUpDownEntry.Shared.ImageButton.CommandProperty, new Binding("NewSet"));
            btnAdd.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty,
                new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.addFab.svg?assembly=Fitness.Shared"));
            MainLayout.Children.Add(btnAdd);

            Content = MainLayout;
        }
    }
}
