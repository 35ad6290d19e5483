/*
 * Builds in code two views for the workout list: a red delete panel (icon over label) whose tap
 * runs the list's delete command on its own item, and a group header cell. The header's colour,
 * title and alignment all come from one converter, and an expand icon and workout count sit beside
 * the title.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace ixvaTec
{
    public partial class cwWorkoutLogs : ContentView
    {
        View LoadDataTemplate()
        {
            var deleteTap = new TapGestureRecognizer();
            // The command comes from the list's BindingContext rather than the item's, and the
            // parameter binding "." passes the tapped item itself to OnDeleteClick.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnDeleteClick", source: list));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            // Each style is looked up by key in this view's Resources, so a missing key fails here
            // when the template is built.
            var deleteIcon = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                Style = (Style)Resources["ImgSwapStyle"],
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Icons.delete.svg"),
                GestureRecognizers =
                {
                    deleteTap
                }
            };
            Grid.SetRow(deleteIcon, 0);

            var deleteLabel = new Label
            {
                Style = (Style)Resources["LblSwapStyle"],
                Text = new Fitness.Shared.Resx.TranslateExtension() { Text = "Delete", IsUpper = true }.ProvideValue(null)?.ToString()
            };
            Grid.SetRow(deleteLabel, 1);

            var grid = new Grid
            {
                BackgroundColor = Color.FromRgb(220, 89, 95),
                Style = (Style)Resources["GrdSwapStyle"],
                RowDefinitions =
                {
                    new RowDefinition{ Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*") },
                    new RowDefinition{ Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") }
                },

                Children =
                {
                    deleteIcon,
                    deleteLabel
                }
            };
            return grid;
        }

        /// <summary>
        /// The group header (it was cwWorkoutLogs.xaml): the expand icon, the year or week title and
        /// the group's count of workouts, coloured and aligned by the group's level.
        /// </summary>
        object LoadGroupHeaderTemplate()
        {
            // The same converter feeds three bindings of different target types (background
            // colour, formatted text, text alignment), so it must choose its output by the
            // requested target type.
            var headerConverter = (IValueConverter)Resources["YearWeekGroupHeaderConverter"];
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // After the fixed 30-unit icon column, the two star columns share the rest equally: at
            // width 330 each gets 150.
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Level", converter: headerConverter));

            var normalImage = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            normalImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("IsExpand", converter: (IValueConverter)Resources["BoolToImageConverter"]));
            grid.Children.Add(normalImage, 0, 0);

            var title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            title.SetBinding(Label.FormattedTextProperty, new Binding("Key", converter: headerConverter));
            title.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding("Level", converter: headerConverter));
            grid.Children.Add(title, 1, 0);

            // The second label copies this font size once at construction, keeping both count
            // labels the same size.
            var countLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), TextColor = Color.Gray };
            countLabel.SetBinding(Label.TextProperty, "Count");
            var count = new StackLayout
            {
                Padding = new Thickness(0, 0, 20, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = { countLabel, new Label { FontSize = countLabel.FontSize, TextColor = Color.Gray, Text = Translate("Workouts") } }
            };
            grid.Children.Add(count, 2, 0);
            // The grid is wrapped in a ViewCell, unlike the delete panel, which returns the bare
            // view.
            return new ViewCell { View = grid };
        }
    }
}
