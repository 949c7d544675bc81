// Stand-in for Unity.Services.Lobbies.LobbyService: lobbies held in memory in this process. Calls act as the signed-in player;
// a join may name another player (options.Player with an id), which is how a second player enters a lobby here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies.Models;
using UnityEngine;

namespace Unity.Services.Lobbies
{
    public enum LobbyExceptionReason
    {
        ValidationError,
        Unauthorized,
        LobbyNotFound,
        LobbyFull,
        LobbyLocked,
        LobbyConflict,
        NoOpenLobbies,
        PlayerNotFound
    }

    public class LobbyServiceException : Exception
    {
        public LobbyExceptionReason Reason { get; }
        public LobbyServiceException(LobbyExceptionReason reason, string message) : base(message) { Reason = reason; }
    }

    public class LobbyService
    {
        const int k_MaxPlayers = 100;
        /// <summary>Seconds without a heartbeat from the host after which a lobby no longer shows in queries or quick joins.</summary>
        const float k_InactiveAfter = 30f;
        const string k_CodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        public static LobbyService Instance { get; } = new LobbyService();

        readonly List<Lobby> m_Lobbies = new List<Lobby>();
        readonly Dictionary<string, float> m_Heartbeats = new Dictionary<string, float>();
        readonly System.Random m_Random = new System.Random();

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null) => ServiceRequest.Answer(() =>
        {
            if (string.IsNullOrWhiteSpace(lobbyName))
                throw Error(LobbyExceptionReason.ValidationError, "A lobby needs a name");
            if (maxPlayers < 1 || maxPlayers > k_MaxPlayers)
                throw Error(LobbyExceptionReason.ValidationError, $"maxPlayers must be between 1 and {k_MaxPlayers}");
            // A player with an id in the options becomes host without any sign-in, whereas the
            // service always acts for the authenticated player.
            var host = NewMember(options?.Player);
            string code;
            do code = new string(Enumerable.Range(0, 6).Select(_ => k_CodeChars[m_Random.Next(k_CodeChars.Length)]).ToArray());
            while (m_Lobbies.Any(l => l.LobbyCode == code));
            var lobby = new Lobby
            {
                Id = Guid.NewGuid().ToString("N"),
                LobbyCode = code,
                Name = lobbyName,
                MaxPlayers = maxPlayers,
                IsPrivate = options?.IsPrivate ?? false,
                HostId = host.Id,
                Created = DateTime.UtcNow,
                Players = new List<Player> { host },
                Data = new Dictionary<string, DataObject>(options?.Data ?? new Dictionary<string, DataObject>())
            };
            m_Lobbies.Add(lobby);
            m_Heartbeats[lobby.Id] = Time.time;
            return View(lobby, host.Id);
        });

        public Task<Lobby> JoinLobbyByIdAsync(string lobbyId, JoinLobbyByIdOptions options = null) =>
            ServiceRequest.Answer(() => Join(Find(lobbyId), options?.Player));

        /// <summary>Joins the oldest open lobby that has room and matches the filters.</summary>
        public Task<Lobby> QuickJoinLobbyAsync(QuickJoinLobbyOptions options = null) => ServiceRequest.Answer(() =>
        {
            var lobby = Open(options?.Filter).FirstOrDefault(l => l.AvailableSlots > 0)
                ?? throw Error(LobbyExceptionReason.NoOpenLobbies, "No open lobby to join");
            return Join(lobby, options?.Player);
        });

