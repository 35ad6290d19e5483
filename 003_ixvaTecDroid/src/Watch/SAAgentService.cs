/*
 * Samsung Accessory provider agent that links the phone to a peer watch agent and exchanges UTF-8
 * text over one cached socket. Every constructor requests the agent through AgentCallback. Peers
 * that are found get a connection request, and peers that ask to connect are accepted. On a
 * successful response the socket is stored in a static field, App.IsSaWatchConnected is set,
 * notification mode starts, and a "0|…" status message is sent. Incoming bytes are published on
 * the "UpdateLog" message channel. Connection loss, Cancel and low memory all go through
 * CloseConnection, which closes and clears the socket, resets the flag and shows a toast.
 */
using Android.App;
using Android.Content;
using Com.Samsung.Android.Sdk.Accessory;
using Java.Lang;
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Essentials;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using String = System.String;
using Android.Runtime;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using ixvaTec.Droid.Services;
using Fitness.Shared.Runtime;

namespace ixvaTec.Droid.Watch
{
    [PreserveAttribute(AllMembers = true)]
    [Service(Exported = true, Name = "ixvaTec.Droid.Watch.SAAgentService")]
    public class SAAgentService : SAAgentV2
    {
        /// <summary>
        /// This Java class object is passed to the base constructors, so the SDK creates
        /// SAAgentServiceSocket instances for connections.
        /// </summary>
        private static readonly Class SASOCKET_CLASS = Class.FromType(typeof(SAAgentServiceSocket)).Class;
        /// <summary>
        /// This is the single shared socket; null means not connected. Send, OnReceive and
        /// CloseConnection all read it, so every instance of this service uses the same connection.
        /// </summary>
        private static SAAgentServiceSocket SocketServiceCache { get; set; } = null;
        private static readonly String TAG = typeof(SAAgentService).FullName;
        private static int AppIconResourceId { get; set; }
        /// <summary>
        /// Prefers the current activity and falls back to the application context. It is used for
        /// the agent request and for string lookups.
        /// </summary>
        private static Context CurrentContext => Platform.CurrentActivity ?? Platform.AppContext;

        private String ChannelId { get; set; } = DefaultChannelId;
        private static String DefaultChannelId { get; set; } = "SAAgentServiceId";

        private String Channel { get; set; } = DefaultChannel;
        private static String DefaultChannel { get; set; } = "SAAgentServiceChannel";

        /// <summary>
        /// This channel id is passed with every payload written in Send.
        /// </summary>
        private static readonly int CHANNEL_ID = 104;

        /// <summary>
        /// A binder that holds a reference back to the service instance it was created with.
        /// </summary>
        [PreserveAttribute(AllMembers = true)]
        public class AgentBinder : Binder
        {
            public AgentBinder(SAAgentService service) => Service = service;
            public SAAgentService Service { get; private set; }
        }

        [PreserveAttribute(AllMembers = true)]
        public class SAAgentServiceSocket : SASocket
        {
            /// <summary>
            /// Export gives the generated Java class a parameterless constructor that passes the
            /// same name to the SASocket base.
            /// </summary>
            [Export(SuperArgumentsString = "\"SAAgentServiceSocket\"")]
            public SAAgentServiceSocket() : base(nameof(SAAgentServiceSocket))
            {
            }

            public override void Send(int p0, byte[] p1)
            {
                base.Send(p0, p1);
            }

            public override void SendCompressed(int p0, byte[] p1)
            {
                base.SendCompressed(p0, p1);
            }

            /// <summary>
            /// If the shared socket cache is null, the message is dropped and a connection-lost
            /// toast is shown. Otherwise the bytes are decoded as UTF-8 and published on
            /// "UpdateLog" with this socket as sender. Any failure is reported together with the
            /// raw bytes.
            /// </summary>
            public override void OnReceive(int channelId, byte[] bytes)
            {
                try
                {
                    // Check for lost connection
                    if (SocketServiceCache == null)
                    {
                        ShowMessage(GetText(Resource.String.ConnectionLost));
                        return;
                    }

                    string message = Encoding.UTF8.GetString(bytes);
                    MessagingCenter.Send<object, string>(this, "UpdateLog", message);
                }
                catch (Exception ex)
                {
                    ex.Report(paramName: "bytes:", param: bytes);
                }
            }

