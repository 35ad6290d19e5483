// Stand-in for Syncfusion.SfNavigationDrawer.XForms: a plain Xamarin.Forms view (no drawing) with the drawer width the app sets.
using Xamarin.Forms;

namespace Syncfusion.XForms.NavigationDrawer
{
    public class SfNavigationDrawer : View
    {
        public double DrawerWidth { get; set; }
    }
}
