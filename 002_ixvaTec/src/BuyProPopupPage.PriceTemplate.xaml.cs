/*
 * Builds in code the view for one subscription entry: a grid with the entry's name on the left, a
 * sale icon, and a right-aligned price stack. Every text and visibility value comes from a
 * TemplateBinding to a "BindingContext.*" path. The view therefore shows data only when it sits
 * inside a templated control whose BindingContext supplies Name, IsOnSale, OriginalPrice and
 * LocalizedPrice.
 */
using FFImageLoading.Svg.Forms;
using Plugin.XFInAppBilling;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class BuyProPage : BaseModalPage
	{
        private View CreateSubscriptionItemView()
        {
            var grid = new Grid
            {
                Margin = new Thickness(5)
            };
            // The star column takes all leftover width, so the name fills the space that the two
            // auto-sized columns, holding the icon and the prices, do not use.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var nameLabel = new Label
            {
                Margin = new Thickness(5, 5),
                FontFamily = "FontBold",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, new TemplateBinding("BindingContext.Name"));
            grid.Children.Add(nameLabel);

            var saleIcon = new SvgCachedImage
            {
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter()
                    .ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.sale.svg?Assembly=Fitness.Shared")
            };
            Grid.SetColumn(saleIcon, 1);
            // The icon is visible only while IsOnSale is true, and its look comes from the
            // DoneIconStyle resource, which SetDynamicResource reapplies if that resource is
            // replaced.
            saleIcon.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BindingContext.IsOnSale"));
            saleIcon.SetDynamicResource(VisualElement.StyleProperty, "DoneIconStyle");
            grid.Children.Add(saleIcon);

            var priceStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(priceStack, 2);

            var originalPriceLabel = new Label
            {
                FontFamily = "FontThin",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextDecorations = TextDecorations.Strikethrough
            };
            // The struck-through original price uses the same IsOnSale binding as the icon, so
            // both appear or hide together above the current price.
            originalPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BindingContext.IsOnSale"));
            originalPriceLabel.SetBinding(Label.TextProperty, new TemplateBinding("BindingContext.OriginalPrice"));
            priceStack.Children.Add(originalPriceLabel);

            var priceLabel = new Label
            {
                FontFamily = "FontMedium",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(priceLabel, 2);
            priceLabel.SetBinding(Label.TextProperty, new TemplateBinding("BindingContext.LocalizedPrice"));
            priceStack.Children.Add(priceLabel);

            // The stack is placed in the third column, set earlier, after both price labels are
            // added to it.
            grid.Children.Add(priceStack);

            return grid;
        }
    }
}
