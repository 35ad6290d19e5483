/*
 * Code-behind for a XAML resource dictionary whose markup is compiled at build time and loaded on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingStyles : ResourceDictionary
    {
        public RatingStyles()
        {
            // Fills this dictionary from its XAML; without this call it stays empty.
            InitializeComponent();
        }
    }
}
