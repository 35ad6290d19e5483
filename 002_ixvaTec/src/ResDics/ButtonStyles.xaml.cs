/*
 * Backs a resource dictionary whose entries come from its build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonStyles : ResourceDictionary
    {
        public ButtonStyles()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
