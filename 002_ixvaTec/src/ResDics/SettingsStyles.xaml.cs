/*
 * Code-behind for a resource dictionary whose entries are declared in paired XAML compiled at
 * build time.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Threading.Tasks;
using global::Xamarin.Forms;
using global::Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsStyles : ResourceDictionary
    {
        public SettingsStyles()
        {
            // Skipping this leaves the XAML entries unloaded.
            InitializeComponent();
        }
    }
}
