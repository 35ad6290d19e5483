/*
 * Code-behind for the workout log edit page; its constructor only loads the XAML-compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditWorkoutLogPage : ContentPage
    {
        public EditWorkoutLogPage()
        {
            InitializeComponent();
        }
    }
}
