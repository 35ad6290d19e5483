/*
 * Builds the workout log page in code: toolbar items and controls bind to view-model command and
 * property names, and an AbsoluteLayout lays floating action buttons over a grouped, swipeable
 * exercise list. The Track and Complete buttons share the bottom-left corner, and because their
 * visibility binds to IsCompleteButtonVisible and its inverse, exactly one of them shows.
 */
using Fitness.Shared.Convertors;
using Fitness.Shared.Resx;
using ixvaTec.Helpers.Controls;
using ixvaTec.Pages.ContentViews.Shared;
using ixvaTec.ResDics;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageButton = XFNumericUpDownEntry.Shared.ImageButton;

namespace ixvaTec
{
    public partial class WorkoutLogPage : ContentPage
    {
        private WorkoutLogPage ixvaTecLogPage;
        private ToolbarItem Reorder;
        private ToolbarItem PdfButton;
        private ToolbarItem btnEdit;
        private ToolbarItem btnHelp;
        private StackLayout slWorkout;
        private _workoutLogInfoHeader UcWorkoutInfoHeader;
        private SfListView list;
        private StackLayout slTrack;
        private Label lblTrack;
        private ImageButton btnTrack;
        private StackLayout slComplete;
        private Label lblComplete;
        private ImageButton btnComplete;
        private ImageButton btnAdd;

