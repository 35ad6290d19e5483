/*
 * Base page for screens shown modally: the constructor hides the navigation bar and back button
 * and, on iOS, moves content 30 units down, and CloseClicked dismisses the page.
 */
using Xamarin.Forms;
using System;
using Xamarin.Essentials;
using Fitness.Shared.Components;
using Plugin.myToolTip;
using Xamarin.Forms.PancakeView;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model.Shared;
using System.Web;
using System.Net.Http.Headers;
using Fitness.Shared.Database;

namespace ixvaTec
{
    public class BaseModalPage : ContentPage
    {
        public BaseModalPage()
        {
            #region iOs top padding fix
            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = new Thickness(0, 30, 0, 0);
            }
            #endregion
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// This is async void so it can be wired directly as an event handler. Nothing awaits it,
        /// so exceptions are caught and reported here.
        /// </summary>
        public async void CloseClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }
        }


    }
}
