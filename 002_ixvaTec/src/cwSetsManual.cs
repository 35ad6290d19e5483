using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Models;
using Fitness.Shared.ViewModels;
using Xamarin.Essentials;
using Fitness.Shared.Helpers;
using Fitness.Shared.Business;
using Fitness.Shared;
using Fitness.Shared.Convertors;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwSetsManual : ContentView
    {
        #region Public Attributes

        /// <summary>
        /// Registers SelectedSetLog as a bindable property so it can be a binding target, with null
        /// as the default.
        /// </summary>
        public static readonly BindableProperty SelectedSetLogProperty =
            BindableProperty.Create("SelectedSetLog", typeof(SetLogs), typeof(cwSetsManual), null);

        public SetLogs SelectedSetLog
        {
            get
            {
                return (SetLogs)GetValue(SelectedSetLogProperty);
            }
            set
            {
                SetValue(SelectedSetLogProperty, value);
            }
        }

        #endregion

        private cwSetsManual mycwSetsManual;
        private DataTemplate GroupHeaderTemplate;
        private AbsoluteLayout MainLayout;
        private SfListView listSets;
        private XFNumericUpDownEntry.Shared.ImageButton btnAdd;

        /// <summary>
        /// Builds the view in code. Rows are grouped by SetNumber through the DataSource. Swipe
        /// offset and threshold grow with screen idiom: 250 on phone, 350 on tablet, 400 otherwise.
        /// The add button is pinned to the bottom-right corner with a 10-unit margin.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new ResDics.SwapStyles());

            var swipeSetTemplate = new DataTemplate(LoadSwipeSetTemplate);
            resources.Add("SwipeSetTemplate", swipeSetTemplate);
            resources.Add("CultureTextConverter", new CultureTextConverter());
            resources.Add("AppColorToButtonConverter", new AppColorToButtonConverter());
            resources.Add("SetLogInfoConvertor", new SetLogInfoConvertor());
            resources.Add("RepsOrTimeConvertorLog", new RepsOrTimeConvertorLog());
            resources.Add("BoolToImageConverter", new BoolToImageConverter());
            resources.Add("RestTimeConverter", new RestTimeConverter());
            resources.Add("InverseBooleanConvertor", new InverseBooleanConvertor());

            GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);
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
            listSets.SetValue(Grid.RowSpacingProperty, 5d);
            listSets.SetBinding(SfListView.SelectedItemProperty, new Binding("SelectedSetLog"));
            listSets.SelectionBackgroundColor = Color.Yellow;
            listSets.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            listSets.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 350 : 400;
            listSets.SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 350 : 400;
            listSets.VerticalOptions = LayoutOptions.FillAndExpand;

            var dataSource = new Syncfusion.DataSource.DataSource();
            dataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = "SetNumber" });
            listSets.DataSource = dataSource;

            listSets.HeaderTemplate = new DataTemplate(LoadHeaderTemplate);
            listSets.LayoutManager = new LinearLayout();
            listSets.ItemTemplate = new DataTemplate(LoadItemTemplate);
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

        private void listSets_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            // The handler returns at once and the haptic call runs on a pool thread. The task is
            // never awaited, so any exception it throws goes unobserved.
            Task.Run(async () =>
            {
                HapticFeedback.Perform(HapticFeedbackType.LongPress);
            });
        }

        private void listSets_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SfListView.LeftSwipeOffsetProperty.PropertyName)
            {
                var container = this.listSets.GetVisualContainer();
                var view = container.FindChildView<StackLayout>();
            }
            else if (e.PropertyName == SfListView.RightSwipeOffsetProperty.PropertyName)
            {
                var container = this.listSets.GetVisualContainer();
                var view = container.FindChildView<StackLayout>();
            }
        }
    }
}
