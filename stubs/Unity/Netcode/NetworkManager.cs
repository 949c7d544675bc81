// Stand-in for Unity.Netcode.NetworkManager: a host or a client in this process; a client reaches the host that holds the relay allocation it joined.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkConfig
    {
        /// <summary>What a client sends the server when it connects.</summary>
        public byte[] ConnectionData = new byte[0];
    }

    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }

        public NetworkConfig NetworkConfig = new NetworkConfig();
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening => IsServer || IsClient;
        public ulong LocalClientId { get; private set; }
        /// <summary>On the server: the connected clients, the host's own first.</summary>
        public IReadOnlyList<ulong> ConnectedClientsIds => m_Clients.Keys.ToList();

        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;
        public event Action OnTransportFailure;

        readonly SortedDictionary<ulong, NetworkManager> m_Clients = new SortedDictionary<ulong, NetworkManager>();
        readonly List<NetworkBehaviour> m_Spawned = new List<NetworkBehaviour>();
        NetworkManager m_Server;
        ulong m_NextClientId = 1;
        bool m_ConnectionFailed;

        UnityTransport Transport => GetComponent<UnityTransport>();

        private void Awake()
        {
            if (Singleton == null)
                Singleton = this;
        }

        private void Update()
        {
            if (m_ConnectionFailed)
            {
                Stop();
                OnClientDisconnectCallback?.Invoke(ServerClientId);
            }
            // Behaviours that start while the session runs are spawned in the frame they start.
            if (IsListening)
                Spawn(FindObjectsOfType<NetworkBehaviour>().Where(b => b.started));
        }

        private void OnDestroy()
        {
            Shutdown();
            if (ReferenceEquals(Singleton, this))
                Singleton = null;
        }

        public bool StartHost()
        {
            if (IsListening || !StartTransport(t => t.StartServer(this)))
                return false;
            IsServer = IsClient = true;
            LocalClientId = ServerClientId;
            m_Clients[ServerClientId] = this;
            Spawn(FindObjectsOfType<NetworkBehaviour>());
            OnClientConnectedCallback?.Invoke(ServerClientId);
            return true;
        }

        /// <summary>A client that reaches no server fails on its next frame, as a connection attempt times out.</summary>
        public bool StartClient()
        {
            if (IsListening || !StartTransport(t => true))
                return false;
            IsClient = true;
            var server = Transport.Connect();
            if (server == null)
            {
                Debug.LogWarning("NetworkManager: no server to connect to");
                m_ConnectionFailed = true;
                return true;
            }
            m_Server = server;
            LocalClientId = server.m_NextClientId++;
            server.m_Clients[LocalClientId] = this;
            Spawn(FindObjectsOfType<NetworkBehaviour>());
            server.OnClientConnectedCallback?.Invoke(LocalClientId);
            OnClientConnectedCallback?.Invoke(LocalClientId);
            return true;
        }

        /// <summary>On the server: drops a client, which is told with its own id; the server is told with the client's.</summary>
        public void DisconnectClient(ulong clientId)
        {
            if (!IsServer || clientId == ServerClientId || !m_Clients.TryGetValue(clientId, out var client))
                return;
            m_Clients.Remove(clientId);
            client.Stop();
            client.OnClientDisconnectCallback?.Invoke(clientId);
            OnClientDisconnectCallback?.Invoke(clientId);
        }

        /// <summary>Stops the session. Clients of a stopping server are told the server left; a stopping client's server is told it left.</summary>
        public void Shutdown()
        {
            if (!IsListening)
                return;
            var server = m_Server;
            var clients = m_Clients.Where(c => c.Key != ServerClientId).ToList();
            ulong localClientId = LocalClientId;
            Stop();
            foreach (var client in clients)
            {
                client.Value.Stop();
                client.Value.OnClientDisconnectCallback?.Invoke(ServerClientId);
            }
            if (server != null && server.m_Clients.Remove(localClientId))
                server.OnClientDisconnectCallback?.Invoke(localClientId);
        }

        bool StartTransport(Func<UnityTransport, bool> start)
        {
            var transport = Transport;
            if (transport != null && start(transport))
                return true;
            Debug.LogError(transport == null ? "NetworkManager: no transport on " + name : "NetworkManager: the transport could not start");
            return false;
        }

        void Stop()
        {
            foreach (var behaviour in m_Spawned.ToList())
                Despawn(behaviour);
            if (IsServer)
                Transport?.Shutdown(this);
            IsServer = IsClient = false;
            LocalClientId = 0;
            m_Clients.Clear();
            m_Server = null;
            m_NextClientId = 1;
            m_ConnectionFailed = false;
        }

        /// <summary>Only the Singleton spawns the behaviours of the session.</summary>
        void Spawn(IEnumerable<NetworkBehaviour> behaviours)
        {
            if (!ReferenceEquals(Singleton, this))
                return;
            foreach (var behaviour in behaviours.Where(b => !b.IsSpawned).ToList())
            {
                behaviour.SpawnManager = this;
                m_Spawned.Add(behaviour);
                try { behaviour.OnNetworkSpawn(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Despawn(NetworkBehaviour behaviour)
        {
            if (!m_Spawned.Remove(behaviour))
                return;
            behaviour.SpawnManager = null;
            try { behaviour.OnNetworkDespawn(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
