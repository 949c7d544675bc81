// Stand-in for Unity.Services.Lobbies.Models: lobbies, players, their data with its visibility, and the request options.
using System;
using System.Collections.Generic;

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
        /// <summary>
        /// The constructor is internal, so code outside the stub cannot build a Lobby, unlike the
        /// SDK model, whose constructor is public.
        /// </summary>
        internal Lobby() { }
        public string Id { get; internal set; }
        /// <summary>Seen by members only.</summary>
        public string LobbyCode { get; internal set; }
        public string Name { get; internal set; }
        public int MaxPlayers { get; internal set; }
        public int AvailableSlots => MaxPlayers - Players.Count;
        public bool IsPrivate { get; internal set; }
        public bool IsLocked { get; internal set; }
        public string HostId { get; internal set; }
        public DateTime Created { get; internal set; }
        public List<Player> Players { get; internal set; } = new List<Player>();
        public Dictionary<string, DataObject> Data { get; internal set; } = new Dictionary<string, DataObject>();
    }

    public class Player
    {
        /// <summary>A null id stands for the signed-in player.</summary>
        public Player(string id = null, string connectionInfo = null, Dictionary<string, PlayerDataObject> data = null)
        {
            Id = id;
            ConnectionInfo = connectionInfo;
            Data = data ?? new Dictionary<string, PlayerDataObject>();
        }
        public string Id { get; internal set; }
        public string ConnectionInfo { get; }
        public Dictionary<string, PlayerDataObject> Data { get; set; }
        public DateTime Joined { get; internal set; }
    }

    /// <summary>Lobby data: Public is seen by everyone, Member by the lobby's players.</summary>
    public class DataObject
    {
        /// <summary>
        /// The SDK also offers a Private visibility, which this stub does not define.
        /// </summary>
        public enum VisibilityOptions { Public, Member }
        public DataObject(VisibilityOptions visibility, string value = null) { Visibility = visibility; Value = value; }
        public VisibilityOptions Visibility { get; }
        public string Value { get; }
    }

    /// <summary>Player data: Public is seen by everyone, Member by the lobby's players.</summary>
    public class PlayerDataObject
    {
        /// <summary>
        /// As with lobby data, the SDK's Private visibility is not defined here.
        /// </summary>
        public enum VisibilityOptions { Public, Member }
        public PlayerDataObject(VisibilityOptions visibility, string value = null) { Visibility = visibility; Value = value; }
        public VisibilityOptions Visibility { get; }
        public string Value { get; }
    }

    public class QueryFilter
    {
        public enum FieldOptions { AvailableSlots, MaxPlayers }
        /// <summary>
        /// GE is not defined here, unlike the SDK, and only two of the SDK's filter fields are.
        /// </summary>
        public enum OpOptions { EQ, NE, LT, LE, GT }
        public QueryFilter(FieldOptions field, string value, OpOptions op) { Field = field; Value = value; Op = op; }
        public FieldOptions Field { get; }
        public string Value { get; }
        public OpOptions Op { get; }
    }

    public class QueryOrder
    {
        public enum FieldOptions { Created }
        public QueryOrder(bool asc, FieldOptions field) { Asc = asc; Field = field; }
        public bool Asc { get; }
        public FieldOptions Field { get; }
    }

    public class QueryResponse
    {
        public List<Lobby> Results { get; internal set; }
    }
}

namespace Unity.Services.Lobbies
{
    using Unity.Services.Lobbies.Models;

    public class CreateLobbyOptions
    {
        public bool IsPrivate { get; set; }
        public Player Player { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class JoinLobbyByIdOptions
    {
        public Player Player { get; set; }
    }

    public class QuickJoinLobbyOptions
    {
        public List<QueryFilter> Filter { get; set; }
        public Player Player { get; set; }
    }

    public class QueryLobbiesOptions
    {
        public int Count { get; set; } = 10;
        public int Skip { get; set; }
        public List<QueryFilter> Filters { get; set; }
        public List<QueryOrder> Order { get; set; }
    }

    /// <summary>Given keys replace the lobby's; a key given a null value is removed.</summary>
    public class UpdateLobbyOptions
    {
        public bool? IsLocked { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    /// <summary>Given keys replace the player's; a key given a null value is removed.</summary>
    public class UpdatePlayerOptions
    {
        public Dictionary<string, PlayerDataObject> Data { get; set; }
    }
}
