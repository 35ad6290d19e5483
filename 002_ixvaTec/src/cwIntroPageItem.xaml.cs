/*
 * Code-behind for a content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwIntroPageItem : ContentView
    {
        public cwIntroPageItem()
        {
            // Builds the XAML-defined child elements; named elements are unset before this.
            InitializeComponent();
        }
    }
}
