/*
 * Builds in code the visual template for one purchasable product on this page. The result is a
 * framed grid of six rows whose labels bind to Description, Name, LocalizedPrice and
 * FreeTrialPeriod on the item's binding context. Styles, converters and colours are looked up by
 * key through FindResource, which searches the page's resources before the application's. The
 * caller receives the Frame typed as object.
 */
using Fitness.Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class BuyProPage : BaseModalPage
    {
        #region product template
        private object LoadProductTemplate()
        {
            var grid = new Grid { RowSpacing = 2 };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Row 3 is fixed at one unit high so it holds only the separator line, while every
            // other row sizes to its content.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var headerBox = new BoxView
            {
                CornerRadius = new CornerRadius(10),
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerBox, 0);
            // A dynamic resource keeps the header colour in step if the resource value is replaced
            // at runtime.
            headerBox.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
            grid.Children.Add(headerBox);

            var descriptionLabel = new Label
            {
                Style = (Style)FindResource("LblDescriptionStyle"),
                TextColor = Color.White
            };
            // The description shares row 0 with the header box and is added after it, so its white
            // text is drawn on top of the rounded box.
            Grid.SetRow(descriptionLabel, 0);
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            grid.Children.Add(descriptionLabel);

            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("LblNameStyle")
            };
            Grid.SetRow(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            grid.Children.Add(nameLabel);

            var priceLabel = new Label
            {
                Style = (Style)FindResource("LblPriceStyle")
            };
            Grid.SetRow(priceLabel, 2);
            priceLabel.SetBinding(Label.TextProperty, "LocalizedPrice");
            grid.Children.Add(priceLabel);

            var separator = new BoxView
            {
                Margin = new Thickness(5, 0),
                BackgroundColor = Color.Silver,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(separator, 3);
            // The separator, trial label and cancel label all pass FreeTrialPeriod through the
            // same TrialVisibilityConverter, so the three appear or disappear together.
            separator.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("FreeTrialPeriod", converter: (IValueConverter)FindResource("TrialVisibilityConverter")));
            grid.Children.Add(separator);

            var trialLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            Grid.SetRow(trialLabel, 4);
            trialLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("FreeTrialPeriod", converter: (IValueConverter)FindResource("TrialVisibilityConverter")));
            trialLabel.Style = (Style)FindResource("LabelTrialStyle");
            // The same FreeTrialPeriod value drives two bindings here: one converter decides
            // visibility and another produces the displayed text.
            trialLabel.SetBinding(Label.TextProperty,
                new Binding("FreeTrialPeriod", converter: (IValueConverter)FindResource("FreeTrialConverter")));
            grid.Children.Add(trialLabel);

            var cancelLabel = new Label();
            Grid.SetRow(cancelLabel, 5);
            cancelLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("FreeTrialPeriod", converter: (IValueConverter)FindResource("TrialVisibilityConverter")));
            cancelLabel.Style = (Style)FindResource("LabelTrialStyle");
            // This text is not bound. It is resolved once by calling the translate extension
            // directly with no service provider, so every product shows the same fixed string.
            cancelLabel.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "CancelAnytime" }).ProvideValue(null);
            grid.Children.Add(cancelLabel);

            var frame = new Frame
            {
                Margin = new Thickness(2),
                Padding = new Thickness(0),
                CornerRadius = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)FindResource("frmStyle"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = grid
            };
            return frame;
        }

        private object FindResource(string key)
        {
            // The page's own dictionary is checked first, so a page-level key overrides an
            // application-level one with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Returns null when neither dictionary has the key or there is no current application.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
        #endregion
    }
}
