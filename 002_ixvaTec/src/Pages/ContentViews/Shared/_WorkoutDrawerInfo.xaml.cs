/*
 * Builds a drawer content view and, on phones measured between 3 and 5 inches, stores a compact
 * white-on-black centered label style with font size 8 under the key "LabelStyle".
 */
using ixvaTec.ResDics;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class _workoutLogDrawerInfo : ContentView
	{
        public _workoutLogDrawerInfo ()
		{
			InitializeComponent ();
            // Runs after InitializeComponent, so the style goes into the view's resources once the
            // XAML content is loaded.
            SizedLayout();
        }

        void SizedLayout()
        {
            // The lower bound is inclusive and the upper exclusive: 4.9 inches gets the compact
            // style, while 5.0 does not.
            if (App.PhoneSizeInInches >= 3 && App.PhoneSizeInInches < 5)
            {
                Style lableStyle = new Style(typeof(Label))
                {
                    Setters =
                        {
                            new Setter { Property = Label.TextColorProperty, Value = Color.White},
                            new Setter { Property = Label.HorizontalOptionsProperty, Value = LayoutOptions.Center},
                            new Setter { Property = Label.BackgroundColorProperty,Value= Color.Black},

                        }
                };

                lableStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 8 });

                // Assigning through the indexer adds the key or overwrites an existing entry.
                Resources["LabelStyle"] = lableStyle;
            }
        }

    }
}
