/*
 * Code-behind for a XAML view compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Helpers.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPageViewCell : ContentView
    {
        public MasterPageViewCell()
        {
            // Builds the XAML-declared children; named elements are null before this.
            InitializeComponent();
        }
    }
}
