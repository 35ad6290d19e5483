/*
 * Sets the page model's repetition label to the given value after a ten-second delay, using a
 * one-shot device timer.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class SetsPlayPage : ContentPage
    {
        void PlayTimer(string value)
        {
            var model = this.BindingContext as SetsPlayPageModel;
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                model.lblRepsText = value;
                // Returning false stops the timer after its single tick.
                return false;
            });
        }
    }
}
