/*
 * Builds the workout page in code: toolbar items bound to commands on the binding context, a
 * Workout tab whose exercise list is grouped by DisplayOrder and overlaid by an info view and two
 * floating buttons, and a Details tab.
 */
using Fitness.Shared.Convertors;
using Fitness.Shared.Resx;
using ixvaTec.Helpers.Controls;
using ixvaTec.Pages.ContentViews.Shared;
using ixvaTec.ResDics;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FabButton = XFNumericUpDownEntry.Shared.ImageButton;

namespace ixvaTec
{
    public partial class WorkoutPage : TabbedPage
    {
        /// <summary>
        /// Points back to this page; it is assigned first in InitializeComponent.
        /// </summary>
        private WorkoutPage ixvaTecPage;
        private ToolbarItem Save;
        private ToolbarItem Schedule;
        private ToolbarItem btnHelp;
        private StackLayout slWorkout;
        private _workoutInfoHeader ucWorkoutInfoHeader;
        private SfListView list;
        private StackLayout slTrack;
        private Label lblTrack;
        private FabButton btnTrack;
        private FabButton btnAdd;
        private StackLayout slDescription;
        private _workoutDescription cwDetails;

        private void InitializeComponent()
        {
            ixvaTecPage = this;

            var pageResources = new ResourceDictionary();
            pageResources.Add("InverseBooleanConvertor", new InverseBooleanConvertor());
            Resources = pageResources;

            Title = Translate("Workout");
            SizeChanged += OnSizeChanged;

            Save = new ToolbarItem();
            Save.SetBinding(MenuItem.CommandProperty, "CreatePDFClick");
            Save.IconImageSource = "pdf_export.png";
            Save.Text = "PDF";
            ToolbarItems.Add(Save);

            Schedule = new ToolbarItem();
            Schedule.SetBinding(MenuItem.CommandProperty, "OnScheduleClick");
            Schedule.SetBinding(MenuItem.CommandParameterProperty, "Workout");
            Schedule.IconImageSource = "Calendar.png";
            Schedule.Text = Translate("Schedule");
            ToolbarItems.Add(Schedule);

            btnHelp = new ToolbarItem();
            btnHelp.Clicked += btnHelp_Clicked;
            btnHelp.SetBinding(MenuItem.CommandProperty, "btnHelp_Clicked");
            btnHelp.IconImageSource = "info.png";
            btnHelp.Order = Device.RuntimePlatform == Device.iOS ? ToolbarItemOrder.Primary : ToolbarItemOrder.Secondary;
            btnHelp.Text = Translate("Help");
            ToolbarItems.Add(btnHelp);

            var sync = new ToolBarItemBindable();
            sync.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.PushAzureDB", source: this));
            sync.SetValue(MenuItem.IconProperty, new FileImageSource { File = "sync.png" });
            sync.SetBinding(ToolBarItemBindable.IsVisibleProperty, "IsLoggedIn");
            sync.Order = ToolbarItemOrder.Secondary;
            sync.Text = Translate("Sync");
            ToolbarItems.Add(sync);

            var reorderExercises = new ToolBarItemBindable();
            reorderExercises.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.OrderExercisesClick", source: this));
            reorderExercises.SetValue(MenuItem.IconProperty, new FileImageSource { File = "ic_swap_vert.png" });
            reorderExercises.SetBinding(ToolBarItemBindable.IsVisibleProperty, "IsEditable");
            reorderExercises.Order = ToolbarItemOrder.Primary;
            reorderExercises.Text = Translate("ReorderExercises");
            ToolbarItems.Add(reorderExercises);

            var editWorkout = new ToolBarItemBindable();
            editWorkout.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.EditWorkoutCommand", source: this));
            editWorkout.SetBinding(ToolBarItemBindable.IsVisibleProperty, "IsEditable");
            editWorkout.Order = ToolbarItemOrder.Secondary;
            editWorkout.Text = Translate("Edit");
            ToolbarItems.Add(editWorkout);

            var copyToIxvaTecs = new ToolBarItemBindable();
            copyToIxvaTecs.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.CopyToIxvaTecsCommand", source: this));
            copyToIxvaTecs.SetBinding(ToolBarItemBindable.IsVisibleProperty, new Binding("IsEditable", converter: (IValueConverter)pageResources["InverseBooleanConvertor"]));
            copyToIxvaTecs.Order = ToolbarItemOrder.Secondary;
            copyToIxvaTecs.Text = Translate("CopyToIxvaTecs");
            ToolbarItems.Add(copyToIxvaTecs);

            var tabWorkout = new ContentPage();
            var tabResources = new ResourceDictionary();
            tabResources.MergedDictionaries.Add(new SwapStyles());
            var swipeWorkoutTemplate = new DataTemplate(LoadSwipeWorkoutTemplate);
            tabResources.Add("SwipeWorkoutTemplate", swipeWorkoutTemplate);
            tabResources.Add("AppColorToButtonConverter", new PopupEssentials.Converters.AppColorToButtonConverter());
            var tabInverseBooleanConvertor = new InverseBooleanConvertor();
            tabResources.Add("InverseBooleanConvertor", tabInverseBooleanConvertor);
            tabWorkout.Resources = tabResources;
            tabWorkout.Title = Translate("Workout", true);

            slWorkout = new StackLayout();
            CompressedLayout.SetIsHeadless(slWorkout, true);
            slWorkout.HorizontalOptions = LayoutOptions.FillAndExpand;
            slWorkout.Orientation = StackOrientation.Vertical;
            slWorkout.VerticalOptions = LayoutOptions.FillAndExpand;

            ucWorkoutInfoHeader = new _workoutInfoHeader();
            ucWorkoutInfoHeader.VerticalOptions = LayoutOptions.FillAndExpand;
            slWorkout.Children.Add(ucWorkoutInfoHeader);

            var absoluteLayout = new AbsoluteLayout();
            CompressedLayout.SetIsHeadless(absoluteLayout, true);
            absoluteLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            list = new SfListView();
            AbsoluteLayout.SetLayoutBounds(list, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(list, AbsoluteLayoutFlags.All);
            list.AllowGroupExpandCollapse = false;
            list.SetBinding(SfListView.AllowSwipingProperty, "AllowSwiping");
            list.AutoFitMode = AutoFitMode.Height;
            list.BackgroundColor = Color.White;
            list.HorizontalOptions = LayoutOptions.FillAndExpand;
            list.IsStickyFooter = false;
            list.IsStickyHeader = false;
            list.ItemHolding += list_ItemHolding;
            list.ItemSpacing = new Thickness(1);
            list.SetBinding(SfListView.ItemsSourceProperty, "WorkoutExercises");
            list.LeftSwipeTemplate = swipeWorkoutTemplate;
            list.ScrollStateChanged += ScrollRows_Changed;
            list.SetBinding(SfListView.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
            list.SetDynamicResource(SfListView.SelectionBackgroundColorProperty, "backgroundColor");
            list.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            list.SwipeEnded += list_SwipeEnded;
            list.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 300 : 350;
            list.Swiping += list_Swiping;
            list.VerticalOptions = LayoutOptions.FillAndExpand;
            var dataSource = new Syncfusion.DataSource.DataSource();
            dataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor { PropertyName = "DisplayOrder" });
            list.DataSource = dataSource;
            list.GroupHeaderTemplate = CreateGroupHeaderTemplate();
            list.RightSwipeTemplate = CreateDeleteSwipeTemplate();
            list.LayoutManager = new LinearLayout();
            absoluteLayout.Children.Add(list);

            var infoView = new _InfoView();
            AbsoluteLayout.SetLayoutBounds(infoView, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(infoView, AbsoluteLayoutFlags.All);
            infoView.SetBinding(VisualElement.IsVisibleProperty, "IsLabelVisible");
            absoluteLayout.Children.Add(infoView);

            slTrack = new StackLayout();
            slTrack.Margin = new Thickness(10);
            AbsoluteLayout.SetLayoutBounds(slTrack, new Rectangle(0, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(slTrack, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
            slTrack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLabelVisible", converter: tabInverseBooleanConvertor));
            slTrack.Orientation = StackOrientation.Vertical;

            lblTrack = new Label();
            lblTrack.Margin = new Thickness(5, 0);
            lblTrack.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            lblTrack.Text = Translate("TrackNow");
            lblTrack.TextColor = Color.Black;
            slTrack.Children.Add(lblTrack);

            btnTrack = new FabButton();
            btnTrack.SetBinding(FabButton.CommandProperty, "TrackWorkoutClick");
            btnTrack.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Icons.trackFab.svg"));
            slTrack.Children.Add(btnTrack);
            absoluteLayout.Children.Add(slTrack);

            btnAdd = new FabButton();
            btnAdd.Margin = new Thickness(10);
            AbsoluteLayout.SetLayoutBounds(btnAdd, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(btnAdd, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
            btnAdd.SetBinding(FabButton.CommandProperty, "AddExerciseCmd");
            btnAdd.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.addFab.svg?assembly=Fitness.Shared"));
            absoluteLayout.Children.Add(btnAdd);

            slWorkout.Children.Add(absoluteLayout);
            tabWorkout.Content = slWorkout;
            Children.Add(tabWorkout);

            var tabDetails = new ContentPage();
            tabDetails.Title = Translate("Details", true);
            slDescription = new StackLayout();
            CompressedLayout.SetIsHeadless(slDescription, true);
            cwDetails = new _workoutDescription();
            slDescription.Children.Add(cwDetails);
            tabDetails.Content = slDescription;
            Children.Add(tabDetails);
        }

        /// <summary>
        /// Resolves a text key through TranslateExtension; IsUpper is set only when requested,
        /// otherwise the extension's default applies.
        /// </summary>
        private static string Translate(string text, bool isUpper = false)
        {
            var extension = new TranslateExtension { Text = text };
            if (isUpper)
                extension.IsUpper = true;
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
