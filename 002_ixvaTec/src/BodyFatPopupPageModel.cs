/*
 * View model for a popup that exposes a name and description; its close command removes the top
 * popup from the popup stack with animation.
 */
using System;
using FreshMvvm;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ixvaTec
{
    public class BodyFatPopupPageModel : FreshBasePageModel
    {
        public string description { get; set; }

        public string name { get; set; }

        public Command CloseClick 
        { 
            get 
            {
                // Each read of CloseClick builds a new Command instance.
                return new Command(async () =>
                {
                    await PopupNavigation.Instance.PopAsync(true);         
                });
            }
        }
    }
}
