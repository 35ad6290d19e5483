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
                Style = (Style)LookupResource("txtStyle"),
                Text = "SubsInfo".Translate()
            };
            layout.Children.Add(txtSubsInfo);

            var terms = new _policy();
            // Selects the terms-and-conditions link for the _policy view.
            terms.SetValue(_policy.LinkTypeProperty, LinkType.TermsCondition);
            layout.Children.Add(terms);

            return layout;
        }

        object LookupResource(string key)
        {
            // Page resources win over application resources with the same key; with neither
            // holding the key the result is null, so the cast to Style yields a null style and the
            // label keeps default styling.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
