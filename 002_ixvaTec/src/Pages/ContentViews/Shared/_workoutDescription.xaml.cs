/*
 * A Xamarin.Forms content view whose layout comes from its paired XAML, compiled at build time.
 */
namespace ixvaTec.Pages.ContentViews.Shared {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class _workoutDescription : global::Xamarin.Forms.ContentView {
        
        public _workoutDescription() {
            // Builds the XAML-defined child elements; without this call the view shows nothing.
            this.InitializeComponent();
        }
    }
}
