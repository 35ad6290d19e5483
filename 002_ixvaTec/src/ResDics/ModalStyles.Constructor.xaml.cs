/*
 * Backs a XAML resource dictionary whose markup is compiled, per the XamlCompilation attribute.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModalStyles : ResourceDictionary
    {
        public ModalStyles()
        {
            // Loads the entries declared in the paired XAML into this dictionary.
            InitializeComponent();
        }
    }
}
