/*
 * Backs a popup view that hands its form grid and two pickers to callers through properties,
 * starts with the weeks picker hidden, closes the popup on request, and explains sharing in an
 * alert.
 */
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Resx;
using Plugin.myToolTip;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cwNew : ContentView
    {
        public Grid grd { get; set; }
        public Picker pWeeks { get; set; }
        public Picker pTimes { get; set; }
        public cwNew() 
        {
            InitializeComponent();
            grd = grdForm;
            // The weeks picker stays hidden until other code sets its IsVisible.
            pcrWeeks.IsVisible = false;
            pWeeks = pcrWeeks;
            pTimes = pcrTotalTime;
        }
        async void OnClose(object sender, EventArgs e)
        {
            // Pops whichever popup page is topmost, with animation.
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void InfoShareOthers_Tapped(object sender, System.EventArgs e)
        {
            await Application.Current.MainPage.DisplayAlert(AppRes.Share, AppRes.SharewithothersInfo, AppRes.OK);
        }

    }
}
