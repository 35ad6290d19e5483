/*
 * Xamarin.Forms dependency that provides IWearService over Wear OS. Connect and Send delegate to
 * the static methods of WearOsMessageService, which share its cached node id. Cancel performs no
 * action and returns false.
 */
using Android.Content;
using Android.Gms.Wearable;
using Android.Runtime;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using ixvaTec.Droid.Services;
using myNotifications;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Encoding = System.Text.Encoding;
using Exception = System.Exception;
using Fitness.Shared.Runtime;

[assembly: Xamarin.Forms.Dependency(typeof(ixvaTec.Droid.Watch.WearService))]

namespace ixvaTec.Droid.Watch
{
    [PreserveAttribute(AllMembers = true)]
    public class WearService : Java.Lang.Object, IWearService
    {
        public async Task<bool> Connect()
        {
            // Returns true only when a nearby connected node was found and marked connected.
            return await WearOsMessageService.GetConnectedAsync();
        }

        /// <summary>
        /// The try block is empty, so this always returns false.
        /// </summary>
        public bool Cancel()
        {
            bool result = false;

            try
            {
            }
            catch (System.Exception ex)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns true whenever SendAsync completes, including when no node was found and nothing
        /// was sent. Exceptions from sending propagate to the caller.
        /// </summary>
        public async Task<bool> Send(string data)
        {
            await WearOsMessageService.SendAsync(data);

            return true;
        }

    }
}
