/*
 * Code-behind for a XAML resource dictionary, compiled at build time and filled when constructed.
 */
using FFImageLoading.Svg.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingStyles : ResourceDictionary
    {
        public OnBoardingStyles()
        {
            // Loads the XAML-declared resources into this dictionary; without it the dictionary
            // stays empty.
            InitializeComponent();
        }
    }
}
