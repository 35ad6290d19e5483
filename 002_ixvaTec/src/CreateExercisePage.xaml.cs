/*
 * Page code-behind whose XAML is compiled at build time and loaded in the constructor.
 */
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateExercisePage : BaseModalPage
    {
        public CreateExercisePage()
        {
            // Builds the controls declared in XAML, so named elements stay null until this call.
            InitializeComponent();
        }
    }
}