        /// <summary>The open lobbies: public, unlocked, with a recent heartbeat, matching the filters, in the order asked.</summary>
        public Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options = null) => ServiceRequest.Answer(() =>
        {
            options ??= new QueryLobbiesOptions();
            IEnumerable<Lobby> lobbies = Open(options.Filters);
            foreach (var order in Enumerable.Reverse(options.Order ?? new List<QueryOrder>()))
                lobbies = order.Asc ? lobbies.OrderBy(l => Field(l, order.Field)) : lobbies.OrderByDescending(l => Field(l, order.Field));
            string viewer = Caller;
            return new QueryResponse { Results = lobbies.Skip(options.Skip).Take(options.Count).Select(l => View(l, viewer)).ToList() };
        });

        public Task<Lobby> GetLobbyAsync(string lobbyId) => ServiceRequest.Answer(() => View(Find(lobbyId), Caller));

        public Task<Lobby> UpdateLobbyAsync(string lobbyId, UpdateLobbyOptions options) => ServiceRequest.Answer(() =>
        {
            // There is no check that the caller hosts the lobby, unlike the service, where only
            // the host may update it.
            var lobby = Find(lobbyId);
            lobby.IsLocked = options.IsLocked ?? lobby.IsLocked;
            Merge(lobby.Data, options.Data);
            return View(lobby, Caller);
        });

        public Task<Lobby> UpdatePlayerAsync(string lobbyId, string playerId, UpdatePlayerOptions options) => ServiceRequest.Answer(() =>
        {
            // Any player's data may be changed here, whoever calls, while the service lets a
            // player update only their own.
            var lobby = Find(lobbyId);
            Merge(FindPlayer(lobby, playerId).Data, options.Data);
            return View(lobby, Caller);
        });

        /// <summary>Removes a player (leaving or kicked). The oldest remaining player becomes host if the host left; an empty lobby is deleted.</summary>
        public Task RemovePlayerAsync(string lobbyId, string playerId) => ServiceRequest.Answer(() =>
        {
            // Neither sign-in nor a host-or-self check applies here, while the service lets only
            // the host or that player remove them.
            var lobby = Find(lobbyId);
            lobby.Players.Remove(FindPlayer(lobby, playerId));
            if (lobby.Players.Count == 0)
                m_Lobbies.Remove(lobby);
            else if (lobby.HostId == playerId)
                lobby.HostId = lobby.Players[0].Id;
            return true;
        });

        /// <summary>
        /// Any caller, signed in or not, keeps a lobby alive here, while the service takes
        /// heartbeats only from the host.
        /// </summary>
        public Task SendHeartbeatPingAsync(string lobbyId) => ServiceRequest.Answer(() => m_Heartbeats[Find(lobbyId).Id] = Time.time);

        internal void Reset()
        {
            m_Lobbies.Clear();
            m_Heartbeats.Clear();
        }

        static string Caller => AuthenticationService.Instance.PlayerId
            ?? throw Error(LobbyExceptionReason.Unauthorized, "The player is not signed in");

        static LobbyServiceException Error(LobbyExceptionReason reason, string message) => new LobbyServiceException(reason, message);

        Lobby Find(string lobbyId) => m_Lobbies.FirstOrDefault(l => l.Id == lobbyId)
            ?? throw Error(LobbyExceptionReason.LobbyNotFound, $"Lobby {lobbyId} not found");

        static Player FindPlayer(Lobby lobby, string playerId) => lobby.Players.FirstOrDefault(p => p.Id == playerId)
            ?? throw Error(LobbyExceptionReason.PlayerNotFound, $"Player {playerId} is not in lobby {lobby.Id}");

        IEnumerable<Lobby> Open(List<QueryFilter> filters) =>
            m_Lobbies.Where(l => !l.IsPrivate && !l.IsLocked && Time.time - m_Heartbeats[l.Id] <= k_InactiveAfter
                && (filters ?? new List<QueryFilter>()).All(f => Matches(l, f))).ToList();

        static bool Matches(Lobby lobby, QueryFilter filter)
        {
            int c = (filter.Field == QueryFilter.FieldOptions.MaxPlayers ? lobby.MaxPlayers : lobby.AvailableSlots).CompareTo(int.Parse(filter.Value));
            switch (filter.Op)
            {
                case QueryFilter.OpOptions.EQ: return c == 0;
                case QueryFilter.OpOptions.NE: return c != 0;
                case QueryFilter.OpOptions.LT: return c < 0;
                case QueryFilter.OpOptions.LE: return c <= 0;
                case QueryFilter.OpOptions.GT: return c > 0;
                default: return c >= 0;
            }
        }

        static IComparable Field(Lobby lobby, QueryOrder.FieldOptions field) =>
            field == QueryOrder.FieldOptions.Created ? lobby.Created : (IComparable)lobby.AvailableSlots;

        Lobby Join(Lobby lobby, Player player)
        {
            var member = NewMember(player);
            if (lobby.IsLocked)
                throw Error(LobbyExceptionReason.LobbyLocked, $"Lobby {lobby.Id} is locked");
            if (lobby.Players.Any(p => p.Id == member.Id))
                throw Error(LobbyExceptionReason.LobbyConflict, $"Player {member.Id} is already in lobby {lobby.Id}");
            if (lobby.AvailableSlots <= 0)
                throw Error(LobbyExceptionReason.LobbyFull, $"Lobby {lobby.Id} is full");
            lobby.Players.Add(member);
            return View(lobby, member.Id);
        }

        static Player NewMember(Player player) =>
            new Player(player?.Id ?? Caller, player?.ConnectionInfo, new Dictionary<string, PlayerDataObject>(player?.Data ?? new Dictionary<string, PlayerDataObject>()))
            { Joined = DateTime.UtcNow };

        static void Merge<T>(Dictionary<string, T> data, Dictionary<string, T> changes) where T : class
        {
            foreach (var change in changes ?? new Dictionary<string, T>())
                if (change.Value == null) data.Remove(change.Key);
                else data[change.Key] = change.Value;
        }

        /// <summary>What a player sees of a lobby: a copy holding only the data visible to them.</summary>
        static Lobby View(Lobby lobby, string viewerId)
        {
            bool member = lobby.Players.Any(p => p.Id == viewerId);
            return new Lobby
            {
                Id = lobby.Id,
                LobbyCode = member ? lobby.LobbyCode : null,
                Name = lobby.Name,
                MaxPlayers = lobby.MaxPlayers,
                IsPrivate = lobby.IsPrivate,
                IsLocked = lobby.IsLocked,
                HostId = lobby.HostId,
                Created = lobby.Created,
                Players = lobby.Players.Select(p => new Player(p.Id, p.ConnectionInfo, p.Data
                        .Where(d => d.Value.Visibility == PlayerDataObject.VisibilityOptions.Public || p.Id == viewerId
                            || member && d.Value.Visibility == PlayerDataObject.VisibilityOptions.Member)
                        .ToDictionary(d => d.Key, d => d.Value)) { Joined = p.Joined }).ToList(),
                Data = lobby.Data
                    .Where(d => d.Value.Visibility == DataObject.VisibilityOptions.Public
                        || member && (d.Value.Visibility == DataObject.VisibilityOptions.Member || viewerId == lobby.HostId))
                    .ToDictionary(d => d.Key, d => d.Value)
            };
        }
    }
}
