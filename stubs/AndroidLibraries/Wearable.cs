// Stand-in for Google Play services Wearable (Android.Gms.Wearable, Common.Apis): the listener service the app
// derives from, and node and message clients for a watch that is not there unless a test adds one.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Wearable
{
    public abstract class WearableListenerService : Service
    {
        /// <summary>
        /// Returns no binder, unlike Play services' WearableListenerService, whose binder is how
        /// the system delivers watch events to it.
        /// </summary>
        public override IBinder OnBind(Intent intent) => null;
        public virtual void OnMessageReceived(IMessageEvent messageEvent) { }
        public virtual void OnCapabilityChanged(ICapabilityInfo capabilityInfo) { }
        public virtual void OnPeerConnected(INode peer) { }
        public virtual void OnPeerDisconnected(INode peer) { }
        public virtual void OnConnectedNodes(IList<INode> connectedNodes) { }
        public virtual void OnDataChanged(DataEventBuffer dataEvents) { }
    }

    public interface IMessageEvent : IJavaObject
    {
        string Path { get; }
        byte[] GetData();
    }

    public interface INode : IJavaObject
    {
        string Id { get; }
        bool IsNearby { get; }
    }

    public interface ICapabilityInfo : IJavaObject
    {
        ICollection<INode> Nodes { get; }
    }

    public interface IDataEvent : IJavaObject
    {
        int Type { get; }
    }

    public abstract class DataEvent
    {
        public const int TypeChanged = 1;
        public const int TypeDeleted = 2;
    }

    public class DataEventBuffer : Java.Lang.Object
    {
        readonly List<Java.Lang.Object> events = new List<Java.Lang.Object>();
        public int Count => events.Count;
        public Java.Lang.Object Get(int index) => events[index];
        public void Close() { }
    }

    public static class WearableClass
    {
        /// <summary>
        /// Ignores the context and returns one shared client, while Wearable.getMessageClient
        /// builds a client for the given context.
        /// </summary>
        public static MessageClient GetMessageClient(Context context) => MessageClient.Instance;

        public static NodeClient GetNodeClient(Context context) => NodeClient.Instance;
    }

    public class MessageClient : Java.Lang.Object
    {
        internal static readonly MessageClient Instance = new MessageClient();

        MessageClient() { }

        // Test hook: the messages the app sent to watches, in order.
        public static ConcurrentQueue<(string NodeId, string Path, byte[] Data)> Sent { get; } = new ConcurrentQueue<(string, string, byte[])>();

        // Test hook: a watch sends the phone a message; Play services hands it to the app's listener service.
        public static void Receive(string path, byte[] data)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "AndroidLibraries")).SelectMany(a => a.GetTypes()).First(t => t.IsSubclassOf(typeof(WearableListenerService)) && !t.IsAbstract);
            var listener = (WearableListenerService)Activator.CreateInstance(type);
            listener.OnCreate();
            listener.OnMessageReceived(new MessageEvent { Path = path, Data = data });
        }

        sealed class MessageEvent : Java.Lang.Object, IMessageEvent
        {
            public string Path { get; set; }
            public byte[] Data { get; set; }
            public byte[] GetData() => Data;
        }

        public Task<int> SendMessageAsync(string nodeId, string path, byte[] data)
        {
            Sent.Enqueue((nodeId, path, data));
            // Nothing reaches a watch, and the task's result is the count of queued messages,
            // while the real call completes with the message's request id.
            return Task.FromResult(Sent.Count);
        }
    }

    public class NodeClient : Java.Lang.Object
    {
        internal static readonly NodeClient Instance = new NodeClient();

        NodeClient() { }

        // Test hook: the watches connected to the phone (none unless a test adds one).
        public static List<INode> ConnectedNodes { get; } = new List<INode>();

        public Task<IList<INode>> GetConnectedNodesAsync()
        {
            lock (ConnectedNodes)
                return Task.FromResult<IList<INode>>(ConnectedNodes.ToList());
        }
    }
}

namespace Android.Gms.Common.Apis
{
    public class ApiException : Exception { }
}
