// Stand-in for the rest of the Samsung Accessory SDK (the jar behind this binding, and the classes the binding does
// not hold): the phone's accessory framework. No watch is connected unless a test connects one (SAAgentV2.ConnectPeer).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Java.Interop;

namespace Com.Samsung.Android.Sdk
{
    /// <summary>
    /// Thrown with one of the five codes below as Type, telling why the SDK cannot be used on this
    /// device.
    /// </summary>
    public class SsdkUnsupportedException : Exception
    {
        public const int VendorNotSupported = 0;
        public const int DeviceNotSupported = 1;
        public const int LibraryNotInstalled = 2;
        public const int LibraryUpdateIsRequired = 3;
        public const int LibraryUpdateIsRecommended = 4;

        public SsdkUnsupportedException(string message, int type) : base(message) => Type = type;

        public int Type { get; }
    }
}

namespace Com.Samsung.Android.Sdk.Accessory
{
    public class SA : Java.Lang.Object { }

    public abstract class SAAgent : Java.Lang.Object
    {
        public const int ConnectionSuccess = 0;
        public const int ConnectionAlreadyExist = 1029;
    }

    public class SAPeerAgent : Java.Lang.Object
    {
        internal SAPeerAgent() { }

        public virtual int MaxAllowedDataSize => 65536;

        public virtual int MaxAllowedMessageSize => 65536;

        // Test hooks (the watch's side): what the phone sent it (channel, bytes), and the phone's socket while connected.
        public ConcurrentQueue<(int Channel, byte[] Data)> Received { get; } = new ConcurrentQueue<(int, byte[])>();

        /// <summary>
        /// Set by Connect when an agent accepts this peer and cleared when its socket is closed.
        /// The socket handler finds the peer by comparing against this reference, so while it is
        /// null no socket call reaches this peer.
        /// </summary>
        public SASocket Socket { get; internal set; }
    }

    public abstract class SAAgentV2 : Java.Lang.Object
    {
        public const int PeeragentFound = 0;

        /// <summary>
        /// Agents are keyed by the class name passed to RequestAgent. The agents lock also guards
        /// waiting, which holds the callbacks queued while that class's constructor runs. The peers
        /// list holds peers with an open socket and has its own lock.
        /// </summary>
        static readonly Dictionary<string, SAAgentV2> agents = new Dictionary<string, SAAgentV2>();
        static readonly Dictionary<string, List<IRequestAgentCallback>> waiting = new Dictionary<string, List<IRequestAgentCallback>>();
        static readonly List<SAPeerAgent> peers = new List<SAPeerAgent>();

        // The Java side of SASocket: sends go to the connected watch.
        static SAAgentV2() => JniPeerMembers.JavaClasses["com/samsung/android/sdk/accessory/SASocket"] = (socket, method, args) =>
        {
            // A socket that was never connected or is already closed matches no peer, so its sends
            // are dropped and isConnected returns false.
            SAPeerAgent peer;
            lock (peers)
                peer = peers.Find(p => p.Socket == socket);
            switch (method)
            {
                case "send":
                case "sendCompressed":
                case "secureSend":
                case "sendUncompressed":
                    // Each of the four send variants lands in the same queue as (channel from
                    // args[0], bytes from args[1]), with no mark of compression or security.
                    peer?.Received.Enqueue(((int)args[0], (byte[])args[1]));
                    return null;
                case "close":
                    // Closing removes the peer and clears its Socket, so a second close on the
                    // same socket finds no peer and does nothing.
                    lock (peers)
                        peers.Remove(peer);
                    if (peer != null)
                        peer.Socket = null;
                    return null;
                case "isConnected":
                    return peer != null;
                case "getConnectedPeerAgent":
                    return peer;
                default:
                    return null;
            }
        };

        protected SAAgentV2(string name, Context context, Java.Lang.Class socketClass) { }

