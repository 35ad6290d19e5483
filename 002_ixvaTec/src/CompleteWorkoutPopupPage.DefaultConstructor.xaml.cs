/*
 * Constructs the workout-completion popup page, hiding the navigation bar before loading its
 * compile-time-compiled XAML layout.
 */
using Fitness.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace ixvaTec
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompleteWorkoutPopupPage : BasePopupPage
    {
        public CompleteWorkoutPopupPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
