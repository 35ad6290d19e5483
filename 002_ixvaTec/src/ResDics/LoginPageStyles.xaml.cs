/*
 * Backs a XAML resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPageStyles : ResourceDictionary
    {
        public LoginPageStyles()
        {
            // Loads the entries declared in the paired XAML into this dictionary.
            InitializeComponent();
        }
    }
}
