/*
 * Resource dictionary whose entries come from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwapStyles : ResourceDictionary
    {
        public SwapStyles()
        {
            // Loads those XAML entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
