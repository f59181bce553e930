// Stand-in for UNET's NetworkConnection, NetworkServer and NetworkClient, in process. A link is two
// NetworkConnection ends, one held by NetworkServer.connections and one by a NetworkClient. Send
// writes the message to bytes at once and hands them to the other end on the next frame
// (Engine.Post, run at the start of Engine.Frame); there the handler registered for the id reads a
// new message from them. A message sent from a handler during that delivery (a server relaying to
// all clients) arrives in the same pass, so a client->server->clients round trip takes one frame.
// The host's local client is connection 0; a client started with StartClient in the same process
// while a host runs joins it as connection 1, 2...; with no host in the process it disconnects.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int connectionId = -1;
        public string address;
        public bool isReady;

        internal NetworkConnection peer;
        internal Dictionary<short, NetworkMessageDelegate> handlers;
        internal bool connected;

        public bool isConnected { get { return connected; } }

        internal bool Send(short msgType, MessageBase msg, int channelId)
        {
            if (!connected || peer == null)
            {
                Debug.LogError("NetworkConnection Send: connection " + connectionId + " is not connected");
                return false;
            }
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] bytes = writer.ToArray();
            var to = peer;
            Engine.Post(() => to.Deliver(msgType, bytes, channelId));
            return true;
        }

        void Deliver(short msgType, byte[] bytes, int channelId)
        {
            if (!connected) return; // closed while the message was on its way
            NetworkMessageDelegate handler;
            if (handlers == null || !handlers.TryGetValue(msgType, out handler))
            {
                Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId);
                return;
            }
            handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(bytes), channelId = channelId });
        }

        /// <summary>Links a client end and a server end.</summary>
        internal static void Link(NetworkConnection clientEnd, NetworkConnection serverEnd)
        {
            clientEnd.peer = serverEnd;
            serverEnd.peer = clientEnd;
            clientEnd.connected = serverEnd.connected = true;
        }

        internal void Close()
        {
            connected = false;
            isReady = false;
            if (peer != null) { peer.connected = false; peer.isReady = false; }
        }
    }

    public static class NetworkServer
    {
        static readonly List<NetworkConnection> conns = new List<NetworkConnection>();
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        static int maxConnections;
        internal static NetworkManager host;

        public static bool active { get; private set; }

        /// <summary>Indexed by connectionId; the host's local client is 0.</summary>
        public static ReadOnlyCollection<NetworkConnection> connections { get { return conns.AsReadOnly(); } }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            if (handler == null) { Debug.LogError("RegisterHandler id:" + msgType + " handler is null"); return; }
            handlers[msgType] = handler;
        }

        public static bool SendToAll(short msgType, MessageBase msg) { return SendByChannelToAll(msgType, msg, 0); }

        public static bool SendByChannelToAll(short msgType, MessageBase msg, int channelId)
        {
            bool ok = true;
            foreach (var c in conns.ToList())
                if (c != null && c.connected) ok &= c.Send(msgType, msg, channelId);
            return ok;
        }

        internal static void Listen(NetworkManager manager, int max)
        {
            Shutdown();
            host = manager;
            maxConnections = max;
            active = true;
            conns.Add(null); // slot 0 is the host's local client
        }

        /// <summary>Accepts a client end: the local client as 0, others at the next free id. Null when full.</summary>
        internal static NetworkConnection Accept(NetworkConnection clientEnd, bool local)
        {
            if (!active) return null;
            int id;
            if (local) id = 0;
            else
            {
                if (conns.Skip(1).Count(c => c != null) >= maxConnections) return null;
                id = conns.Count;
                conns.Add(null);
            }
            var serverEnd = new NetworkConnection { connectionId = id, address = local ? "localClient" : clientEnd.address, handlers = handlers };
            clientEnd.connectionId = id;
            NetworkConnection.Link(clientEnd, serverEnd);
            conns[id] = serverEnd;
            return serverEnd;
        }

        internal static void Shutdown()
        {
            foreach (var c in conns) if (c != null) c.Close();
            conns.Clear();
            active = false;
            host = null;
        }
    }

    public class NetworkClient
    {
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        NetworkConnection m_Connection;

        internal Action<NetworkConnection> onConnect;
        internal Action<NetworkConnection> onDisconnect;

        public NetworkConnection connection { get { return m_Connection; } }
        public bool isConnected { get { return m_Connection != null && m_Connection.connected; } }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            if (handler == null) { Debug.LogError("RegisterHandler id:" + msgType + " handler is null"); return; }
            handlers[msgType] = handler;
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected)
            {
                Debug.LogError("NetworkClient Send when not connected to a server");
                return false;
            }
            return m_Connection.Send(msgType, msg, 0);
        }

        /// <summary>The host's own client: connected at once; its connect callback comes on the next frame.</summary>
        internal void ConnectLocal()
        {
            m_Connection = new NetworkConnection { address = "localServer", handlers = handlers };
            NetworkServer.Accept(m_Connection, true);
            var conn = m_Connection;
            Engine.Post(() => { if (conn.connected && onConnect != null) onConnect(conn); });
        }

        /// <summary>A remote client: joins a host running in this process on the next frame, else disconnects.</summary>
        internal void Connect(string address, int port)
        {
            m_Connection = new NetworkConnection { address = address, handlers = handlers };
            var conn = m_Connection;
            Engine.Post(() =>
            {
                if (conn != m_Connection) return; // shut down meanwhile
                var serverEnd = NetworkServer.Accept(conn, false);
                if (serverEnd == null)
                {
                    Debug.Log("UNET: no host accepting connections at " + address + ":" + port + " in this process; the client disconnects");
                    if (onDisconnect != null) onDisconnect(conn);
                    return;
                }
                if (NetworkServer.host != null) NetworkServer.host.OnServerConnect(serverEnd);
                if (onConnect != null) onConnect(conn);
            });
        }

        internal void Shutdown()
        {
            if (m_Connection != null) m_Connection.Close();
            m_Connection = null;
        }
    }
}
