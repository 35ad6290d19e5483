/*
 * A search box view that writes each text change into its BasePageModel binding context and starts
 * a search; on Android the input height is fixed at 40.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _searchBar : ContentView
    {
        public BasePageModel ViewModel { get; set; }

        public _searchBar()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.Android) { MyAutoComplete.HeightRequest = 40; }
        }

        private void MyAutoComplete_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Read again on every change so a replaced BindingContext is picked up.
            ViewModel = (BasePageModel)BindingContext;
            ViewModel.SearchText = e.NewTextValue;
            ViewModel.FindAsync();
        }
    }
}
