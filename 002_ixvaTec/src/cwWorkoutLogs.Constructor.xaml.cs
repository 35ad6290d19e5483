/*
 * Builds the workout log view from its compiled XAML, then binds it to a view model resolved
 * through FreshMvvm.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwWorkoutLogs : ContentView
    {
        public cwWorkoutLogs()
        {
            InitializeComponent();
            // Resolving builds a page for the view model; this view keeps only that page's binding
            // context.
            BindingContext = FreshPageModelResolver.ResolvePageModel<cwWorkoutLogsViewModel>().BindingContext;
        }
    }
}
