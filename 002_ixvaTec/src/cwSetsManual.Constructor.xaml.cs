/*
 * Partial Xamarin.Forms content view whose constructor builds its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwSetsManual : ContentView
    {
        public cwSetsManual()
        {
            // Creates the XAML-declared child controls, so code must not use them before this
            // call.
            InitializeComponent();
        }

        private void SwitchForTime_Toggled(object sender, ToggledEventArgs e)
        {
            
        }
    }
}
