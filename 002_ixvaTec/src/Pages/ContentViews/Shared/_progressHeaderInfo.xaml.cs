/*
 * Builds a header view and, on phones measured at 3 inches or more but under 5, sets a LabelStyle
 * resource for centered white-on-black labels. The size check runs right after
 * InitializeComponent, once the XAML content has been loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _progressHeaderInfo : ContentView
    {
        public _progressHeaderInfo()
        {
            InitializeComponent();
            SizedLayout();
        }

        private void SizedLayout()
        {
            // The upper bound is exclusive, so 4.7 inches gets the style and 5.0 does not.
            if (App.PhoneSizeInInches >= 3 && App.PhoneSizeInInches < 5)
            {
                var style = new Style(typeof(Label))
                {
                    Setters =
                    {
                        new Setter { Property = Label.TextColorProperty, Value = Color.White },
                        new Setter { Property = Label.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                        new Setter { Property = Label.BackgroundColorProperty, Value = Color.Black }
                    }
                };
                style.Setters.Add(new Setter{Property = Label.FontSizeProperty,Value = 8});
              

                // Stored in this view's own resources, so it serves lookups from this view and its
                // children, not the whole app.
                this.Resources["LabelStyle"] = style;
            }
        }


    }
}
