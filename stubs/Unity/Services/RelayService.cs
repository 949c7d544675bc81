// Stand-in for Unity.Services.Relay: allocations and join codes held in this process. A host's transport takes its allocation; clients joining by code reach that host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Networking.Transport.Relay;
using Unity.Services.Core;
using Unity.Services.Relay.Models;

namespace Unity.Services.Relay
{
    public enum RelayExceptionReason
    {
        InvalidArgument,
        AllocationNotFound,
        JoinCodeNotFound
    }

    public class RelayServiceException : Exception
    {
        public RelayExceptionReason Reason { get; }
        public RelayServiceException(RelayExceptionReason reason, string message) : base(message) { Reason = reason; }
    }

    public class RelayService
    {
        const int k_MaxConnections = 100;
        const string k_JoinCodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        public static RelayService Instance { get; } = new RelayService();

        class Record
        {
            public Allocation Allocation;
            public string JoinCode;
            public NetworkManager Host;
        }

        readonly List<Record> m_Records = new List<Record>();
        readonly Random m_Random = new Random();

        /// <summary>
        /// The region argument is ignored here, whereas the Relay service places the allocation in
        /// the named region.
        /// </summary>
        public Task<Allocation> CreateAllocationAsync(int maxConnections, string region = null) => ServiceRequest.Answer(() =>
        {
            if (maxConnections < 1 || maxConnections > k_MaxConnections)
                throw new RelayServiceException(RelayExceptionReason.InvalidArgument, $"maxConnections must be between 1 and {k_MaxConnections}");
            var allocation = new Allocation(Guid.NewGuid());
            m_Records.Add(new Record { Allocation = allocation });
            return allocation;
        });

        public Task<string> GetJoinCodeAsync(Guid allocationId) => ServiceRequest.Answer(() =>
        {
            var record = m_Records.FirstOrDefault(r => r.Allocation.AllocationId == allocationId)
                ?? throw new RelayServiceException(RelayExceptionReason.AllocationNotFound, $"Allocation {allocationId} not found");
            while (record.JoinCode == null)
            {
                var code = new string(Enumerable.Range(0, 6).Select(_ => k_JoinCodeChars[m_Random.Next(k_JoinCodeChars.Length)]).ToArray());
                if (m_Records.All(r => r.JoinCode != code))
                    record.JoinCode = code;
            }
            return record.JoinCode;
        });

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode) => ServiceRequest.Answer(() =>
        {
            var record = m_Records.FirstOrDefault(r => r.JoinCode != null && string.Equals(r.JoinCode, joinCode, StringComparison.OrdinalIgnoreCase))
                ?? throw new RelayServiceException(RelayExceptionReason.JoinCodeNotFound, $"Join code {joinCode} not found");
            return new JoinAllocation(Guid.NewGuid(), record.Allocation.ConnectionData);
        });

        /// <summary>A host's transport takes its allocation, unless it is gone or already taken.</summary>
        internal bool Bind(RelayServerData data, NetworkManager host)
        {
            var record = data.HostConnectionData == null ? m_Records.FirstOrDefault(r => r.Allocation.AllocationId == data.AllocationId) : null;
            if (record == null || record.Host != null)
                return false;
            record.Host = host;
            return true;
        }

        internal NetworkManager HostOf(RelayServerData data) =>
            m_Records.FirstOrDefault(r => data.HostConnectionData != null && r.Allocation.ConnectionData.SequenceEqual(data.HostConnectionData))?.Host;

        /// <summary>A host that stops frees its allocation; its join code no longer works.</summary>
        internal void Release(NetworkManager host) => m_Records.RemoveAll(r => ReferenceEquals(r.Host, host));

        internal void Reset() => m_Records.Clear();
    }
}

namespace Unity.Services.Relay.Models
{
    public class Allocation
    {
        public Guid AllocationId { get; }
        public byte[] ConnectionData { get; }
        /// <summary>
        /// ConnectionData here is just the bytes of the allocation id, so HostOf can match a
        /// joining client to its host by it; the Relay service issues opaque connection data
        /// instead.
        /// </summary>
        internal Allocation(Guid allocationId) { AllocationId = allocationId; ConnectionData = allocationId.ToByteArray(); }
    }

    public class JoinAllocation
    {
        public Guid AllocationId { get; }
        public byte[] HostConnectionData { get; }
        internal JoinAllocation(Guid allocationId, byte[] hostConnectionData)
        {
            AllocationId = allocationId;
            HostConnectionData = hostConnectionData;
        }
    }
}
