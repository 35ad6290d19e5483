/*
 * Builds the view from its compiled XAML, then publishes the XAML-named workout list through a
 * public property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;

using FreshMvvm;
using Fitness.Shared;
using FFImageLoading.Forms;




namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwWorkoutHighlights : ContentView
    {
        public SfListView ListWorkouts { get; set; }
        public cwWorkoutHighlights()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the named list; assigned earlier, the
            // property would hold null.
            ListWorkouts = listWorkouts;
        }
    }
}
