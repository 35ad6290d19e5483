/*
 * Builds in code the view for one row of the exercise search list. The row is a framed grid
 * holding the name, an optional English name, the muscle category, a formatted rating and two
 * thumbnails. Every binding reads the row's own binding context, except the English-name
 * visibility, which reads the BindingContext of listExercises. Styles and the thumbnail converter
 * are fetched with FindResource, so those keys must resolve when the method runs.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Resx;
using ixvaTec.Pages.ContentViews.Shared;
using ixvaTec.ResDics;
using Syncfusion.ListView.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class cwExerciseSearch : ContentView
    {
        /// <summary>
        /// Starting with an empty delegate means the event can be raised without a null check, even
        /// when no handler is attached.
        /// </summary>
        public event EventHandler OnSelectItem  =  delegate{ };

        private View CreateExerciseItemView()
        {
            // InputTransparent makes the frame and its content ignore touches, so taps reach the
            // list underneath.
            var frame = new Frame
            {
                Margin = new Thickness(5, 2),
                Padding = new Thickness(1),
                BorderColor = Color.Silver,
                HasShadow = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };

            var grid = new Grid
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The star widths split the row 3:1:1. For example, 500 units of width give about 300
            // for the text column and 100 for each thumbnail column, before padding.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The two Auto rows fit the name labels. The two star rows split the remaining height
            // equally between the category line and the rating line.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var lblName = new Label
            {
                Margin = new Thickness(2, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)FindResource("NameStyle"),
                TextColor = Color.Black
            };
            // Paths like "name" are resolved against whatever item the list assigns to this row as
            // its BindingContext.
            lblName.SetBinding(Label.TextProperty, "name");
            Grid.SetRow(lblName, 0);
            Grid.SetColumn(lblName, 0);
            grid.Children.Add(lblName);

            var lblNameEn = new Label
            {
                FontFamily = "FontThin",
                Style = (Style)FindResource("LblDetailStyle")
            };
            // Because the source is listExercises, this path reads the list's BindingContext
            // rather than the row item. One flag therefore shows or hides the English name in
            // every row at once.
            lblNameEn.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.NameEnVisible", BindingMode.OneWay, source: listExercises));
            lblNameEn.SetBinding(Label.TextProperty, "nameEN");
            Grid.SetRow(lblNameEn, 1);
            Grid.SetColumn(lblNameEn, 0);
            grid.Children.Add(lblNameEn);

            var categoryStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The translated text is resolved once, at build time, and stored as a plain string.
            // It is not bound, so it will not follow a later language change.
            var lblMuscle = new Label
            {
                Style = (Style)FindResource("LblDetailStyle"),
                Text = (string)new TranslateExtension { Text = "Muscle" }.ProvideValue(null)
            };
            categoryStack.Children.Add(lblMuscle);
            var lblCategory = new Label
            {
                Style = (Style)FindResource("LblDetailStyle"),
                TextColor = Color.Blue
            };
            lblCategory.SetBinding(Label.TextProperty, "ExerciseCategory.name");
            categoryStack.Children.Add(lblCategory);
            Grid.SetRow(categoryStack, 2);
            Grid.SetColumn(categoryStack, 0);
            grid.Children.Add(categoryStack);

            var ratingStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            // The spans render as "(Rating : value)". Only the value span is bound; the brackets
            // and separator are fixed text.
            var ratingText = new FormattedString();
            ratingText.Spans.Add(new Span { Text = "(" });
            ratingText.Spans.Add(new Span
            {
                Style = (Style)FindResource("SpanDetailStyle"),
                Text = (string)new TranslateExtension { Text = "Rating" }.ProvideValue(null)
            });
            ratingText.Spans.Add(new Span { Text = " : " });
            var ratingValue = new Span
            {
                FontAttributes = FontAttributes.Bold,
                Style = (Style)FindResource("SpanDetailStyle"),
                TextColor = Color.DarkGoldenrod
            };
            // The F2 format always shows two decimals, so a rating of 3.5 appears as "3.50".
            ratingValue.SetBinding(Span.TextProperty, new Binding("Rating", stringFormat: "{0:F2}"));
            ratingText.Spans.Add(ratingValue);
            ratingText.Spans.Add(new Span { Text = ")" });
            var lblRating = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)FindResource("LblDetailStyle"),
                FormattedText = ratingText
            };
            ratingStack.Children.Add(lblRating);
            Grid.SetRow(ratingStack, 3);
            Grid.SetColumn(ratingStack, 0);
            grid.Children.Add(ratingStack);

            var firstImage = new SvgCachedImage();
            // Both thumbnails bind to the same ExerciseImages property through the same converter.
            // They differ only in the converter parameter: "0" here and "1" for the second image.
            firstImage.SetBinding(CachedImage.SourceProperty, new Binding("ExerciseImages", converter: (IValueConverter)FindResource("ThumbnailConvertor"), converterParameter: "0"));
            firstImage.Style = (Style)FindResource("ExerciseImgStyle");
            Grid.SetRow(firstImage, 0);
            // Spanning all four rows lets each thumbnail take the full height beside the text
            // lines.
            Grid.SetRowSpan(firstImage, 4);
            Grid.SetColumn(firstImage, 1);
            grid.Children.Add(firstImage);

            var secondImage = new SvgCachedImage();
            secondImage.SetBinding(CachedImage.SourceProperty, new Binding("ExerciseImages", converter: (IValueConverter)FindResource("ThumbnailConvertor"), converterParameter: "1"));
            secondImage.Style = (Style)FindResource("ExerciseImgStyle");
            Grid.SetRow(secondImage, 0);
            Grid.SetRowSpan(secondImage, 4);
            Grid.SetColumn(secondImage, 2);
            grid.Children.Add(secondImage);

            // The frame is the root, so the caller receives the whole row as one view.
            frame.Content = grid;
            return frame;
        }
    }
}
