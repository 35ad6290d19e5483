// Stand-in for OneSignal (Com.OneSignal): initialisation is accepted, the device has no push subscription (no player
// id), and a test can open a notification to raise NotificationWasOpened.
using System.Collections.Generic;

namespace Com.OneSignal
{
    public static class OneSignal
    {
        public static Core.OneSignalSDK Default { get; } = new Core.OneSignalSDK();
    }
}

namespace Com.OneSignal.Core
{
    public class OneSignalSDK
    {
        public delegate void NotificationActionDelegate(NotificationOpenedResult result);

        public event NotificationActionDelegate NotificationWasOpened;

        public bool ShareLocation { get; set; }

        public void Initialize(string appId) { }

        public void SendTag(string key, string value) { }

        public System.Threading.Tasks.Task SetExternalUserId(string externalId) => System.Threading.Tasks.Task.CompletedTask;

        // Test hook: the user opens a push notification.
        public void OpenNotification(NotificationOpenedResult result) => NotificationWasOpened?.Invoke(result);
    }

    public class NotificationOpenedResult
    {
        public Notification notification;
    }

    public class Notification
    {
        public Dictionary<string, object> additionalData;
    }
}

namespace Com.OneSignal.Android
{
    public static class OneSignal
    {
        public static OSDeviceState DeviceState { get; } = new OSDeviceState();
    }

    public class OSDeviceState
    {
        public string UserId => null;
    }
}
