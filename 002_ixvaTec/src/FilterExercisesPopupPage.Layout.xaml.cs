/*
 * Builds the exercise-filter popup in code: it registers styles and a converter in page resources,
 * then adds a header and a scrolling stack of switches, combo boxes and a 0–5 rating slider, all
 * bound to view-model properties by name.
 */
using Fitness.Shared.Convertors;
using Fitness.Shared.Resx;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Syncfusion.SfRangeSlider.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class FilterExercisesPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.MergedDictionaries.Add(new ResDics.FilterStyles());
            Resources.Add("NumericToTextLightConvertor", new NumericToTextLightConvertor());

            var infoIconStyle = new Style(typeof(SvgCachedImage));
            infoIconStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = Device.Idiom == TargetIdiom.Phone ? 20d : 48d });
            infoIconStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = Device.Idiom == TargetIdiom.Phone ? 20d : 48d });
            infoIconStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            Resources.Add("InfoIconStyle", infoIconStyle);

            var lblStyle = new Style(typeof(Label));
            lblStyle.Setters.Add(new Setter
            {
                Property = Label.FontSizeProperty,
                Value = Device.GetNamedSize(Device.Idiom == TargetIdiom.Phone ? NamedSize.Micro : NamedSize.Small, typeof(Label))
            });
            Resources.Add("LblStyle", lblStyle);

            var filterImgStyle = new Style(typeof(SvgCachedImage));
            filterImgStyle.Setters.Add(new Setter { Property = CachedImage.AspectProperty, Value = Aspect.AspectFit });
            filterImgStyle.Setters.Add(new Setter { Property = CachedImage.FadeAnimationEnabledProperty, Value = (bool?)true });
            filterImgStyle.Setters.Add(new Setter { Property = VisualElement.InputTransparentProperty, Value = true });
            filterImgStyle.Setters.Add(new Setter
            {
                Property = CachedImage.ErrorPlaceholderProperty,
                Value = new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared")
            });
            filterImgStyle.Setters.Add(new Setter
            {
                Property = VisualElement.HeightRequestProperty,
                Value = new OnIdiom<double> { Desktop = 48d, Phone = 32d, TV = 48d, Tablet = 48d }
            });
            filterImgStyle.Setters.Add(new Setter
            {
                Property = VisualElement.WidthRequestProperty,
                Value = new OnIdiom<double> { Desktop = 48d, Phone = 32d, TV = 48d, Tablet = 48d }
            });
            Resources.Add("FilterImgStyle", filterImgStyle);

            SizeChanged += FilterExercisesPopupPage_OnSizeChanged;

            Animation = new ScaleAnimation
            {
                DurationIn = 400,
                DurationOut = 800,
                EasingIn = Easing.CubicIn,
                EasingOut = Easing.CubicOut,
                PositionIn = MoveAnimationOptions.Right,
                PositionOut = MoveAnimationOptions.Right,
                ScaleIn = 1.2,
                ScaleOut = 0.8
            };

            GridMain = new Grid();
            GridMain.Style = (Style)StaticResource("GridStyle");
            GridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
            GridMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            HeaderLayout = new Grid();
            Grid.SetRow(HeaderLayout, 0);
            HeaderLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
            HeaderLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            HeaderLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            HeaderLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            HeaderLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Header = new Label
            {
                Margin = new Thickness(10, 5),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                Text = Translate("Filters"),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(Header, 0);
            Grid.SetColumn(Header, 0);
            HeaderLayout.Children.Add(Header);

            BtnReset = new XFNumericUpDownEntry.Shared.ImageButton();
            Grid.SetRow(BtnReset, 0);
            Grid.SetColumn(BtnReset, 1);
            BtnReset.Margin = new Thickness(10);
            BtnReset.SetBinding(XFNumericUpDownEntry.Shared.ImageButton.CommandProperty, new Binding("ResetCommand"));
            BtnReset.HorizontalOptions = LayoutOptions.EndAndExpand;
            BtnReset.InputTransparent = false;
            BtnReset.ItemTapped += Reset_Tapped;
            BtnReset.SetValue(CachedImage.SourceProperty,
                new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.reset.svg?assembly=Fitness.Shared"));
            BtnReset.Style = (Style)StaticResource("InfoIconStyle");
            HeaderLayout.Children.Add(BtnReset);

            TotalExercises = new Label();
            Grid.SetRow(TotalExercises, 1);
            Grid.SetColumn(TotalExercises, 0);
            Grid.SetColumnSpan(TotalExercises, 2);
            TotalExercises.SetBinding(Label.FormattedTextProperty, new Binding("TotalExerciseCount",
                converter: (IValueConverter)StaticResource("NumericToTextLightConvertor"),
                converterParameter: Translate("Exercises")));
            TotalExercises.HorizontalTextAlignment = TextAlignment.Center;
            TotalExercises.Style = (Style)StaticResource("LblStyle");
            TotalExercises.TextColor = Color.White;
            TotalExercises.VerticalTextAlignment = TextAlignment.Center;
            HeaderLayout.Children.Add(TotalExercises);

            GridMain.Children.Add(HeaderLayout);

            SlFiltersMain = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(SlFiltersMain, 1);

            var scrollView = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand };

            slFilters = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            slFilters.Children.Add(new Label { Text = Translate("Favorites") });

            var onlyFavoritesSwitch = new Switch { HorizontalOptions = LayoutOptions.StartAndExpand };
            onlyFavoritesSwitch.SetBinding(Switch.IsToggledProperty, new Binding("OnlyFavorites"));
            slFilters.Children.Add(onlyFavoritesSwitch);

            slFilters.Children.Add(new Label { Text = Translate("Custom") });

            var onlyCustomsSwitch = new Switch { HorizontalOptions = LayoutOptions.StartAndExpand };
            onlyCustomsSwitch.SetBinding(Switch.IsToggledProperty, new Binding("OnlyCustoms"));
            slFilters.Children.Add(onlyCustomsSwitch);

            slFilters.Children.Add(new Label { Text = Translate("Muscle") });

            PcrCategories = new SfComboBox();
            PcrCategories.SetBinding(SfComboBox.DataSourceProperty, new Binding("ExerciseCategories"));
            PcrCategories.DisplayMemberPath = "name";
            PcrCategories.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedExerciseCategory", BindingMode.TwoWay));
            PcrCategories.Watermark = Translate("All");
            var categoryTemplate = new DataTemplate();
            ((IDataTemplate)categoryTemplate).LoadTemplate = CreateCategoryItemView;
            PcrCategories.ItemTemplate = categoryTemplate;
            slFilters.Children.Add(PcrCategories);

            slFilters.Children.Add(new Label { Text = Translate("Equipment") });

            PcrEquipments = new SfComboBox();
            PcrEquipments.SetBinding(SfComboBox.DataSourceProperty, new Binding("ExerciseEquipments"));
            PcrEquipments.DisplayMemberPath = "name";
            PcrEquipments.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedEquipment", BindingMode.TwoWay));
            PcrEquipments.Watermark = Translate("All");
            var equipmentTemplate = new DataTemplate();
            var equipmentTemplateLoader = new EquipmentItemTemplate
            {
                parentValues = new object[] { equipmentTemplate, PcrEquipments, slFilters, scrollView, SlFiltersMain, GridMain, this },
                root = this
            };
            ((IDataTemplate)equipmentTemplate).LoadTemplate = equipmentTemplateLoader.LoadDataTemplate;
            PcrEquipments.ItemTemplate = equipmentTemplate;
            slFilters.Children.Add(PcrEquipments);

            slFilters.Children.Add(new Label { Text = Translate("ForceType") });

            pcrForce = new SfComboBox();
            pcrForce.SetBinding(SfComboBox.DataSourceProperty, new Binding("Forces"));
            pcrForce.DisplayMemberPath = "name";
            pcrForce.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedForce", BindingMode.TwoWay));
            pcrForce.Watermark = Translate("All");
            slFilters.Children.Add(pcrForce);

            slFilters.Children.Add(new Label { Text = Translate("MechanicType") });

            pcrMechanic = new SfComboBox();
            pcrMechanic.SetBinding(SfComboBox.DataSourceProperty, new Binding("MechanicTypes"));
            pcrMechanic.DisplayMemberPath = "name";
            pcrMechanic.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMechanicType", BindingMode.TwoWay));
            pcrMechanic.Watermark = Translate("All");
            slFilters.Children.Add(pcrMechanic);

            slFilters.Children.Add(new Label { Text = Translate("Rating") });

            RangeSlider = new SfRangeSlider();
            RangeSlider.Margin = new Thickness(0);
            RangeSlider.SetDynamicResource(SfRangeSlider.KnobColorProperty, "backgroundColor");
            RangeSlider.SetDynamicResource(SfRangeSlider.LabelColorProperty, "backgroundColor");
            RangeSlider.SetValue(SfRangeSlider.MaximumProperty, 5d);
            RangeSlider.SetValue(SfRangeSlider.MinimumProperty, 0d);
            RangeSlider.SetValue(SfRangeSlider.OrientationProperty, Syncfusion.SfRangeSlider.XForms.Orientation.Horizontal);
            RangeSlider.RangeChanging += RangeSlider_RangeChanging;
            RangeSlider.SetBinding(SfRangeSlider.RangeEndProperty, new Binding("RatingTo"));
            RangeSlider.SetBinding(SfRangeSlider.RangeStartProperty, new Binding("RatingFrom"));
            RangeSlider.SetValue(SfRangeSlider.ShowRangeProperty, true);
            RangeSlider.SetValue(SfRangeSlider.ShowValueLabelProperty, true);
            RangeSlider.SetValue(SfRangeSlider.SnapsToProperty, SnapsTo.StepValues);
            RangeSlider.SetValue(SfRangeSlider.TickFrequencyProperty, 1d);
            RangeSlider.SetValue(SfRangeSlider.TickPlacementProperty, TickPlacement.BottomRight);
            RangeSlider.SetValue(SfRangeSlider.ToolTipPlacementProperty, ToolTipPlacement.BottomRight);
            RangeSlider.SetValue(SfRangeSlider.ToolTipPrecisionProperty, 2);
            RangeSlider.SetDynamicResource(SfRangeSlider.TrackColorProperty, "backgroundColor");
            RangeSlider.SetDynamicResource(SfRangeSlider.TrackSelectionColorProperty, "backgroundColor");
            RangeSlider.SetValue(SfRangeSlider.ValuePlacementProperty, ValuePlacement.BottomRight);
            slFilters.Children.Add(RangeSlider);

            scrollView.Content = slFilters;
            SlFiltersMain.Children.Add(scrollView);
            GridMain.Children.Add(SlFiltersMain);

            Content = GridMain;
        }

        private object StaticResource(string key)
        {
            // The page's own resources take priority, then application resources.
            return Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];
        }

        private static string Translate(string text)
        {
            // Calls the extension with a null service provider, so each label's text is translated
            // once, when the view is built.
            return (string)((IMarkupExtension)new TranslateExtension { Text = text }).ProvideValue(null);
        }
    }
}
