/*
 * Code-behind for a build-time compiled XAML resource dictionary, whose constructor fills it with
 * the resources declared in its markup.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class MasterDetailHeaderStyles : global::Xamarin.Forms.ResourceDictionary
    {
        
        public MasterDetailHeaderStyles()
        {
            // Generated from the paired XAML file; without this call the dictionary would hold no
            // styles.
            this.InitializeComponent();
        }
    }
}