        protected SAAgentV2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // Makes the agent class named once (its constructor may ask again while it runs) and hands it to every caller.
        public static void RequestAgent(Context context, string agentClass, IRequestAgentCallback callback)
        {
            SAAgentV2 agent;
            lock (agents)
            {
                // The first caller for a new name becomes its builder and registers a waiting list
                // holding its own callback. Later callers for that name join the list and return.
                // A caller finding the agent already built is answered after the lock is released.
                if (!agents.TryGetValue(agentClass, out agent))
                {
                    if (waiting.TryGetValue(agentClass, out var callbacks))
                    {
                        callbacks.Add(callback);
                        return;
                    }
                    waiting[agentClass] = new List<IRequestAgentCallback> { callback };
                }
            }
            if (agent != null)
            {
                callback.OnAgentAvailable(agent);
                return;
            }
            // The type is found by its full name in any loaded assembly, taking the first match.
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(agentClass)).FirstOrDefault(t => t != null);
            try
            {
                // If the constructor itself requests the same name, that request joins the waiting
                // list, because the agent is not yet registered. If no constructor takes a
                // Context, this throws; the finally still runs, so every waiter gets OnError, and
                // then the exception propagates.
                agent = type == null ? null : (SAAgentV2)Activator.CreateInstance(type, context);
            }
            finally
            {
                List<IRequestAgentCallback> callbacks;
                lock (agents)
                {
                    // The waiting entry is removed and the agent registered in one locked step, so
                    // any later request finds the agent. The callbacks run in request order, so
                    // the builder's own callback runs first.
                    waiting.Remove(agentClass, out callbacks);
                    if (agent != null)
                        agents[agentClass] = agent;
                }
                foreach (var waiter in callbacks)
                    if (agent != null)
                        waiter.OnAgentAvailable(agent);
                    else
                        waiter.OnError(1, "Agent class not found: " + agentClass);
            }
        }

        // Test hook: a watch asks the agents for a connection. Returns the watch; its Socket is null unless an agent accepted.
        public static SAPeerAgent ConnectPeer()
        {
            var peer = new SAPeerAgent();
            List<SAAgentV2> running;
            // A copy of the agents is taken so that handlers can request or release agents without
            // changing the dictionary while it is being walked.
            lock (agents)
                running = agents.Values.ToList();
            foreach (var agent in running)
                agent.OnServiceConnectionRequested(peer);
            return peer;
        }

        protected virtual void OnFindPeerAgentsResponse(SAPeerAgent[] p0, int p1) { }

        protected virtual void OnServiceConnectionRequested(SAPeerAgent p0) { }

        protected virtual void OnServiceConnectionResponse(SAPeerAgent p0, SASocket p1, int p2) { }

        protected virtual void OnPeerAgentsUpdated(SAPeerAgent[] p0, int p1) { }

        protected virtual void OnLowMemory() { }

        protected void RequestServiceConnection(SAPeerAgent p0) => Connect(p0);

        /// <summary>
        /// Accepting and requesting both connect at once and report success through
        /// OnServiceConnectionResponse.
        /// </summary>
        protected void AcceptServiceConnectionRequest(SAPeerAgent p0) => Connect(p0);

        public void ReleaseAgent()
        {
            lock (agents)
                foreach (var name in agents.Where(a => a.Value == this).Select(a => a.Key).ToList())
                    agents.Remove(name);
        }

        // The socket is the agent's own SASocket class (the class handed to the constructor is not used).
        void Connect(SAPeerAgent peer)
        {
            // First throws when the agent's assembly has no SASocket subclass with a parameterless
            // constructor.
            var socketType = GetType().Assembly.GetTypes().First(t => t.IsSubclassOf(typeof(SASocket)) && t.GetConstructor(Type.EmptyTypes) != null);
            var socket = (SASocket)Activator.CreateInstance(socketType);
            // The peer gets its socket and is registered before the response, so the agent can
            // send from inside OnServiceConnectionResponse and its data reaches peer.Received.
            peer.Socket = socket;
            lock (peers)
                peers.Add(peer);
            OnServiceConnectionResponse(peer, socket, SAAgent.ConnectionSuccess);
        }

        public interface IRequestAgentCallback : IJavaObject
        {
            void OnAgentAvailable(SAAgentV2 p0);
            void OnError(int p0, string p1);
        }
    }
}
