/*
 * Builds the exercise search view in code: a super-set header and horizontal list shown when
 * IsSuperSet is true, a search bar, and a swipeable exercise list, with the styles and templates
 * stored in the view's resources.
 */
using System;
using Fitness.Shared.Convertors;
using Fitness.Shared.Resx;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using ixvaTec.Convertors;
using ixvaTec.Pages.ContentViews.Shared;
using ixvaTec.Pages.TemplateControls;
using ixvaTec.ResDics;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class cwExerciseSearch : ContentView
    {
        private cwExerciseSearch mycwExerciseSearch;
        private Grid grdSuperSet;
        private SfListView ListSuperSetExercises;
        private SfListView listExercises;

        /// <summary>
        /// Picks a size by device type; ByIdiom(50, 100, 150, 150) returns 100 on a tablet, and
        /// desktop falls to other.
        /// </summary>
        private static double ByIdiom(double phone, double tablet, double tv, double other)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return phone;
                case TargetIdiom.Tablet:
                    return tablet;
                case TargetIdiom.TV:
                    return tv;
                default:
                    return other;
            }
        }

        /// <summary>
        /// DataTemplate factories such as CreateExerciseItemView run once for each item created,
        /// not here.
        /// </summary>
        private void InitializeComponent()
        {
            var rootLayout = new StackLayout();
            var superSetGrid = new Grid();
            var superSetList = new SfListView();
            var exerciseList = new SfListView();

            Xamarin.Forms.Internals.INameScope nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("mycwExerciseSearch", this);
            if (StyleId == null)
            {
                StyleId = "mycwExerciseSearch";
            }
            nameScope.RegisterName("grdSuperSet", superSetGrid);
            superSetGrid.StyleId = "grdSuperSet";
            nameScope.RegisterName("ListSuperSetExercises", superSetList);
            superSetList.StyleId = "ListSuperSetExercises";
            nameScope.RegisterName("listExercises", exerciseList);
            exerciseList.StyleId = "listExercises";

            mycwExerciseSearch = this;
            grdSuperSet = superSetGrid;
            ListSuperSetExercises = superSetList;
            listExercises = exerciseList;

            // Resources
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.MergedDictionaries.Add(new ExerciseImgStyles());
            resources.MergedDictionaries.Add(new RatingStyles());
            resources.MergedDictionaries.Add(new SwapStyles());
            resources.Add("BoolToTextConvertor", new BoolToTextConvertor());
            resources.Add("FavoriteConvertor", new FavoriteConvertor());
            resources.Add("ThumbnailConvertor", new thumbnailConvertor());
            resources.Add("AppColorToButtonConverter", new PopupEssentials.Converters.AppColorToButtonConverter());

            double microLabelSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            resources.Add("LblDetailStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = View.MarginProperty, Value = new Thickness(2, 0) },
                    new Setter { Property = Label.FontSizeProperty, Value = microLabelSize },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FontRegular" },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Gray }
                }
            });

            resources.Add("SpanDetailStyle", new Style(typeof(Span))
            {
                Setters =
                {
                    new Setter { Property = Span.FontSizeProperty, Value = microLabelSize },
                    new Setter { Property = Span.FontFamilyProperty, Value = "FontRegular" }
                }
            });

            resources.Add("LabelNameTemplateStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = microLabelSize },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
                    new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Start },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
                }
            });

            resources.Add("GridTemplateStyle", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#CDCDCD") },
                    new Setter { Property = Grid.ColumnSpacingProperty, Value = 0d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = ByIdiom(15, 25, 15, 50) },
                    new Setter { Property = VisualElement.OpacityProperty, Value = 0.75 },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End }
                }
            });

            resources.Add("ImageTemplateStyle", new Style(typeof(SvgCachedImage))
            {
                Setters =
                {
                    new Setter { Property = CachedImage.AspectProperty, Value = Aspect.AspectFit },
                    new Setter { Property = CachedImage.CacheDurationProperty, Value = (TimeSpan?)TimeSpan.FromDays(120) },
                    new Setter { Property = CachedImage.CacheTypeProperty, Value = (CacheType?)CacheType.Disk },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = ByIdiom(50, 100, 50, 150) },
                    new Setter { Property = CachedImage.LoadingPlaceholderProperty, Value = ImageSource.FromFile("loading.gif") },
                    new Setter { Property = CachedImage.RetryCountProperty, Value = 1 }
                }
            });

            resources.Add("AbsoluteLayoutTemplateStyle", new Style(typeof(AbsoluteLayout))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand }
                }
            });

            resources.Add("GridMainTemplateStyle", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = Grid.ColumnSpacingProperty, Value = 0d },
                    new Setter { Property = VisualElement.InputTransparentProperty, Value = true }
                }
            });

            var dataTemplate = new DataTemplate(CreateExerciseTemplate);
            resources.Add("DataTemplate", dataTemplate);

            var emptyNewTemplateLoader = new NewItemTemplate { root = this };
            var emptyNewTemplate = new DataTemplate(emptyNewTemplateLoader.LoadDataTemplate);
            emptyNewTemplateLoader.parentValues = new object[] { emptyNewTemplate, resources, this };
            resources.Add("EmptyNewTemplate", emptyNewTemplate);

            var listNewItemTemplateControl = new ListNewItemTemplateControl
            {
                DataTemplate = dataTemplate,
                EmptyNewTemplate = emptyNewTemplate
            };
            resources.Add("ListNewItemTemplateControl", listNewItemTemplateControl);
            resources.Add("SfBorderArray", new double[] { 3d, 4d });

            SizeChanged += OnSizeChanged;

            // Layout
            rootLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            rootLayout.Orientation = StackOrientation.Vertical;
            rootLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            superSetGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            superSetGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSuperSet", BindingMode.OneWay));
            superSetGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            superSetGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ByIdiom(50, 100, 150, 150)) });

            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerGrid, 0);
            headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

            var headerLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = microLabelSize,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                Text = (string)new TranslateExtension { Text = "SuperSetExercises" }.ProvideValue(null),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            headerGrid.Children.Add(headerLabel);
            superSetGrid.Children.Add(headerGrid);

            Grid.SetRow(superSetList, 1);
            superSetList.AllowSwiping = false;
            superSetList.BackgroundColor = Color.AliceBlue;
            superSetList.HorizontalOptions = LayoutOptions.FillAndExpand;
            superSetList.IsStickyFooter = false;
            superSetList.ItemSize = ByIdiom(50, 100, 50, 150);
            superSetList.ItemSpacing = new Thickness(2);
            superSetList.ItemTapped += ListSuperSetExercises_ItemTapped;
            superSetList.ItemTemplate = listNewItemTemplateControl;
            superSetList.SetBinding(SfListView.ItemsSourceProperty, new Binding("SuperSetExercises"));
            superSetList.Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal;
            superSetList.PropertyChanged += ListSuperSetExercises_PropertyChanged;
            superSetList.SetDynamicResource(SfListView.SelectionBackgroundColorProperty, "backgroundColor");
            superSetList.SelectionGesture = TouchGesture.Tap;
            superSetList.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            superSetList.VerticalOptions = LayoutOptions.FillAndExpand;
            superSetList.LayoutManager = new LinearLayout();
            superSetGrid.Children.Add(superSetList);

            rootLayout.Children.Add(superSetGrid);
            rootLayout.Children.Add(new _searchBar());

            exerciseList.AllowSwiping = true;
            exerciseList.HorizontalOptions = LayoutOptions.FillAndExpand;
            exerciseList.IsEnabled = true;
            exerciseList.IsStickyFooter = false;
            exerciseList.IsStickyHeader = false;
            exerciseList.ItemHolding += List_ItemHolding;
            exerciseList.ItemSize = ByIdiom(110, 150, 110, 200);
            exerciseList.ItemSpacing = new Thickness(1);
            exerciseList.SetBinding(SfListView.ItemsSourceProperty, new Binding("Exercises"));
            exerciseList.ScrollStateChanged += ListExercises_ScrollStateChanged;
            exerciseList.SetBinding(SfListView.SelectedItemProperty, new Binding("SelectedExercise", BindingMode.OneWayToSource));
            exerciseList.SetDynamicResource(SfListView.SelectionBackgroundColorProperty, "backgroundColor");
            exerciseList.SelectionChanged += ListExercises_SelectionChanged;
            exerciseList.SetBinding(SfListView.SelectionModeProperty, new Binding("ListSelectionMode"));
            exerciseList.SwipeEnded += ListView_SwipeEnded;
            exerciseList.SwipeOffset = ByIdiom(250, 300, 350, 350);
            exerciseList.Swiping += ListView_Swiping;
            exerciseList.VerticalOptions = LayoutOptions.FillAndExpand;

            exerciseList.LeftSwipeTemplate = CreateDetailsSwipeTemplate();
            exerciseList.RightSwipeTemplate = CreateFavoriteSwipeTemplate();

            exerciseList.LayoutManager = new GridLayout { SpanCount = (int)ByIdiom(1, 1, 2, 2) };

            exerciseList.ItemTemplate = new DataTemplate(CreateExerciseItemView);

            rootLayout.Children.Add(exerciseList);

            Content = rootLayout;
        }
    }
}
