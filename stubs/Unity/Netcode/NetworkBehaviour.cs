// Stand-in for Unity.Netcode.NetworkBehaviour, NetworkVariable and the RPC attributes: RPC methods run where they are called, as there is no other machine to send them to.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    /// <summary>A behaviour of the network session: the Singleton NetworkManager spawns it when it starts and despawns it on shutdown.</summary>
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;
        public bool IsSpawned => SpawnManager != null;
        internal NetworkManager SpawnManager;
        /// <summary>Objects placed in a scene belong to the server.</summary>
        public ulong OwnerClientId => NetworkManager.ServerClientId;
        public bool IsOwner => IsSpawned && NetworkManager.LocalClientId == OwnerClientId;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }

        public virtual void OnDestroy()
        {
            if (IsSpawned)
                SpawnManager.Despawn(this);
        }
    }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;
        T m_Value;

        public NetworkVariable(T value = default) { m_Value = value; }

        public T Value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_Value, value)) return;
                var previous = m_Value;
                m_Value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }

    public struct ServerRpcReceiveParams
    {
        public ulong SenderClientId;
    }
}