            /// <summary>
            /// After the toast, CloseConnection closes and clears the cached socket and resets the
            /// connected flag.
            /// </summary>
            protected override void OnServiceConnectionLost(int p0)
            {
                ShowMessage(GetText(Resource.String.ConnectionLost));

                SAAgentService.CloseConnection();
            }

            public override void OnError(int p0, string p1, int p2)
            {
                ShowMessage(p1);
            }
        }

        /// <summary>
        /// The exported super call hands the nested socket class to the Java base, matching
        /// SASOCKET_CLASS on the managed side.
        /// </summary>
        [Export(SuperArgumentsString = "\"SAAgentService\" , p0, SAAgentService_SAAgentServiceSocket.class")]
        public SAAgentService(Context p0) : base("SAAgentService", p0, SASOCKET_CLASS)
        {
            InitiliazeService();
        }

        [Export(SuperArgumentsString = "p0, p1, SAAgentService_SAAgentServiceSocket.class")]
        public SAAgentService(string p0, Context p1) : base(p0, p1, SASOCKET_CLASS)
        {
            InitiliazeService();
        }

        /// <summary>
        /// This constructor is used when an existing Java object is wrapped, and it also runs
        /// InitiliazeService. As a result, the agent request is issued each time a managed peer is
        /// created.
        /// </summary>
        public SAAgentService(IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {
            InitiliazeService();
        }

        private void InitiliazeService()
        {
            // This instance is only passed along in error reports below.
            var mAccessory = new SA();

            try
            {
                // The SDK later delivers the agent to AgentCallback.OnAgentAvailable, which stores
                // it in the static AgentCallback.Service.
                SAAgentV2.RequestAgent(CurrentContext, TAG, new AgentCallback());
            }
            catch (SsdkUnsupportedException e)
            {
                // ProcessUnsupportedException always returns false, so unsupported-SDK cases are
                // only shown as a toast and are never reported.
                if (ProcessUnsupportedException(e))
                {
                    e.Report(paramName: "mAccessory:", param: mAccessory);
                }
            }
            catch (Exception e)
            {
                e.Report(paramName: "mAccessory:", param: mAccessory);
            }
        }

        /// <summary>
        /// Null data sends nothing and returns true. When no socket is cached, CloseConnection runs
        /// and a connection-lost toast follows if it returns true, yet the method still returns
        /// true. It returns false only when an exception is thrown, for example while writing to
        /// the socket.
        /// </summary>
        public bool Send(string data)
        {
            try
            {
                if (data != null)
                {
                    if (SocketServiceCache != null)
                    {
                        SocketServiceCache.Send(CHANNEL_ID, Encoding.UTF8.GetBytes(data));
                    } else
                    {
                        if (CloseConnection())
                            ShowMessage(GetText(Resource.String.ConnectionLost));
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                e.Report(paramName: "SocketServiceCache:", param: $"{SocketServiceCache} data:{data}");
                return false;
            }
        }

        /// <summary>
        /// This is static so the nested socket callbacks and the static helpers can look up
        /// localized text.
        /// </summary>
        private static string GetText(int stringID)
        {
            return CurrentContext.Resources.GetText(stringID);
        }

        /// <summary>
        /// Returns CloseConnection's result. An unexpected exception is shown in a toast, reported,
        /// and turned into false.
        /// </summary>
        public bool Cancel()
        {
            try
            {
                return CloseConnection();
            }
            catch (Exception ex)
            {
                ShowMessage(ex.ToString());
                ex.Report(paramName: "SocketServiceCache:", param: SocketServiceCache);
                return false;
            }
        }

        protected override void OnFindPeerAgentsResponse(SAPeerAgent[] p0, int result)
        {
            try
            {
                // Only a PeeragentFound result with a non-empty array continues; a null array
                // throws here and is reported. Each peer then gets a connection request, and each
                // result arrives in OnServiceConnectionResponse.
                if (result != SAAgentV2.PeeragentFound || p0.Length == 0)
                    return;

                foreach (SAPeerAgent peerAgent in p0)
                {
                    base.RequestServiceConnection(peerAgent);
                }
            }
            catch (Exception e)
            {
                e.Report(paramName: "p0:", param: ($"{p0} result:{result}"));
            }
        }

        protected override void OnServiceConnectionRequested(SAPeerAgent p0)
        {
            try
            {
                if (p0 != null)
                {
                    // Any non-null peer that asks to connect is accepted without further checks.
                    AcceptServiceConnectionRequest(p0);
                }
            }
            catch (Exception e)
            {
                e.Report(paramName: "p0:", param: p0);
            }
        }

        protected override void OnServiceConnectionResponse(SAPeerAgent p0, SASocket socket, int result)
        {
            try
            {
                // On success with a socket, the flag is set and the socket is cached before Send,
                // because Send needs the cache to deliver the status message. That message is
                // "0|{IsInSetsPlay}|{language}", for example "0|False|en". A success with a null
                // socket changes nothing.
                switch (result)
                {
                    case SAAgent.ConnectionSuccess:
                        if (socket != null)
                        {
                            App.IsSaWatchConnected = true;
                            SocketServiceCache = (SAAgentServiceSocket)socket;
                            var maxDataSize = p0.MaxAllowedDataSize;
                            var maxMessageSize = p0.MaxAllowedMessageSize;

                            global::ixvaTec.Droid.Services.ServiceHelper.StartNotificationMode(true);
                            Send($"0|{App.IsInSetsPlay}|{Settings.CurrentCultureInfo.TwoLetterISOLanguageName}");

                            ShowMessage(GetText(Resource.String.ConnectionSuccessful));
                        }

                        break;

                    // For an already existing connection, the flag ends up true, but a
                    // connection-lost toast is still shown.
                    case SAAgent.ConnectionAlreadyExist:
                        App.IsSaWatchConnected = false;

                        App.IsSaWatchConnected = true;
                        ShowMessage(GetText(Resource.String.ConnectionLost));

                        break;

                    // Any other result clears the flag.
                    default:
                        App.IsSaWatchConnected = false;

                        ShowMessage(GetText(Resource.String.ConnectionLost));

                        break;
                }
            }
            catch (Exception e)
            {
                App.IsSaWatchConnected = false;
                e.Report(paramName: "p0:", param: $"{p0} result:{result}");
            }
        }

        /// <summary>
        /// The toast is posted to the main thread, so the SDK callbacks can call this from any
        /// thread. It uses the application context.
        /// </summary>
        private static void ShowMessage(string message)
        {
            Device.BeginInvokeOnMainThread(() => {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Long)?.Show();
            });
        }

        protected override void OnPeerAgentsUpdated(SAPeerAgent[] p0, int p1)
        {
            base.OnPeerAgentsUpdated(p0, p1);
        }

        /// <summary>
        /// Closes and clears the cached socket if there is one, then always clears the flag, shows
        /// a toast and returns true. If Close throws, the exception is reported, false is returned,
        /// and both the cache and the flag keep their values.
        /// </summary>
        private static bool CloseConnection()
        {
            try
            {
                if (SocketServiceCache != null)
                {
                    SocketServiceCache.Close();
                    ResetCache();
                }

                App.IsSaWatchConnected = false;
                ShowMessage(GetText(Resource.String.ConnectionLost));

                return true;
            }
            catch (Exception ex)
            {
                ex.Report();
                return false;
            }
        }

        /// <summary>
        /// Called when low memory
        /// </summary>
        protected override void OnLowMemory()
        {
            // The connection is dropped before the base handler runs.
            ShowMessage("low memory");
            CloseConnection();

            base.OnLowMemory();
        }

        /// <summary>
        /// Reset Cache
        /// </summary>
        private static void ResetCache()
        {
            SocketServiceCache = null;
        }

        /// <summary>
        /// Maps vendor or device, missing library, and library update cases to localized messages.
        /// Any other type shows the exception text. The method always returns false.
        /// </summary>
        private bool ProcessUnsupportedException(SsdkUnsupportedException e)
        {
            var errMsg = e.ToString();
            switch (e.Type)
            {
                case SsdkUnsupportedException.VendorNotSupported:
                case SsdkUnsupportedException.DeviceNotSupported:
                    errMsg = GetText(Resource.String.DeviceIsNotSupported);
                    break;
                case SsdkUnsupportedException.LibraryNotInstalled:
                    errMsg = GetText(Resource.String.PleaseInstallAccessoryLibrary);
                    break;
                case SsdkUnsupportedException.LibraryUpdateIsRequired:
                case SsdkUnsupportedException.LibraryUpdateIsRecommended:
                    errMsg = GetText(Resource.String.PleaseUpgradeTheLibrary);
                    break;
            }
            ShowMessage(errMsg);
            return false;
        }
    }
}
