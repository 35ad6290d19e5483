/*
 * Code-behind for a ContentView whose content is built from its XAML markup, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared {
    [XamlCompilation ( XamlCompilationOptions.Compile )]
    public partial class _musclesProgressControl : ContentView {
        public _musclesProgressControl () {
            // Creates the child elements declared in the XAML; the constructor does nothing else.
            InitializeComponent ();
        }
    }
}
