/*
 * Keeps one LobbyManager as the singleton, and the first to wake creates the two countdown timers.
 * Start initialises the services, signs in anonymously and asks for the first lobby list. Each
 * frame, Update ticks a heartbeat for the host and a poll for anyone in a lobby. The public
 * actions are async void: they log lobby service errors and route every successful join through
 * SetJoinedLobby, which restarts both timers. StartGame only writes the relay code into the lobby.
 * Each client's next poll finds the code, joins the relay if it is not the host, and raises
 * OnGameStarted once per code.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Model;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using Utilities;

/// <summary>
/// Signs the player in and keeps the lobby they are in: lists, creates, joins and leaves lobbies, polls the joined one
/// and raises its events. When the host starts the game its relay join code goes into the lobby data, and the other
/// players join that relay.
/// </summary>
public class LobbyManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance disables itself and leaves this
    /// unchanged.
    /// </summary>
    public static LobbyManager Instance { get; private set; }

    /// <summary>
    /// Stored in the lobby data as the member name text, for example "ByScoreOrder", through
    /// ToString in CreateLobby.
    /// </summary>
    public enum OrderMode
    {
        ByJoinOrder,
        ByScoreOrder
    }

    public class LobbyEventArgs : EventArgs
    {
        public Lobby lobby;
    }

    public class OnLobbyListChangedEventArgs : EventArgs
    {
        public List<Lobby> lobbyList;
    }

    public event EventHandler<OnLobbyListChangedEventArgs> OnLobbyListChanged;
    public event EventHandler<LobbyEventArgs> OnJoinedLobby;
    /// <summary>
    /// Raised with the fresh lobby after each successful poll and after a successful player name
    /// update.
    /// </summary>
    public event EventHandler<LobbyEventArgs> OnJoinedLobbyUpdate;
    public event EventHandler OnLeftLobby;
    /// <summary>
    /// The lobby in the arguments is null when the poll found no such lobby, and is the current
    /// lobby when this player is no longer listed in it.
    /// </summary>
    public event EventHandler<LobbyEventArgs> OnKickedFromLobby;
    /// <summary>
    /// Raised once per relay code: on the host when its own poll sees the code it wrote, and on
    /// other players only after JoinRelay succeeds.
    /// </summary>
    public event EventHandler OnGameStarted;

    // The lobby service drops lobbies without a heartbeat for 30 seconds
    [SerializeField] private float _heartbeatPeriod = 15f;
    /// <summary>
    /// Countdown drops any overshoot when it fires, so with 0.5-second frames the 1.1 period counts
    /// down 0.6, 0.1, -0.4 and then fires, which means a poll every 1.5 seconds.
    /// </summary>
    [SerializeField] private float _pollPeriod = 1.1f;
    /// <summary>
    /// The largest number of lobbies a single list query asks for.
    /// </summary>
    [SerializeField] private int _listedLobbies = 25;

    /// <summary>
    /// Built in Awake from the serialized periods, so changing those fields afterwards has no
    /// effect on these timers.
    /// </summary>
    private Countdown _heartbeatTimer;
    private Countdown _pollTimer;
    private Lobby _joinedLobby;
    private string _playerName;
    /// <summary>
    /// The relay code this client last acted on. It is cleared on every join, so a code found in a
    /// newly joined lobby is acted on again.
    /// </summary>
    private string _startedRelayCode;

    public string PlayerName
    {
        get { return _playerName; }
    }

    public List<Player> Players
    {
        get { return _joinedLobby?.Players; }
    }

    private void Awake()
    {
        // Unity's object truth test treats a destroyed instance as absent, so a replacement can
        // take over.
        if (!Instance)
        {
            Instance = this;
            _heartbeatTimer = new Countdown(_heartbeatPeriod);
            _pollTimer = new Countdown(_pollPeriod);
            // SettingsManager.Instance must already be set when this Awake runs.
            _playerName = SettingsManager.Instance.PlayerName;
            if (string.IsNullOrEmpty(_playerName))
            {
                // Joining a relay sends the player's name, so there has to be one.
                _playerName = "Player" + UnityEngine.Random.Range(10, 100);
                // Range with integers excludes its upper bound, so the generated names run from
                // Player10 to Player99; the name is also written back to the settings.
                SettingsManager.Instance.SetPlayerName(_playerName);
            }
        }
        else
        {
            enabled = false;
        }
    }

    /// <summary>
    /// A failed initialisation or sign-in is only logged, and in that case the first lobby list is
    /// never requested.
    /// </summary>
    private async void Start()
    {
        try
        {
            await UnityServices.InitializeAsync();
            if (!AuthenticationService.Instance.IsSignedIn)
                await AuthenticationService.Instance.SignInAnonymouslyAsync();
            Debug.Log($"Signed in as {AuthenticationService.Instance.PlayerId}");
            RefreshLobbyList();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Both handlers are async void and are not awaited, so a slow service call can still be
    /// running on a later frame; polling checks the lobby id to discard answers that arrive too
    /// late.
    /// </summary>
    private void Update()
    {
        HandleLobbyHeartbeat();
        HandleLobbyPolling();
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public bool IsLobbyHost()
    {
        // False whenever there is no joined lobby, so heartbeats, kicks and StartGame do nothing
        // outside a lobby.
        return _joinedLobby != null && _joinedLobby.HostId == AuthenticationService.Instance.PlayerId;
    }

    public Lobby GetJoinedLobby()
    {
        return _joinedLobby;
    }

    private Player GetPlayer()
    {
        // The name is visible to lobby members only, while the score is public and sent as text.
        return new Player(data: new Dictionary<string, PlayerDataObject>
        {
            { LobbyKeys.PlayerName, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member, _playerName) },
            { LobbyKeys.Score, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Public, SettingsManager.Instance.Score.ToString()) }
        });
    }

    public async void RefreshLobbyList()
    {
        try
        {
            // Lists only lobbies with a free slot, since AvailableSlots must be greater than 0,
            // with the newest created first because the order is not ascending.
            var options = new QueryLobbiesOptions
            {
                Count = _listedLobbies,
                Filters = new List<QueryFilter> { new QueryFilter(QueryFilter.FieldOptions.AvailableSlots, "0", QueryFilter.OpOptions.GT) },
                Order = new List<QueryOrder> { new QueryOrder(false, QueryOrder.FieldOptions.Created) }
            };
            QueryResponse response = await LobbyService.Instance.QueryLobbiesAsync(options);
            OnLobbyListChanged?.Invoke(this, new OnLobbyListChangedEventArgs { lobbyList = response.Results });
        }
        catch (LobbyServiceException e)
        {
            Debug.LogException(e);
        }
    }

    public async void CreateLobby(string lobbyName, int maxPlayers, bool isPrivate, Scenario scenario, OrderMode orderMode)
    {
        try
        {
            var options = new CreateLobbyOptions
            {
                Player = GetPlayer(),
                IsPrivate = isPrivate,
                Data = new Dictionary<string, DataObject>
                {
                    { LobbyKeys.Scenario, new DataObject(DataObject.VisibilityOptions.Public, scenario.ToString()) },
                    { LobbyKeys.OrderMode, new DataObject(DataObject.VisibilityOptions.Public, orderMode.ToString()) },
                    { LobbyKeys.RelayCode, new DataObject(DataObject.VisibilityOptions.Member, string.Empty) }
                }
            };
            SetJoinedLobby(await LobbyService.Instance.CreateLobbyAsync(lobbyName, maxPlayers, options));
            Debug.Log($"Created lobby {_joinedLobby.Name} ({_joinedLobby.LobbyCode})");
        }
        catch (LobbyServiceException e)
        {
            Debug.LogException(e);
        }
    }

    public async void JoinLobby(Lobby lobby)
    {
        try
        {
            // On failure the joined lobby stays as it was, and no event is raised.
            SetJoinedLobby(await LobbyService.Instance.JoinLobbyByIdAsync(lobby.Id, new JoinLobbyByIdOptions { Player = GetPlayer() }));
        }
        catch (LobbyServiceException e)
        {
            Debug.LogException(e);
        }
    }

    public async void QuickJoinLobby()
    {
        try
        {
            // The service chooses the lobby; an error, including finding no lobby to join, is only
            // logged.
            SetJoinedLobby(await LobbyService.Instance.QuickJoinLobbyAsync(new QuickJoinLobbyOptions { Player = GetPlayer() }));
        }
        catch (LobbyServiceException e)
        {
            Debug.LogException(e);
        }
    }

    private void SetJoinedLobby(Lobby lobby)
    {
        // Setting the lobby and resetting both countdowns before the event means the first
        // heartbeat and poll come a full period after joining.
        _joinedLobby = lobby;
        _startedRelayCode = null;
        _heartbeatTimer.Restart();
        _pollTimer.Restart();
        OnJoinedLobby?.Invoke(this, new LobbyEventArgs { lobby = lobby });
    }

    public async void LeaveLobby()
    {
        if (_joinedLobby == null)
            return;
        // The id is kept before the field is cleared, so a poll still in flight drops its answer
        // and no further heartbeats go out.
        var lobbyId = _joinedLobby.Id;
        _joinedLobby = null;
        try
        {
            await LobbyService.Instance.RemovePlayerAsync(lobbyId, AuthenticationService.Instance.PlayerId);
        }
        catch (LobbyServiceException e)
        {
            Debug.LogException(e);
        }
        // Raised even when the removal failed, and the list is then refreshed.
        OnLeftLobby?.Invoke(this, EventArgs.Empty);
        RefreshLobbyList();
    }

    public async void KickPlayer(string playerId)
    {
        // Only the host can kick; the removed player finds out through its own next poll.
        if (!IsLobbyHost())
            return;
        try
        {
            await LobbyService.Instance.RemovePlayerAsync(_joinedLobby.Id, playerId);
        }
        catch (LobbyServiceException e)
        {
            Debug.LogException(e);
        }
    }

    public async void UpdatePlayerName(string playerName)
    {
        // Stored before the lobby check, so the next lobby joined or created sends the new name.
        _playerName = playerName;
        if (_joinedLobby == null)
            return;
        try
        {
            var options = new UpdatePlayerOptions
            {
                Data = new Dictionary<string, PlayerDataObject>
                {
                    { LobbyKeys.PlayerName, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member, playerName) }
                }
            };
            var lobby = await LobbyService.Instance.UpdatePlayerAsync(_joinedLobby.Id, AuthenticationService.Instance.PlayerId, options);
            // The answer is applied only if the player is still in the same lobby after the await.
            if (_joinedLobby?.Id == lobby.Id)
            {
                _joinedLobby = lobby;
                OnJoinedLobbyUpdate?.Invoke(this, new LobbyEventArgs { lobby = lobby });
            }
        }
        catch (LobbyServiceException e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// The host opens a relay for the players in the lobby, starts hosting it and puts its join code in the lobby data.
    /// The lobby is locked, so no one else joins a game already under way.
    /// </summary>
    public async Task StartGame()
    {
        if (!IsLobbyHost())
            return;
        try
        {
            Debug.Log("StartGame");
            // The relay is sized from the lobby's player count at this moment, converted to
            // ushort.
            string relayCode = await MultiplayerManager.Instance.CreateRelay((ushort)_joinedLobby.Players.Count);
            // A null code means no relay was created, and a null lobby means the player left while
            // waiting.
            if (relayCode == null || _joinedLobby == null)
                return;
            var options = new UpdateLobbyOptions
            {
                IsLocked = true,
                Data = new Dictionary<string, DataObject>
                {
                    { LobbyKeys.RelayCode, new DataObject(DataObject.VisibilityOptions.Member, relayCode) }
                }
            };
            // No event is raised here: the host raises OnGameStarted when its next poll reads back
            // this code.
            _joinedLobby = await LobbyService.Instance.UpdateLobbyAsync(_joinedLobby.Id, options);
        }
        catch (LobbyServiceException e)
        {
            Debug.LogException(e);
        }
    }

    private async void HandleLobbyHeartbeat()
    {
        // Only the host advances the heartbeat countdown.
        if (!IsLobbyHost() || !_heartbeatTimer.Tick(Time.deltaTime))
            return;
        try
        {
            await LobbyService.Instance.SendHeartbeatPingAsync(_joinedLobby.Id);
        }
        catch (LobbyServiceException e)
        {
            Debug.LogException(e);
        }
    }

    private async void HandleLobbyPolling()
    {
        if (_joinedLobby == null || !_pollTimer.Tick(Time.deltaTime))
            return;
        var lobbyId = _joinedLobby.Id;
        Lobby lobby = null;
        try
        {
            lobby = await LobbyService.Instance.GetLobbyAsync(lobbyId);
        }
        catch (LobbyServiceException e)
        {
            // LobbyNotFound falls through with a null lobby, which is handled below as being
            // kicked; any other error just waits for the next poll.
            if (e.Reason != LobbyExceptionReason.LobbyNotFound)
            {
                Debug.LogException(e);
                return;
            }
        }
        // The player may have left or joined another lobby while the answer was on its way.
        if (_joinedLobby?.Id != lobbyId)
            return;

        if (lobby == null || !lobby.Players.Exists(p => p.Id == AuthenticationService.Instance.PlayerId))
        {
            Debug.Log("Kicked from lobby");
            _joinedLobby = null;
            OnKickedFromLobby?.Invoke(this, new LobbyEventArgs { lobby = lobby });
            RefreshLobbyList();
            return;
        }

        _joinedLobby = lobby;
        OnJoinedLobbyUpdate?.Invoke(this, new LobbyEventArgs { lobby = lobby });

        lobby.Data.TryGetValue(LobbyKeys.RelayCode, out var relayCode);
        // If the key is missing, relayCode stays null; an empty value means the game has not
        // started.
        if (!string.IsNullOrEmpty(relayCode?.Value) && relayCode.Value != _startedRelayCode)
        {
            // Recorded before the awaited join, so a poll that lands during the join does not
            // start a second one.
            _startedRelayCode = relayCode.Value;
            // The host already runs the relay. A failed join makes the player leave the lobby and
            // skips OnGameStarted.
            if (!IsLobbyHost() && !await MultiplayerManager.Instance.JoinRelay(relayCode.Value))
            {
                LeaveLobby();
                return;
            }
            OnGameStarted?.Invoke(this, EventArgs.Empty);
        }
    }
}
