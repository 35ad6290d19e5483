/*
 * Renders a label's policy text by splitting a localized resource string on '#' and turning each
 * piece into a styled span, with two known tokens shown as blue link-style text. The LinkType
 * bindable property picks the resource string and font size. The constructor builds the text once
 * from the current value, and the property-changed callback rebuilds it on each later change.
 */
using System;

using Fitness.Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _policy : ContentView
    {

        public static readonly BindableProperty LinkTypeProperty = BindableProperty.Create(nameof(LinkType), typeof(LinkType), typeof(_policy), defaultBindingMode: BindingMode.OneWayToSource, propertyChanged: PageChanged);
        /// <summary>
        /// Runs only when LinkType actually changes, so it replaces the text the constructor built;
        /// it relies on the bindable being this view.
        /// </summary>
        private static void PageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pred = bindable as _policy;
            FormattedString formatedTxt = GetText((LinkType)newValue);
            pred.lblPolicy.FormattedText = formatedTxt;
        }

        private static FormattedString GetText(LinkType linkType)
        {
            FormattedString mfs;

            // Example: "Read #PrivacyPolicy# now" splits into "Read ", "PrivacyPolicy" and " now",
            // giving three spans with the middle one styled as a link. A leading, trailing or
            // doubled '#' yields an empty string, which becomes an empty gray span.
            string[] spaSplit; if (linkType == LinkType.PrivacyPolicy) { spaSplit = AppRes.PrivacyText.Split('#'); } else { spaSplit = AppRes.SubsInfoMoreInfo.Split('#'); }

            mfs = new FormattedString();
            // Privacy text uses the smaller Micro size; every other link type uses Small.
            double fSize = Device.GetNamedSize(linkType == LinkType.PrivacyPolicy ? NamedSize.Micro : NamedSize.Small, typeof(Label));
            foreach (string str in spaSplit)
            {
                mfs.Spans.Add(GetSpanString(str, fSize));
            }
            return mfs;
        }


        private static Span GetSpanString(string span, double fontSize)
        {
            // Token matching is exact and case-sensitive; any other segment is kept verbatim as
            // gray regular text.
            switch (span)
            {
                case "PrivacyPolicy":
                    return new Span
                    {
                        Text = " " + AppRes.PrivacyPolicy + " ",
                        FontAttributes = FontAttributes.Bold,
                        FontSize = fontSize,
                        TextColor = Color.FromHex("#2196F3")
                    };
                case "TermsCondition":
                    return new Span
                    {
                        Text = " " + AppRes.Terms + " ",
                        FontFamily = "FontMedium",
                        FontSize = fontSize,
                        TextColor = Color.FromHex("#2196F3")
                    };
                default:
                    return new Span
                    {
                        Text = span,
                        FontFamily = "FontRegular",
                        FontSize = fontSize,
                        TextColor = Color.Gray
                    };
            }
        }

        public LinkType LinkType
        {
            get { return ((LinkType)GetValue(LinkTypeProperty)); }
            set { SetValue(LinkTypeProperty, value); }
        }
        public _policy()
        {
            InitializeComponent();

            FormattedString formatedTxt = GetText(LinkType);
            lblPolicy.FormattedText = formatedTxt;
        }
    }
}
