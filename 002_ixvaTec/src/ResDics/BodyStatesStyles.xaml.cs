/*
 * Code-behind for a build-time-compiled XAML resource dictionary whose resources load on
 * construction.
 */
namespace ixvaTec.ResDics {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class BodyStatesStyles : Xamarin.Forms.ResourceDictionary {
        
        public BodyStatesStyles() {
            // Without this generated call, the XAML-declared resources are never added.
            this.InitializeComponent();
        }
    }
}
