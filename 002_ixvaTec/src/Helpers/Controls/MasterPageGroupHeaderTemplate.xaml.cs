/*
 * Code-behind for a Xamarin.Forms view whose content is defined in its XAML, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Helpers.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPageGroupHeaderTemplate : ContentView
    {
        public MasterPageGroupHeaderTemplate()
        {
            // Builds the child elements declared in the XAML; without this call the view would
            // stay empty.
            InitializeComponent();
        }
    }
}
