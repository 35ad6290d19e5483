/*
 * Code-behind for a page derived from BaseModalPage, with its XAML compiled at build time.
 */
using Fitness.Shared.Resx;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : BaseModalPage
    {
        public RegisterPage()
        {
            // Creates the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
