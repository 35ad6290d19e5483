/*
 * Builds step two of five: loads the XAML layout, sets a localized title, then stores a style for
 * numeric up-down entries in the page resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalinfoPage : ContentPage
    {
        public PersonalinfoPage()
        {
            InitializeComponent();
            Title = Fitness.Shared.Resx.AppRes.Step + " 2/5";
            // Runs after InitializeComponent because it uses ageNumericUpDown, which the XAML
            // creates.
            SizedLayout();

        }
        void SizedLayout()
        {
            ageNumericUpDown.IsDouble = false;
            Style NumerixStyle = new Style(typeof(XFNumericUpDownEntry.NumericUpDownEntry))
            {
                Setters =
                {
                    new Setter { Property = View.HorizontalOptionsProperty, Value =LayoutOptions.FillAndExpand},
                    new Setter { Property = View.VerticalOptionsProperty, Value =LayoutOptions.Start},
                    new Setter { Property = XFNumericUpDownEntry.NumericUpDownEntry.MaxValueProperty, Value = 500 },

                }
            };

            // Takes the page's Height at the moment this line runs.
            NumerixStyle.Setters.Add(new Setter { Property = HeightRequestProperty, Value = Height });
            // Adds or replaces the style under the key "NumericStyle".
            Resources["NumericStyle"] = NumerixStyle;
        }
    }
}
