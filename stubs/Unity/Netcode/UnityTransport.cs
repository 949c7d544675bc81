// Stand-in for Unity.Netcode.Transports.UTP.UnityTransport and Unity.Networking.Transport.Relay.RelayServerData: the transport connects through an in-process relay allocation.
using System;
using Unity.Networking.Transport.Relay;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        RelayServerData? m_RelayServerData;

        public void SetRelayServerData(RelayServerData serverData) => m_RelayServerData = serverData;

        /// <summary>A server takes its relay allocation; without relay data it listens on this machine alone.</summary>
        internal bool StartServer(NetworkManager server) =>
            m_RelayServerData == null || RelayService.Instance.Bind(m_RelayServerData.Value, server);

        /// <summary>The server a client reaches: the host of the allocation it joined, if that host is listening.</summary>
        internal NetworkManager Connect() =>
            m_RelayServerData == null ? null : RelayService.Instance.HostOf(m_RelayServerData.Value);

        internal void Shutdown(NetworkManager server)
        {
            if (m_RelayServerData != null)
                RelayService.Instance.Release(server);
        }
    }
}

namespace Unity.Networking.Transport.Relay
{
    public struct RelayServerData
    {
        internal readonly Guid AllocationId;
        /// <summary>For a joined allocation: the host's connection data, which names the allocation of the host to reach.</summary>
        internal readonly byte[] HostConnectionData;

        public RelayServerData(Allocation allocation, string connectionType) : this(allocation.AllocationId, null, connectionType) { }
        public RelayServerData(JoinAllocation allocation, string connectionType)
            : this(allocation.AllocationId, allocation.HostConnectionData, connectionType) { }

        RelayServerData(Guid allocationId, byte[] hostConnectionData, string connectionType)
        {
            if (connectionType != "udp" && connectionType != "dtls" && connectionType != "ws" && connectionType != "wss")
                throw new ArgumentException($"Invalid connection type: {connectionType}. Must be udp, dtls, ws or wss.");
            AllocationId = allocationId;
            HostConnectionData = hostConnectionData;
        }
    }
}