        private static string Localize(string key)
        {
            // Calls the translate markup extension directly with a null service provider to get
            // the localized text for a key.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static object SvgSource(string uri)
        {
            return new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(uri);
        }

        /// <summary>
        /// Resources are assigned before the controls are built, because the list and slTrack look
        /// up the swipe template and the converter from this dictionary.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new SwapStyles());
            resources.Add("SwipeWorkoutTemplate", new DataTemplate(LoadSwipeWorkoutTemplate));
            resources.Add("AppColorToButtonConverter", new PopupEssentials.Converters.AppColorToButtonConverter());
            resources.Add("InverseBooleanConvertor", new InverseBooleanConvertor());
            Resources = resources;

            ixvaTecLogPage = this;
            Title = Localize("WorkoutLog");
            SizeChanged += OnSizeChanged;

            list = new SfListView();

            Reorder = new ToolbarItem { Text = "Reorder", IconImageSource = "ic_swap_vert.png" };
            Reorder.SetBinding(MenuItem.CommandProperty, "OrderExercisesClick");
            ToolbarItems.Add(Reorder);

            PdfButton = new ToolbarItem { Text = "PDF", IconImageSource = "pdf_export.png" };
            PdfButton.SetBinding(MenuItem.CommandProperty, "CreatePDFClick");
            ToolbarItems.Add(PdfButton);

            btnEdit = new ToolbarItem { IconImageSource = "info.png", Order = ToolbarItemOrder.Secondary };
            btnEdit.SetBinding(MenuItem.CommandProperty, "EditWorkoutLogCommand");
            btnEdit.Text = Localize("Edit");
            ToolbarItems.Add(btnEdit);

            btnHelp = new ToolbarItem();
            btnHelp.Clicked += BtnHelp_Clicked;
            btnHelp.SetBinding(MenuItem.CommandProperty, "btnHelp_Clicked");
            btnHelp.IconImageSource = "info.png";
            btnHelp.Order = ToolbarItemOrder.Secondary;
            btnHelp.Text = Localize("Help");
            ToolbarItems.Add(btnHelp);

            var reportItem = new ToolBarItemBindable();
            reportItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.ShowReportClick", source: list));
            reportItem.IconImageSource = "ic_assignment_white_48dp.png";
            reportItem.SetBinding(ToolBarItemBindable.IsVisibleProperty, "WorkoutLog.IsCompleted");
            reportItem.Text = Localize("ShowReport");
            ToolbarItems.Add(reportItem);

            var syncItem = new ToolBarItemBindable();
            syncItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.PushAzureDB", source: list));
            syncItem.IconImageSource = "sync.png";
            syncItem.SetBinding(ToolBarItemBindable.IsVisibleProperty, "IsLoggedIn");
            syncItem.Order = ToolbarItemOrder.Secondary;
            syncItem.Text = Localize("Sync");
            ToolbarItems.Add(syncItem);

            slWorkout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            CompressedLayout.SetIsHeadless(slWorkout, true);

            UcWorkoutInfoHeader = new _workoutLogInfoHeader { VerticalOptions = LayoutOptions.FillAndExpand };
            slWorkout.Children.Add(UcWorkoutInfoHeader);

            var content = new AbsoluteLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            CompressedLayout.SetIsHeadless(content, true);

            AbsoluteLayout.SetLayoutBounds(list, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(list, AbsoluteLayoutFlags.All);
            list.AllowGroupExpandCollapse = false;
            list.AllowSwiping = true;
            list.AutoFitMode = AutoFitMode.Height;
            list.BackgroundColor = Color.White;
            list.HorizontalOptions = LayoutOptions.FillAndExpand;
            list.IsStickyFooter = false;
            list.IsStickyHeader = false;
            list.ItemHolding += List_ItemHolding;
            list.ItemSpacing = new Thickness(1);
            list.SetBinding(SfListView.ItemsSourceProperty, "WorkoutExercises");
            list.LeftSwipeTemplate = (DataTemplate)resources["SwipeWorkoutTemplate"];
            list.PropertyChanged += List_PropertyChanged;
            list.ScrollStateChanged += ScrollRows_Changed;
            list.SetBinding(SfListView.SelectedItemProperty, "SelectedItem", BindingMode.OneWayToSource);
            list.SetDynamicResource(SfListView.SelectionBackgroundColorProperty, "backgroundColor");
            list.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            list.SwipeEnded += List_SwipeEnded;
            list.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 250d : Device.Idiom == TargetIdiom.Tablet ? 300d : 350d;
            list.Swiping += List_Swiping;
            list.VerticalOptions = LayoutOptions.FillAndExpand;

            var dataSource = new Syncfusion.DataSource.DataSource();
            dataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor { PropertyName = "DisplayOrder" });
            list.SetValue(SfListView.DataSourceProperty, dataSource);
            list.GroupHeaderTemplate = CreateGroupHeaderTemplate();
            list.RightSwipeTemplate = CreateDeleteSwipeTemplate();
            list.LayoutManager = new LinearLayout();
            content.Children.Add(list);

            var infoView = new _InfoView();
            AbsoluteLayout.SetLayoutBounds(infoView, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(infoView, AbsoluteLayoutFlags.All);
            infoView.SetBinding(IsVisibleProperty, "IsLabelVisible");
            content.Children.Add(infoView);

            slTrack = new StackLayout { Margin = new Thickness(10), Orientation = StackOrientation.Vertical };
            AbsoluteLayout.SetLayoutBounds(slTrack, new Rectangle(0, 1, -1, -1));
            AbsoluteLayout.SetLayoutFlags(slTrack, AbsoluteLayoutFlags.PositionProportional);
            slTrack.SetBinding(IsVisibleProperty, new Binding("IsCompleteButtonVisible", converter: (IValueConverter)resources["InverseBooleanConvertor"]));

            lblTrack = new Label
            {
                Margin = new Thickness(5, 0),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Text = Localize("TrackNow"),
                TextColor = Color.Black
            };
            slTrack.Children.Add(lblTrack);

            btnTrack = new ImageButton();
            btnTrack.SetBinding(ImageButton.CommandProperty, "TrackWorkoutClick");
            btnTrack.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, SvgSource("resource://ixvaTec.Images.Icons.trackFab.svg"));
            slTrack.Children.Add(btnTrack);
            content.Children.Add(slTrack);

            slComplete = new StackLayout { Margin = new Thickness(10), Orientation = StackOrientation.Vertical };
            AbsoluteLayout.SetLayoutBounds(slComplete, new Rectangle(0, 1, -1, -1));
            AbsoluteLayout.SetLayoutFlags(slComplete, AbsoluteLayoutFlags.PositionProportional);
            slComplete.SetBinding(IsVisibleProperty, "IsCompleteButtonVisible");

            lblComplete = new Label
            {
                Margin = new Thickness(5, 0),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Text = Localize("Complete"),
                TextColor = Color.Black
            };
            slComplete.Children.Add(lblComplete);

            btnComplete = new ImageButton();
            btnComplete.SetBinding(ImageButton.CommandProperty, "CompleteClick");
            btnComplete.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, SvgSource("resource://ixvaTec.Images.Icons.completeFab.svg"));
            slComplete.Children.Add(btnComplete);
            content.Children.Add(slComplete);

            var slAdd = new StackLayout { Margin = new Thickness(10), Orientation = StackOrientation.Vertical };
            AbsoluteLayout.SetLayoutBounds(slAdd, new Rectangle(1, 1, -1, -1));
            AbsoluteLayout.SetLayoutFlags(slAdd, AbsoluteLayoutFlags.PositionProportional);

            btnAdd = new ImageButton();
            btnAdd.SetBinding(ImageButton.CommandProperty, "AddExerciseCmd");
            btnAdd.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, SvgSource("resource://Fitness.Shared.Images.Icons.addFab.svg?assembly=Fitness.Shared"));
            slAdd.Children.Add(btnAdd);
            content.Children.Add(slAdd);

            slWorkout.Children.Add(content);
            Content = slWorkout;
        }
    }
}
