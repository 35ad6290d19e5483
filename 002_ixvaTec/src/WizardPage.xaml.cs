/*
 * XAML-compiled page whose constructor loads its markup and sets a localized step-counter title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Resx;
namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardPage : ContentPage
    {
        public WizardPage()
        {
            InitializeComponent();
            // The step number and total are fixed here, so the title always reads step 1 of 5.
            Title = AppRes.Step + " 1/5";
        }
       
    }
}
