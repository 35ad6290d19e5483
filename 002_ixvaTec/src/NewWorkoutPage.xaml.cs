/*
 * Page that, on each appearance with a NewWorkoutPageModel binding context, makes cwNewPage.pTimes
 * visible and adds it to cwNewPage.grd.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class NewWorkoutPage : ContentPage
    {
        public NewWorkoutPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (this.BindingContext is NewWorkoutPageModel)
            {
                this.cwNewPage.pTimes.IsVisible = true;
                // The Grid Add overload takes column then row, so pTimes goes to column 0, row 4.
                this.cwNewPage.grd.Children.Add(this.cwNewPage.pTimes, 0, 4);
            }
        }
    }
}
