/*
 * Builds the subscription-info section of the purchase page: a padded vertical stack with a
 * translated description label, followed by a _policy view set to the terms-and-conditions link
 * type.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ixvaTec.Pages.ContentViews.Shared;

namespace ixvaTec
{
    public partial class BuyProPage : BaseModalPage
    {
        View LoadDataTemplate()
        {
            var layout = new StackLayout { Margin = new Thickness(10, 10, 10, 20) };

            var txtSubsInfo = new Label
            {
                Style = (Style)FindResource("txtStyle"),
                Text = "SubsInfo".Translate()
            };
            layout.Children.Add(txtSubsInfo);

            var terms = new _policy();
            // The link type is set through the bindable property before the view is added to the
            // layout.
            terms.SetValue(_policy.LinkTypeProperty, LinkType.TermsCondition);
            layout.Children.Add(terms);

            return layout;
        }
    }
}
