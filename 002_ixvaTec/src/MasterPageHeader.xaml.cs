/*
 * Code-behind for a header view whose XAML markup is compiled at build time and loaded on
 * construction.
 */
using FFImageLoading.Transformations;
using Fitness.Shared.Convertors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPageHeader : ContentView
    {
        public MasterPageHeader()
        {
            // Builds the children from the XAML; without this call the header stays empty.
            InitializeComponent();
        }
    }
}
