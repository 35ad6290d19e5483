/*
 * Resource dictionary filled from its paired XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ixvaTec.ResDics {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSettingsStyles : ResourceDictionary {
        public PopupSettingsStyles() {
            // Loads the XAML-defined resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
