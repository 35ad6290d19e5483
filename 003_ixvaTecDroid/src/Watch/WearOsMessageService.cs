/*
 * Wear OS listener service that tracks the id of a nearby connected node in the static wearId and
 * exchanges UTF-8 messages on the "/my_path" path. Incoming messages on that path are published on
 * "UpdateLog", first resolving a node when App.IsSaWatchConnected is false. Capability changes and
 * peer connections pick a nearby node. Through UpdateWatchConnected they set the same connected
 * flag the Samsung agent uses, start notification mode, and send the "0|…" status message.
 * SendAsync resolves the node lazily, and disconnects or low memory clear the flag without
 * clearing wearId.
 */
using Android.App;
using Android.Content;
using Android.Gms.Wearable;
using Android.Runtime;
using Android.Util;
using Fitness.Shared.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ixvaTec.Droid.Watch
{
    /// <summary>
    /// The intent filters deliver wear-scheme messages whose path starts with /my_path, plus
    /// capability changes.
    /// </summary>
    [PreserveAttribute(AllMembers = true)]
    [Service(Name = "ixvatec.ixvatec.WearOsMessageService", Exported = true)]
    [IntentFilter(new[] { "com.google.android.gms.wearable.MESSAGE_RECEIVED" }, DataScheme = "wear", DataPathPrefix = "/my_path", DataHost = "*")]
    [IntentFilter(new[] { "com.google.android.gms.wearable.CAPABILITY_CHANGED" }, DataScheme = "wear", DataHost = "*")]
    public class WearOsMessageService : WearableListenerService
    {
        private static Context CurrentContext => Platform.CurrentActivity ?? Platform.AppContext;
        private const string TAG = "ixvaTecWearOs";
        // Holds the id of the nearby node that messages are sent to. It stays null until
        // GetConnectedAsync or GetConnectedPeer sets it, and GetConnectedAsync can set it back to
        // null.
        private static string wearId = null;

        public override void OnCreate()
        {
            base.OnCreate();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        // Any other path goes to the base handler. When the flag is false, GetConnectedAsync runs
        // first and may send the status message before the payload is published.
        public async override void OnMessageReceived(IMessageEvent messageEvent)
        {
            try
            {
                if (messageEvent.Path.Equals("/my_path"))
                {
                    if (!App.IsSaWatchConnected)
                        await GetConnectedAsync();

                    var payload = Encoding.UTF8.GetString(messageEvent.GetData());
                    Xamarin.Forms.MessagingCenter.Send<object, string>(this, "UpdateLog", payload);
                }
                else
                    base.OnMessageReceived(messageEvent);
            }
            catch (System.Exception ex)
            {
                ex.Report(paramName: "messageEvent", param: messageEvent);
            }
        }

        public override void SendBroadcast(Intent intent)
        {
            base.SendBroadcast(intent);
        }

        public async override void OnCapabilityChanged(ICapabilityInfo p0)
        {
            // Uses the first nearby node of the capability. A null capability or no nearby node
            // passes null, which only clears the flag.
            await GetConnectedPeer(p0?.Nodes?.FirstOrDefault(s => s.IsNearby));
        }

        public async override void OnPeerConnected(INode p0)
        {
            await GetConnectedPeer(p0);
        }

        // When no node can be resolved, the message is silently dropped. Exceptions from
        // SendMessageAsync propagate to the caller.
        public static async Task SendAsync(string message)
        {
            if (string.IsNullOrWhiteSpace(wearId))
                await GetConnectedAsync();

            if (!string.IsNullOrWhiteSpace(wearId))
                await WearableClass.GetMessageClient(CurrentContext).SendMessageAsync(wearId, "/my_path", Encoding.UTF8.GetBytes(message));
        }

        public static string GetTextStr(int stringID)
        {
            return CurrentContext.Resources.GetText(stringID);
        }

        public override void OnConnectedNodes(IList<INode> p0)
        {
            base.OnConnectedNodes(p0);
        }

        // Clears the flag and shows two toasts, one from this method and one from CloseConnection.
        // The stored wearId is kept.
        public override void OnLowMemory()
        {
            base.OnLowMemory();
            ShowMessage("low memory");
            CloseConnection();

            base.OnLowMemory();
        }

        // The flag is cleared, but wearId is kept, so a later SendAsync still targets the same
        // node id.
        public override void OnPeerDisconnected(INode p0)
        {
            base.OnPeerDisconnected(p0);
            App.IsSaWatchConnected = false;
            ShowMessage(GetTextStr(Resource.String.ConnectionLost));
        }

        private static void ShowMessage(string message)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Long)?.Show();
            });
        }

        // Deleted data items are only logged and changed items are ignored. The buffer is closed
        // after every item has been visited.
        public override void OnDataChanged(DataEventBuffer buffer)
        {
            if (Log.IsLoggable(TAG, LogPriority.Debug))
            {
                Log.Debug(TAG, "OnDataChanged: " + buffer + " for " + PackageName);
            }

            for (int i = 0; i < buffer.Count; i++)
            {
                var item = buffer.Get(i).JavaCast<IDataEvent>();
                if (item.Type == DataEvent.TypeDeleted)
                {
                    Log.Info(TAG, item + " deleted");
                }
                else if (item.Type == DataEvent.TypeChanged)
                {
                   
                }
            }

            buffer.Close();
        }

        // Takes the first nearby node among the connected nodes. If none is nearby, wearId is
        // overwritten with null and the result is false; for example, two connected nodes that are
        // both not nearby give null and false. There is no recursion through UpdateWatchConnected
        // and SendAsync, because wearId is already set by then.
        internal static async Task<bool> GetConnectedAsync()
        {
            bool result = false;

            try
            {
                var connectedDevices = await WearableClass
                            .GetNodeClient(CurrentContext).GetConnectedNodesAsync();

                if (connectedDevices?.Count > 0)
                {
                    wearId = connectedDevices.FirstOrDefault(s => s.IsNearby)?.Id;

                    if (!string.IsNullOrEmpty(wearId))
                    {
                        await UpdateWatchConnected();
                        result = true;
                    }
                }

                connectedDevices = null;
            }
            catch (Android.Gms.Common.Apis.ApiException e)
            {
                // The known "Wearable.API is not available" message becomes an unsupported-device
                // toast, and any other API error is reported.
                if (e.Message != null && e.Message.Contains("Wearable.API is not available on this device"))
                {
                    ShowMessage(GetTextStr(Resource.String.DeviceIsNotSupported));
                }
                else
                {
                    e.Report();
                }
            }
            catch (System.Exception e)
            {
                e.Report();
            }

            return result;
        }

        // A nearby node sets wearId and marks the watch connected. A null or non-nearby node only
        // clears the flag and leaves wearId unchanged.
        private static async Task GetConnectedPeer(INode p0)
        {
            try
            {
                if (p0 != null && p0.IsNearby)
                {
                    wearId = p0.Id;
                    await UpdateWatchConnected();
                }
                else
                {
                    if (App.IsSaWatchConnected)
                        App.IsSaWatchConnected = false;
                }
            }
            catch (Exception ex)
            {
                App.IsSaWatchConnected = false;
                ex.Report(paramName: "p0:", param: p0);
            }
        }

        // Callers set wearId before this runs, so SendAsync sends immediately without resolving
        // again. The status message format matches the one SAAgentService sends.
        private static async Task UpdateWatchConnected()
        {
            App.IsSaWatchConnected = true;
            global::ixvaTec.Droid.Services.ServiceHelper.StartNotificationMode(true);

            await SendAsync($"0|{App.IsInSetsPlay}|{Fitness.Shared.Helpers.Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");
            ShowMessage(GetTextStr(Resource.String.ConnectionSuccessful));
        }

        // Always returns true and does not touch wearId.
        private static bool CloseConnection()
        {
            App.IsSaWatchConnected = false;
            ShowMessage(GetTextStr(Resource.String.ConnectionLost));

            return true;
        }
    }
}
