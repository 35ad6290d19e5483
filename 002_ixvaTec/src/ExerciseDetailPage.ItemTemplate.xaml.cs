/*
 * Builds the row template for an exercise list: each row is a two-row grid with a small rounded
 * badge showing DisplayOrder in a fixed 20-unit column, the word-wrapped Name filling the rest,
 * and a one-unit silver divider underneath. Each call to the factory lambda creates a new set of
 * controls whose bindings resolve against that row's ExerciseDetailModel binding context.
 */
using ixvaTec.Helpers.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class ExerciseDetailPage : TabbedPage
    {
        private static DataTemplate CreateExerciseItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // The 20-unit column matches the badge's 20x20 size request, so the badge fits the
                // column exactly and the name starts at the same offset on every row.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // This one-unit row holds only the divider; its height matches the divider's
                // HeightRequest.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var orderLabel = new Label
                {
                    BackgroundColor = Color.Transparent,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center
                };
                // The path is relative to the row's binding context, and nameof keeps it in step
                // if the model property is renamed.
                orderLabel.SetBinding(Label.TextProperty, nameof(ExerciseDetailModel.DisplayOrder));

                var orderFrame = new Frame
                {
                    Padding = new Thickness(5),
                    BorderColor = Color.Transparent,
                    CornerRadius = 10f,
                    HeightRequest = 20,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 20,
                    Content = orderLabel
                };
                // A dynamic resource follows later changes to the "backgroundColor" resource, so
                // the badge can recolour without rebuilding rows.
                orderFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
                Grid.SetRow(orderFrame, 0);
                Grid.SetColumn(orderFrame, 0);
                grid.Children.Add(orderFrame);

                var nameLabel = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Phone
                        ? Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                        : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Start
                };
                nameLabel.SetBinding(Label.TextProperty, nameof(ExerciseDetailModel.Name));
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                grid.Children.Add(nameLabel);

                var divider = new BoxView
                {
                    BackgroundColor = Color.Silver,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(divider, 1);
                Grid.SetColumn(divider, 0);
                // Spanning both columns runs the divider under the badge as well as the name.
                Grid.SetColumnSpan(divider, 2);
                grid.Children.Add(divider);

                return grid;
            });
        }
    }
}
