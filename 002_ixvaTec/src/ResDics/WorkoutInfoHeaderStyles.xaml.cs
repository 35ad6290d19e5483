/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutInfoHeaderStyles : ResourceDictionary
    {
        public WorkoutInfoHeaderStyles()
        {
            // Fills this dictionary with the entries declared in its XAML.
            InitializeComponent();
        }
    }
}
