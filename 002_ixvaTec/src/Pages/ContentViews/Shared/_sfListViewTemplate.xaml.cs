/*
 * Sets the scaling of the view's image by the type of the bound item: exercise categories and
 * equipment are fitted whole, and anything else is stretched to fill.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Database.Model;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _sfListViewTemplate : ContentView
    {
        public _sfListViewTemplate ()
        {
            InitializeComponent ();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Runs again on each binding change, so the mode always matches the current item; a
            // null context or any other type falls through to Fill.
            if (BindingContext is ExerciseCategory || BindingContext is Equipment)
                img.Aspect = Aspect.AspectFit;
            else
                img.Aspect = Aspect.Fill;
        }
    }
}
