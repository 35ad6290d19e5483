/*
 * Builds the progress page's view tree in code: a header, then a scrolling body with a period
 * selector and date arrows, filter radio buttons above a report grid, and charts. Most controls
 * bind by name to the page's BindingContext, while the stat radio buttons bind to rbWorkout and
 * hide or show with it.
 */
using Fitness.Shared.Convertors;
using Fitness.Shared.Resx;
using FFImageLoading.Svg.Forms;
using ixvaTec.Pages.ContentViews.Shared;
using ixvaTec.ResDics;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class UserProgressPage : ContentPage
    {
        private UserProgressPage myUserProgressPage;
        private StackLayout SlMain;
        private StackLayout slInner;
        private SfSegmentedControl segmentedControl;
        private SvgCachedImage btnPrev;
        private SvgCachedImage btnNext;
        private Label lblDateRange;
        private SfRadioButton rbExercises;
        private SfRadioButton rbMuscles;
        private SfRadioButton rbWorkout;
        private SfRadioGroup rbStatsby;
        private SfRadioButton rbWeightLifted;
        private SfRadioButton rbTotalTime;
        private SfRadioButton rbOneRepMax;
        private SfRadioButton rbHeaviestSet;
        private SfDataGrid dataGrid;
        private BoxView box1;
        private Label lblChartInfo;
        private _chartControl chartGraph;
        private _chartPieControl chartPie;

        /// <summary>
        /// Resources is assigned before any StaticResource lookup, since the lookup checks page
        /// resources first, then application resources, and returns null when neither has the key.
        /// </summary>
        void InitializeComponent()
        {
            string Translate(string text, bool isUpper = false)
            {
                var extension = new TranslateExtension { Text = text };
                if (isUpper)
                    extension.IsUpper = true;
                return (string)((IMarkupExtension)extension).ProvideValue(null);
            }

            object StaticResource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var value))
                    return value;
                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }

            T ForIdiom<T>(T phone, T tablet, T desktop, T otherwise)
            {
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone:
                        return phone;
                    case TargetIdiom.Tablet:
                        return tablet;
                    case TargetIdiom.Desktop:
                        return desktop;
                    default:
                        return otherwise;
                }
            }

            myUserProgressPage = this;

            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new ModalStyles());
            resources.Add("InverseBooleanConvertor", new InverseBooleanConvertor());
            resources.Add("AppColorToButtonConverter", new PopupEssentials.Converters.AppColorToButtonConverter());
            Resources = resources;

            Title = Translate("Progress", true);
            SizeChanged += OnSizeChanged;

            var inverseBoolean = (IValueConverter)StaticResource("InverseBooleanConvertor");
            var appColorToButton = (IValueConverter)StaticResource("AppColorToButtonConverter");

            var root = new StackLayout { Orientation = StackOrientation.Vertical };

            var header = new _progressHeaderInfo { HorizontalOptions = LayoutOptions.FillAndExpand };
            header.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
            root.Children.Add(header);

            var scroll = new ScrollView();

            SlMain = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            slInner = new StackLayout { Orientation = StackOrientation.Vertical };

            var periodLayout = new StackLayout { Orientation = StackOrientation.Vertical };

            segmentedControl = new SfSegmentedControl
            {
                Margin = new Thickness(10, 0),
                BorderColor = Color.FromHex("#048EAC"),
                CornerRadius = 15,
                DisplayMode = SegmentDisplayMode.Text,
                FontColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            segmentedControl.SetBinding(SfSegmentedControl.ItemsSourceProperty, "Datetypes");
            segmentedControl.SelectedIndex = 2;
            segmentedControl.SelectionChanged += segmentedControl_SelectionChanged;
            segmentedControl.SelectionTextColor = ForIdiom(Color.White, Color.White, Color.Black, Color.Black);
            segmentedControl.VisibleSegmentsCount = 4;
            segmentedControl.Color = ForIdiom(Color.FromHex("#048EAC"), Color.FromHex("#048EAC"), Color.White, Color.White);
            segmentedControl.SelectionIndicatorSettings = new SelectionIndicatorSettings { Position = SelectionIndicatorPosition.Fill };
            periodLayout.Children.Add(segmentedControl);

            var dateRangeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            btnPrev = new SvgCachedImage
            {
                HeightRequest = ForIdiom(32d, 48d, 64d, 64d),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            btnPrev.SetBinding(SvgCachedImage.ReplaceStringMapProperty,
                new Binding("IsExerciseChecked", converter: appColorToButton, converterParameter: "#FFFFFF"));
            btnPrev.SetValue(SvgCachedImage.SourceProperty,
                new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.left.svg?assembly=Fitness.Shared"));
            btnPrev.Style = (Style)StaticResource("InfoIconStyle");
            var prevTap = new TapGestureRecognizer();
            prevTap.Tapped += BtnPrev_Tapped;
            btnPrev.GestureRecognizers.Add(prevTap);
            dateRangeLayout.Children.Add(btnPrev);

            lblDateRange = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black
            };
            dateRangeLayout.Children.Add(lblDateRange);

            btnNext = new SvgCachedImage
            {
                HeightRequest = ForIdiom(32d, 48d, 64d, 64d),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            btnNext.SetBinding(SvgCachedImage.ReplaceStringMapProperty,
                new Binding("IsExerciseChecked", converter: appColorToButton, converterParameter: "#FFFFFF"));
            btnNext.SetValue(SvgCachedImage.SourceProperty,
                new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.right.svg?assembly=Fitness.Shared"));
            btnNext.Style = (Style)StaticResource("InfoIconStyle");
            var nextTap = new TapGestureRecognizer();
            nextTap.Tapped += btnNext_Tapped;
            btnNext.GestureRecognizers.Add(nextTap);
            dateRangeLayout.Children.Add(btnNext);

            periodLayout.Children.Add(dateRangeLayout);
            slInner.Children.Add(periodLayout);

            var filtersLayout = new StackLayout
            {
                IsClippedToBounds = true,
                Orientation = StackOrientation.Vertical
            };

            var filtersLabel = new Label { Text = Translate("Filters", true) };
            filtersLayout.Children.Add(filtersLabel);

            var filterGroup = new SfRadioGroup
            {
                Margin = new Thickness(5, 0),
                Orientation = StackOrientation.Horizontal
            };

            rbExercises = new SfRadioButton { IsChecked = true };
            rbExercises.StateChanged += rbExercises_StateChanged;
            rbExercises.Text = Translate("Exercises");
            filterGroup.Children.Add(rbExercises);

            rbMuscles = new SfRadioButton();
            rbMuscles.StateChanged += rbMuscles_StateChanged;
            rbMuscles.Text = Translate("Muscles");
            filterGroup.Children.Add(rbMuscles);

            rbWorkout = new SfRadioButton();
            rbWorkout.StateChanged += rbWorkout_StateChanged;
            rbWorkout.Text = Translate("Workout");
            filterGroup.Children.Add(rbWorkout);

            filtersLayout.Children.Add(filterGroup);

            dataGrid = new SfDataGrid
            {
                Margin = new Thickness(10, 0),
                AllowSorting = true,
                AllowSwiping = false,
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.Auto,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, "ReportModels");
            dataGrid.RowHeight = 30;
            dataGrid.ScrollingMode = ScrollingMode.PixelLine;
            dataGrid.SetBinding(SfDataGrid.SelectedItemProperty, "SelectedReportModel");
            dataGrid.SelectionMode = Syncfusion.SfDataGrid.XForms.SelectionMode.None;

            var idColumn = new GridTextColumn
            {
                HeaderText = "Id",
                IsHidden = true,
                MappingName = "Id"
            };
            dataGrid.Columns.Add(idColumn);

            var nameColumn = new GridTextColumn
            {
                HeaderText = Translate("Name"),
                LineBreakMode = LineBreakMode.WordWrap,
                MappingName = "Name"
            };
            dataGrid.Columns.Add(nameColumn);

            var repsColumn = new GridTextColumn
            {
                HeaderText = Translate("Reps"),
                MappingName = "TotalReps"
            };
            dataGrid.Columns.Add(repsColumn);

            var setsColumn = new GridTextColumn
            {
                HeaderText = Translate("Sets"),
                MappingName = "TotalSets"
            };
            dataGrid.Columns.Add(setsColumn);

            var liftColumn = new GridTextColumn();
            liftColumn.SetBinding(GridColumn.HeaderTextProperty, "LiftHeaderText");
            liftColumn.MappingName = "TotalLiftText";
            dataGrid.Columns.Add(liftColumn);

            filtersLayout.Children.Add(dataGrid);
            slInner.Children.Add(filtersLayout);
            SlMain.Children.Add(slInner);

            box1 = new BoxView
            {
                BackgroundColor = Color.Silver,
                WidthRequest = 1
            };
            SlMain.Children.Add(box1);

            var chartLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var selectChartLabel = new Label { Margin = new Thickness(10, 0) };
            selectChartLabel.SetBinding(VisualElement.IsVisibleProperty, "IsChartVisible");
            selectChartLabel.Text = Translate("SelectChart", true);
            chartLayout.Children.Add(selectChartLabel);

            rbStatsby = new SfRadioGroup { Margin = new Thickness(10, 0) };
            rbStatsby.SetBinding(VisualElement.IsVisibleProperty, "IsChartVisible");
            rbStatsby.Orientation = StackOrientation.Vertical;

            rbWeightLifted = new SfRadioButton { IsChecked = true };
            rbWeightLifted.StateChanged += rbWeightLifted_StateChanged;
            rbStatsby.Children.Add(rbWeightLifted);

            rbTotalTime = new SfRadioButton { BindingContext = rbWorkout };
            rbTotalTime.SetBinding(VisualElement.IsVisibleProperty, "IsChecked");
            rbTotalTime.StateChanged += rbTotalTime_StateChanged;
            rbTotalTime.Text = Translate("TotalTime");
            rbStatsby.Children.Add(rbTotalTime);

            rbOneRepMax = new SfRadioButton { BindingContext = rbWorkout };
            rbOneRepMax.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsChecked", converter: inverseBoolean));
            rbOneRepMax.StateChanged += rbOneRepMax_StateChanged;
            rbOneRepMax.Text = Translate("OneRepMax");
            rbStatsby.Children.Add(rbOneRepMax);

            rbHeaviestSet = new SfRadioButton { BindingContext = rbWorkout };
            rbHeaviestSet.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsChecked", converter: inverseBoolean));
            rbHeaviestSet.StateChanged += rbHeaviestSet_StateChanged;
            rbHeaviestSet.Text = Translate("BestSet");
            rbStatsby.Children.Add(rbHeaviestSet);

            chartLayout.Children.Add(rbStatsby);

            lblChartInfo = new Label
            {
                Margin = new Thickness(0, 0, 0, 10),
                BindingContext = dataGrid
            };
            lblChartInfo.SetBinding(Label.TextProperty, "SelectedItem.Name");
            chartLayout.Children.Add(lblChartInfo);

            chartGraph = new _chartControl
            {
                Margin = new Thickness(10),
                HeightRequest = ForIdiom(300d, 500d, 600d, 800d)
            };
            chartGraph.SetBinding(VisualElement.IsVisibleProperty, "IsChartVisible");
            chartGraph.MinimumHeightRequest = 200;
            chartLayout.Children.Add(chartGraph);

            chartPie = new _chartPieControl
            {
                Margin = new Thickness(10),
                HeightRequest = ForIdiom(300d, 500d, 600d, 800d)
            };
            chartPie.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsChartVisible", converter: inverseBoolean));
            chartPie.MinimumHeightRequest = 200;
            chartLayout.Children.Add(chartPie);

            SlMain.Children.Add(chartLayout);

            scroll.Content = SlMain;
            root.Children.Add(scroll);

            Content = root;
        }
    }
}
