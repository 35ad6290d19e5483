/*
 * Builds a XAML-compiled content view and exposes its inner Syncfusion list view through a public
 * property.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class cwProgramHighlights : ContentView
    {
        public SfListView ListPrograms { get; set; }

        public cwProgramHighlights()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates listPrograms; earlier, the property
            // would stay null.
            ListPrograms = listPrograms;
        }
    }
}
