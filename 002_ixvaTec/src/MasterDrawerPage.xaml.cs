/*
 * Shows a caller-supplied list view as a drawer menu page with no navigation bar or back button,
 * and calls its bound page model each time the page appears.
 */
using System;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    // navigation menu
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class MasterDrawerPage : ContentPage
    {

        public MasterDrawerPage(string menuPageTitle, SfListView listView)
        {

            Title = menuPageTitle;
            if (Device.RuntimePlatform != "UWP") BackgroundColor = Color.FromHex("#c8c8c8");


            NavigationPage.SetHasBackButton(this, false);

            NavigationPage.SetHasNavigationBar(this, false);



            Content = listView;
            BindingContext = new MasterDrawerPageModel();

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The cast relies on the model set in the constructor, so replacing BindingContext
            // with another type makes this line throw.
            await ((MasterDrawerPageModel)BindingContext).GetUserUpdateProfile(false);
        }

    }
}
