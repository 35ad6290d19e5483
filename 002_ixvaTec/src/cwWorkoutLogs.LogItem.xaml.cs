/*
 * Builds in code the card that shows one workout log entry. The card's five-row, three-column grid
 * shows the name, day, location, date, total time, score, exercise and set counts, total weight
 * and a muscle map, each bound to the item's binding context. A translucent overlay with a done
 * icon sits above the grid in the same AbsoluteLayout and is visible only while IsCompleted is
 * true. Styles and converters are looked up through FindResource, captions come from Translate,
 * and sizes that differ by device come from ByIdiom.
 */
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Models;
using Fitness.Shared.Resx;
using ixvaTec.Helpers.Controls;
using ixvaTec.ResDics;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class cwWorkoutLogs : ContentView
    {
        #region workout log item template
        /// <summary>
        /// Each call builds a fresh, independent view tree and sets no binding context, so every
        /// binding here resolves against whatever context the returned frame receives later.
        /// </summary>
        private View CreateWorkoutLogItemView()
        {
            // The coloured dot before the name. ByIdiom makes it 6 units square on a phone, 10 on
            // a tablet and 12 on any other idiom.
            var headerIndicator = new Frame
            {
                Padding = ByIdiom(1, 2, 2),
                BorderColor = Color.Transparent,
                CornerRadius = ByIdiom(3f, 5f, 6f),
                HeightRequest = ByIdiom(6d, 10d, 12d),
                WidthRequest = ByIdiom(6d, 10d, 12d),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(headerIndicator, 0);
            // If the converter resource is not found, FindResource returns null and the cast
            // passes null on without throwing.
            headerIndicator.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("IsInRemote", converter: (IValueConverter)FindResource("BoolToColorConverter")));

            var nameLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = (Style)FindResource("NameStyle"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, new Binding("name"));

            // The Auto column keeps the dot at its requested width, and the star column gives the
            // name all remaining width. With NoWrap, a long name is cut rather than wrapped.
            var header = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { headerIndicator, nameLabel }
            };
            // Row 0 of the outer grid, spanning all three of its columns.
            Grid.SetRow(header, 0);
            Grid.SetColumn(header, 0);
            Grid.SetColumnSpan(header, 3);

            var dayLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            Grid.SetRow(dayLabel, 1);
            Grid.SetColumn(dayLabel, 0);
            // The nested path reads the DateTime member of DateCreatedLocal before
            // DateToDayConvertor turns it into day text.
            dayLabel.SetBinding(Label.TextProperty,
                new Binding("DateCreatedLocal.DateTime", converter: (IValueConverter)FindResource("DateToDayConvertor")));
            // A dynamic resource, so the colour follows later changes to the "backgroundColor"
            // resource entry.
            dayLabel.SetDynamicResource(Label.TextColorProperty, "backgroundColor");

            var locationLabel = new Label
            {
                Style = (Style)FindResource("LblInfoStyle")
            };
            Grid.SetRow(locationLabel, 2);
            Grid.SetColumn(locationLabel, 0);
            // The parameter "location" selects which of WorkoutPropsConverter's outputs is
            // produced from LocationTypeId.
            locationLabel.SetBinding(Label.TextProperty,
                new Binding("LocationTypeId", converter: (IValueConverter)FindResource("WorkoutPropsConverter"), converterParameter: "location"));

            var dateLabel = new Label
            {
                FontFamily = "FontThin",
                Style = (Style)FindResource("LblInfoStyle")
            };
            Grid.SetRow(dateLabel, 3);
            // Spans rows 3 and 4 of column 0.
            Grid.SetRowSpan(dateLabel, 2);
            Grid.SetColumn(dateLabel, 0);
            // "{0:g}" formats the value as the current culture's short date followed by its short
            // time.
            dateLabel.SetBinding(Label.TextProperty, new Binding("DateCreatedLocal.DateTime", stringFormat: "{0:g}"));

            // A null converter parameter, unlike the other info labels, which pass their
            // translated caption.
            var totalTimeLabel = CreateInfoLabel("TotalTime", "totalTime", "TimeConvertor", null);
            totalTimeLabel.LineBreakMode = LineBreakMode.WordWrap;
            Grid.SetRow(totalTimeLabel, 1);
            Grid.SetColumn(totalTimeLabel, 1);

            var scoreLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.Center
            };
            scoreLabel.SetBinding(Label.TextProperty, new Binding("Score"));
            scoreLabel.SetDynamicResource(Label.TextColorProperty, "backgroundColor");

            var scoreImage = new SvgCachedImage
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = ByIdiom(24d, 32d, 48d),
                WidthRequest = ByIdiom(24d, 32d, 48d),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.score.svg?assembly=Fitness.Shared")
            };
            // The string map built by AppColorToButtonConverter from Score, with "#FFFFFF" as the
            // parameter, is applied to the SVG's text before it is drawn.
            scoreImage.SetBinding(SvgCachedImage.ReplaceStringMapProperty,
                new Binding("Score", converter: (IValueConverter)FindResource("AppColorToButtonConverter"), converterParameter: "#FFFFFF"));

            var scorePanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { scoreLabel, scoreImage }
            };
            Grid.SetRow(scorePanel, 4);
            Grid.SetColumn(scorePanel, 0);

            var exercisesLabel = CreateInfoLabel("Exercises", "totalExercises", "NumericToTextConvertor", Translate("Exercises"));
            Grid.SetRow(exercisesLabel, 2);
            Grid.SetColumn(exercisesLabel, 1);

            var setsLabel = CreateInfoLabel("Sets", "totalSets", "NumericToTextConvertor", Translate("Sets"));
            Grid.SetRow(setsLabel, 3);
            Grid.SetColumn(setsLabel, 1);

            // The path "." binds to the whole binding context, so WeightConverter receives the
            // entire item rather than one property.
            var weightLabel = CreateInfoLabel("WeightTotal", ".", "WeightConverter", Translate("WeightTotal"));
            Grid.SetRow(weightLabel, 4);
            Grid.SetColumn(weightLabel, 1);

            // InputTransparent lets touches pass through the map. It fills column 2 across rows 1
            // to 4, drawing from workoutLogExerciseMappings.
            var muscleMap = new MuscleMapLayoutLog
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };
            Grid.SetRow(muscleMap, 1);
            Grid.SetRowSpan(muscleMap, 4);
            Grid.SetColumn(muscleMap, 2);
            muscleMap.SetBinding(MuscleMapLayoutLog.ItemsSourceProperty, new Binding("workoutLogExerciseMappings"));

            // Column 0 sizes to its content, and columns 1 and 2 split the remaining width
            // equally. The five star rows share the height equally.
            var content = new Grid
            {
                Padding = new Thickness(10),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                Children =
                {
                    header,
                    dayLabel,
                    locationLabel,
                    dateLabel,
                    totalTimeLabel,
                    scorePanel,
                    exercisesLabel,
                    setsLabel,
                    weightLabel,
                    muscleMap
                }
            };
            // With every flag proportional, bounds (0.5, 0.5, 1, 1) centre the grid and make it
            // fill the AbsoluteLayout. The overlay uses the same bounds, so it covers the grid
            // exactly.
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.All);

            var doneImage = new SvgCachedImage
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 72,
                WidthRequest = 72,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Icons.done.svg")
            };
            // No converter parameter is passed here, unlike the score icon's binding.
            doneImage.SetBinding(SvgCachedImage.ReplaceStringMapProperty,
                new Binding("IsCompleted", converter: (IValueConverter)FindResource("AppColorToButtonConverter")));

            var completedOverlay = new Grid
            {
                BackgroundColor = new Color(0, 0, 0, 0.501960813999176),
                InputTransparent = true,
                Children = { doneImage }
            };
            AbsoluteLayout.SetLayoutBounds(completedOverlay, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(completedOverlay, AbsoluteLayoutFlags.All);
            completedOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCompleted"));

            // Android and UWP get a transparent frame background, and other platforms keep the
            // default. The overlay is added after the content, so it is drawn on top. The
            // input-transparent AbsoluteLayout lets touches pass through the card's contents.
            return new Frame
            {
                Margin = new Thickness(10, 5),
                Padding = new Thickness(1),
                BackgroundColor = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP
                    ? Color.Transparent
                    : Color.Default,
                BorderColor = Color.Silver,
                HasShadow = true,
                Content = new AbsoluteLayout
                {
                    InputTransparent = true,
                    Children = { content, completedOverlay }
                }
            };
        }

        /// <summary>
        /// Returns a label of three spans: the translated caption in bold, the separator " : ", and
        /// the value. For ("Sets", "totalSets", "NumericToTextConvertor", Translate("Sets")), the
        /// value is totalSets passed through NumericToTextConvertor with the translated word as the
        /// parameter.
        /// </summary>
        private Label CreateInfoLabel(string titleKey, string valuePath, string converterKey, object converterParameter)
        {
            var valueSpan = new Span
            {
                Style = (Style)FindResource("SpanInfoStyle")
            };
            valueSpan.SetBinding(Span.TextProperty,
                new Binding(valuePath, converter: (IValueConverter)FindResource(converterKey), converterParameter: converterParameter));

            return new Label
            {
                Margin = new Thickness(5, 0),
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Style = (Style)FindResource("SpanBoldInfoStyle"), Text = Translate(titleKey) },
                        new Span { Text = " : " },
                        valueSpan
                    }
                }
            };
        }

        /// <summary>
        /// Checks the view's own Resources first, then the application's, and returns null if
        /// neither holds the key. Callers cast the result to Style or IValueConverter, and a null
        /// result casts to null without throwing.
        /// </summary>
        private object FindResource(string key)
        {
            // Resources is null-checked before TryGetValue is called on it.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private static string Translate(string key)
        {
            // Calls the markup extension's ProvideValue directly with a null service provider and
            // casts the result to string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static T ByIdiom<T>(T phone, T tablet, T other)
        {
            // Phone returns the first value, Tablet the second, and every other idiom the third.
            // For example, ByIdiom(24d, 32d, 48d) returns 32 on a tablet.
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return phone;
                case TargetIdiom.Tablet:
                    return tablet;
                default:
                    return other;
            }
        }
        #endregion
    }
}
