/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExercisePage : ContentPage
    {
        public ExercisePage()
        {
            // Builds the XAML-declared content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
