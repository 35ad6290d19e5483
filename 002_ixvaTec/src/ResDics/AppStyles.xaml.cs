using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    /// <summary>
    /// Shared colors and styles of the app.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppStyles : ResourceDictionary
    {
        public AppStyles()
        {
            // Loads the keys from AppStyles.xaml; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
