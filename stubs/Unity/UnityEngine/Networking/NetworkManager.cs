// Stand-in for UNET's NetworkManager, the MonoBehaviour that starts a host or a client and raises
// the connection callbacks, in process (see Transport.cs). StartHost calls OnStartHost, starts the
// server, connects the local client and calls OnServerConnect for it at once; OnClientConnect
// follows on the next frame, as UNET's local client does. Player objects are not stood in:
// autoCreatePlayer only keeps its value.
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public bool autoCreatePlayer = true;
        public NetworkClient client;
        public bool isNetworkActive;

        /// <summary>Server and local client in one; returns the local client.</summary>
        public virtual NetworkClient StartHost(ConnectionConfig config, int maxConnections)
        {
            singleton = this;
            OnStartHost();
            NetworkServer.Listen(this, maxConnections);
            isNetworkActive = true;
            client = NewClient();
            client.ConnectLocal();
            OnServerConnect(NetworkServer.connections[0]);
            return client;
        }

        /// <summary>Connects to networkAddress:networkPort; matchInfo (the matchmaker's) is not stood in.</summary>
        public NetworkClient StartClient(MatchInfo matchInfo, ConnectionConfig config)
        {
            singleton = this;
            isNetworkActive = true;
            client = NewClient();
            client.Connect(networkAddress, networkPort);
            return client;
        }

        public void StopHost()
        {
            OnStopHost();
            if (NetworkServer.active && NetworkServer.host == this) NetworkServer.Shutdown();
            StopClient();
        }

        void StopClient()
        {
            if (client != null) client.Shutdown();
            client = null;
            isNetworkActive = false;
        }

        NetworkClient NewClient()
        {
            var c = new NetworkClient();
            c.onConnect = conn => OnClientConnect(conn);
            // As UNET's OnClientDisconnect does: the client stops.
            c.onDisconnect = conn => { if (client == c) StopClient(); };
            return c;
        }

        public virtual void OnStartHost() { }
        public virtual void OnStopHost() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }

        /// <summary>Marks the connection ready, as ClientScene.Ready does.</summary>
        public virtual void OnClientConnect(NetworkConnection conn)
        {
            conn.isReady = true;
            if (conn.peer != null) conn.peer.isReady = true;
        }

        public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
    }
}
