/*
 * Backs a XAML resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ixvaTec.ResDics {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutListStyles : global::Xamarin.Forms.ResourceDictionary {
        public WorkoutListStyles() {
            // Loads the entries defined in this dictionary's XAML markup.
            InitializeComponent();
        }
    }
}
