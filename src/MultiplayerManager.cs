/*
 * Runs a networked match over Unity Netcode. The host creates a Relay allocation and starts
 * hosting, and clients join with its join code. The host generates the map and shares the seed,
 * through a network variable and a ClientRpc, so clients build the same map. After the host's game
 * scene loads, the host starts the lobby game and waits in Connecting until enough players report
 * ready or a timer runs out, then sends its player array to all peers. During play the host relays
 * every placement and tracks a turn timer, and disconnects or transport failures shut networking
 * down and load scene 1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using Unity.Netcode;
using Unity.Networking.Transport.Relay;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MultiplayerManager : NetworkBehaviour
{
    /// <summary>
    /// Backing field for NumJugadores; DisconnectFromGame sets it back to 0.
    /// </summary>
    [SerializeField] private int _numJugadores;
    public int NumJugadores
    {
        get { return _numJugadores; }
        set { _numJugadores = value; }
    }
    /// <summary>
    /// -1 means no seat has been assigned yet; the debug console command SetMiJugador can also set
    /// it.
    /// </summary>
    [SerializeField] public int MiJugador = -1;
    /// <summary>
    /// The ready count the host waits for in Update: CreateRelay sets it to numPlayers, and a
    /// disconnect during Connecting lowers it by one.
    /// </summary>
    ushort NumJugadoresNoIA; // Numero de jugadores no IA
    /// <summary>
    /// Assigned only by the first instance to run Start; later instances leave it unchanged and
    /// subscribe to nothing.
    /// </summary>
    public static MultiplayerManager Instance { get; private set; }

    /// <summary>
    /// Only the host writes this (StartGeneration, DisconnectFromGame), so a client that spawns
    /// after generation can read it in OnNetworkSpawn; 0 means no seed yet.
    /// </summary>
    NetworkVariable<int> Seed = new NetworkVariable<int>(0);

    public Gestor Gestor;

    [SerializeField] public bool IsMulti = false;

    public enum MultiplayerGameStatus : int
    {
        Stopped = 0,
        Starting = 1,
        Connecting = 2,
        InGame = 3
    }
    /// <summary>
    /// Moves Stopped -&gt; Starting (host scene load) -&gt; Connecting (lobby started, or client
    /// spawned) -&gt; InGame (StartGameClientRpc), and DisconnectFromGame sets it back to Stopped.
    /// </summary>
    [SerializeField] public MultiplayerGameStatus _gameStatus = MultiplayerGameStatus.Stopped;

    /// <summary>
    /// Both timers count down in Update, and OnNetworkSpawn sets both to 10 seconds, replacing
    /// these values.
    /// </summary>
    public float ConnectionTimeout = 30f;
    public float MovementTimeout = 30f;

    /// <summary>
    /// Ready count: the host adds one for itself in ImReady and one for each accepted
    /// ImReadyServerRpc.
    /// </summary>
    int _connectedClients = 0;

    List<Player> LobbyPlayers;
    private void Start()
    {
        // Only the first instance registers console commands and event handlers and survives scene
        // loads.
        if(!Instance)
        {
            Instance = this;
            DontDestroyOnLoad(this);
            IngameDebugConsole.DebugLogConsole.AddCommandInstance("SetMiJugador", "Asigna el numero de jugador en multiplayer", nameof(SetMiJugador), this);
            IngameDebugConsole.DebugLogConsole.AddCommandInstance("SetIsMulti", "Asigna el valor de IsMulti", nameof(SetIsMulti), this);
            IngameDebugConsole.DebugLogConsole.AddCommandInstance("StartClient", "Arranca el NetworkManager como cliente", nameof(StartClient), this);
            SceneManager.sceneLoaded += OnSceneManager_sceneLoaded;

            // If NetworkManager doesn't exist yet, the connection callbacks are never subscribed.
            if (NetworkManager.Singleton != null)
            {
                NetworkManager.Singleton.OnClientDisconnectCallback += NetworkManager_OnClientDisconnectCallback;
                NetworkManager.Singleton.OnClientConnectedCallback += Singleton_OnClientConnectedCallback;
                NetworkManager.Singleton.OnTransportFailure += NetworkManager_OnTransportFailure;
            }
        }
    }

    private void Singleton_OnClientConnectedCallback(ulong obj)
    {
    }

    private void OnEnable()
    {
    }

    /// <summary>
    /// Removing a handler that was never added does nothing, so this is harmless on instances that
    /// skipped Start's setup.
    /// </summary>
    public override void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneManager_sceneLoaded;
        if (NetworkManager.Singleton != null)
        {
            NetworkManager.Singleton.OnClientDisconnectCallback -= NetworkManager_OnClientDisconnectCallback;
            NetworkManager.Singleton.OnClientConnectedCallback -= Singleton_OnClientConnectedCallback;
            NetworkManager.Singleton.OnTransportFailure -= NetworkManager_OnTransportFailure;
        }
        base.OnDestroy();
    }

    private async void OnSceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        // Only the lobby host reacts, and only to scenes other than "Main Menu".
        if (LobbyManager.Instance.IsLobbyHost())
        {
            if (arg0.name != "Main Menu")
            {
                _gameStatus = MultiplayerGameStatus.Starting;
                await StartGameFromLobby();
            }
        }
        
    }

    private async Task StartGameFromLobby()
    {
        LobbyPlayers = LobbyManager.Instance.Players;

        // The status becomes Connecting only after this await completes, so Update's wait for
        // clients starts then.
        await LobbyManager.Instance.StartGame();

        _gameStatus = MultiplayerGameStatus.Connecting;     
    }

    // Update is called once per frame
    private void Update()
    {
        if(IsHost)
        {
            if(_gameStatus == MultiplayerGameStatus.Connecting)
            {
                // Example: with NumJugadoresNoIA 3, the host's own ImReady plus two client reports
                // make 3. The status isn't changed here; StartGameClientRpc sets InGame on the
                // host too, which stops this from repeating.
                if(_connectedClients == NumJugadoresNoIA)
                {
                    Debug.Log($"Calling LeavyLobby from MultiplayerManager::Update -> startGameClientRpc");
                    StartGameClientRpc(Gestor.jugadores);
                }
                
                // When the timer runs out, the game starts anyway, with any seat that never
                // reported left as it is in Gestor.jugadores.
                ConnectionTimeout -= Time.deltaTime;
                if(ConnectionTimeout< 0)
                {
                    Debug.Log("Connecting players timed out");
                    Debug.Log($"Calling LeavyLobby from MultiplayerManager::Update -> Clients timed out");
                    StartGameClientRpc(Gestor.jugadores);
                }
            }

            if(_gameStatus == MultiplayerGameStatus.InGame)
            {
                // PlaceUnitClientRpc sets this back to 10 on each placement, so it only runs out
                // if the current player places nothing in time.
                MovementTimeout -= Time.deltaTime;
                if(MovementTimeout < 0)
                {
                    int playerWithTimeout = Gestor.JugadorActual;
                    Debug.Log($"Player {playerWithTimeout} timed out");
                    // A localClientId of 0 belongs to the host's own client id or to an unclaimed
                    // seat, so only remote human seats are disconnected and turned into AI on
                    // every peer.
                    if (Gestor.jugadores[playerWithTimeout].localClientId != 0)
                    {
                        NetworkManager.Singleton.DisconnectClient(Gestor.jugadores[playerWithTimeout].localClientId);

                        SetPlayerAsIAClientRpc((ushort)playerWithTimeout);
                    }
                    // Reset after a timeout so the check doesn't fire again on the next frame.
                    MovementTimeout = 10f;
                }
            }
        }
        else
        {
            // On a client, if the host hasn't started the game before the timer ends, the client
            // leaves and loads scene 1.
            if (_gameStatus == MultiplayerGameStatus.Connecting)
            {
                ConnectionTimeout -= Time.deltaTime;
                if(ConnectionTimeout < 0)
                {
                    Debug.Log("Connecting to Host timed out");
                    DisconnectFromGame();
                    SceneManager.LoadScene(1);
                }
            }
        }
    }

    public override void OnNetworkSpawn()
    {
        Debug.Log("OnNetworkSpawn");
        ConnectionTimeout = 10f;
        MovementTimeout = 10f;

        if (!IsHost)
        {
            _gameStatus = MultiplayerGameStatus.Connecting;
            ConnectionTimeout = 10f;
            SendMyInfoServerRpc(AuthenticationService.Instance.PlayerId);
            // If the host wrote the seed before this client spawned, generate from the replicated
            // value; otherwise StartGenerationClientRpc supplies it.
            if (Seed.Value != 0)
            {
                Debug.Log("MM::StartGeneration of Client with stored seed");
                Gestor.StartMapGeneration(Seed.Value);
            }
        }
        else
        {
            StartGeneration();
        }
    }

    [ServerRpc(RequireOwnership =false)]
    void SendMyInfoServerRpc(string playerId, ServerRpcParams serverRpcParams = default)
    {
        // Only logs which Authentication player maps to which network client; nothing is stored.
        Debug.Log($"Player {playerId} is client {serverRpcParams.Receive.SenderClientId}");
    }

    public void SetGestor(Gestor gestor)
    {
        Gestor = gestor;
    }

    internal void StartGeneration()
    {
        Debug.Log("StartGeneration");
        if (IsHost)
        {
            Debug.Log("MM::StartGeneration of Host");
            // The host passes 0, then reads back the seed the map actually used, publishes it, and
            // sends it to clients.
            Gestor.StartMapGeneration(0);
            Seed.Value = Gestor.mapa.GetMapSettingsForSave().Seed;
            StartGenerationClientRpc(Seed.Value);
        }
        else
        {
            if (Seed.Value != 0)
            {
                Debug.Log("MM::StartGeneration of Client with stored seed");
                Gestor.StartMapGeneration(Seed.Value);
            }
        }
    }

    private void NetworkManager_OnTransportFailure()
    {
        Debug.Log("Transport Failure");
        DisconnectFromGame();
        SceneManager.LoadScene(1);
    }

    private void NetworkManager_OnClientDisconnectCallback(ulong obj)
    {
        Debug.Log($"Client {obj} disconnected");

        // On the host: in game, the dropped client's seat becomes AI on every peer; while
        // Connecting, the seat is released locally and one fewer ready player is expected.
        if (IsHost)
        {
            if(_gameStatus == MultiplayerGameStatus.InGame)
            {
                SetPlayerAsIAFromClientIdClientRpc(obj);
            }
            else if (_gameStatus == MultiplayerGameStatus.Connecting)
            {
                // Example: expecting 3 and the client holding seat 2 drops, so the count becomes
                // 2, seat 2 becomes AI with id 0, and _connectedClients falls by one.
                NumJugadoresNoIA--;
                int eliminado = -1;
                foreach (Jugador j in Gestor.jugadores)
                {
                    if (j.localClientId == obj)
                    {
                        j.esIA = true;
                        j.localClientId = 0;
                        eliminado = j.bandoJugador;
                    }
                }
                // eliminado stays -1 if the client had claimed no seat, so the ready count only
                // drops for clients that were counted.
                if(eliminado>-1)
                {
                    _connectedClients--;
                }
            }
        }
        else
        {
            // Clients only react when the host itself disconnects.
            if(obj == NetworkManager.ServerClientId)
            {
                DisconnectFromGame();
                SceneManager.LoadScene(1);
            }
        }
    }
    [ClientRpc]
    internal void SetPlayerAsIAFromClientIdClientRpc(ulong obj)
    {       
        // Runs on every peer, including the host; Gestor returns the seat number it converted,
        // which goes to ClientDisconnected listeners.
        short playerConverted = Gestor.SetPlayerAsIAFromClientId(obj);

        ClientDisconnected?.Invoke(playerConverted);
    }

    [ClientRpc]
    internal void SetPlayerAsIAClientRpc(ushort obj)
    {
        Gestor.SetPlayerAsIA(obj);

        ClientDisconnected?.Invoke(obj);
    }
    [ClientRpc]
    internal void StartGenerationClientRpc(int seed)
    {
        Debug.Log("StartGenerationClientRpc");

        // The owning peer skips this, so it doesn't generate a second map.
        if (IsOwner) return;

        Debug.Log("MM::StartGeneration of Client");

        Gestor.StartMapGeneration(seed);
    }

    public void PlaceUnit(Vector3Int coordenadasHex, bool esMovimientoIA = false)
    {
        Debug.Log("MM::PlaceUnit");
        // The host broadcasts directly. A client forwards only human moves to the host and drops
        // AI moves.
        if (IsHost)
        {
            Debug.Log("MM::PlaceUnit in Host");
            PlaceUnitClientRpc(coordenadasHex);
        }
        else if (!esMovimientoIA)
        {
            Debug.Log("MM::PlaceUnit in Client");
            PlaceUnitServerRpc(coordenadasHex);
        }

    }
    [ServerRpc(RequireOwnership = false)]
    private void PlaceUnitServerRpc(Vector3Int coordenadasHex)
    {
        Debug.Log("MM::PlaceUnitServerRpc");

        // The host rebroadcasts each request, so every peer applies placements in the order the
        // host received them.
        PlaceUnitClientRpc(coordenadasHex);

    }
    [ClientRpc]
    private void PlaceUnitClientRpc(Vector3Int coordenadasHex)
    {
        Debug.Log("MM::PlaceUnitClientRpc");

        // Resets the turn timer on every peer whenever a unit is placed.
        MovementTimeout = 10f;

        Gestor.PlaceUnit(coordenadasHex);
    }

    public void SetMiJugador(int mijugador)
    {
        MiJugador = mijugador;
    }

    public void SetIsMulti(bool isMulti)
    {
        IsMulti = isMulti;
    }
    public void StartClient()
    {
        NetworkManager.Singleton.StartClient();
    }
    public void DisconnectFromGame()
    {
        // Does nothing unless a multiplayer session is marked active. Only the host resets the
        // seed, because the server writes the network variable, and Shutdown runs last after local
        // state is cleared.
        if (IsMulti)
        {
            _gameStatus = MultiplayerGameStatus.Stopped;
            IsMulti = false;
            if(IsHost)
                Seed.Value = 0;
            NumJugadores = 0;
            _connectedClients = 0;
            LobbyPlayers = null;
            
            NetworkManager.Singleton.Shutdown();
        }
    }

    internal void ImReady(int miJugador)
    {
        // The host counts itself directly; a client reports its seat and its own client id to the
        // host.
        if (IsHost)
        {
            Debug.Log("ImReady Host");
            _connectedClients++;

        }
        else
        {
            Debug.Log("ImReady Client");
            ImReadyServerRpc(miJugador, NetworkManager.Singleton.LocalClientId);
        }
    }

    [ClientRpc]
    private void StartGameClientRpc(Jugador[] jugadores)
    {
        Debug.Log("Calling LeavyLobby from StartGameClientRpc");

        // Received by all peers: each leaves the lobby, enters InGame, and starts from the host's
        // player array, so every peer has the same seat assignments.
        LobbyManager.Instance.LeaveLobby();
        _gameStatus = MultiplayerGameStatus.InGame;
        Gestor.StartGame(jugadores);
    }

    [ServerRpc(RequireOwnership =false)]
    void ImReadyServerRpc(int miJugador, ulong localClientId, ServerRpcParams serverRpcParams = default)
    {
        Debug.Log("ImReadyServerRpc");
        // A report is rejected if its claimed id differs from the real sender, if the seat is out
        // of range, or if the seat is already held by another client.
        ulong senderClientId = serverRpcParams.Receive.SenderClientId;
        if (localClientId != senderClientId)
        {
            Debug.Log($"ImReadyServerRpc: client {senderClientId} sent client id {localClientId}, ignored");
            return;
        }
        if (Gestor == null || Gestor.jugadores == null || miJugador < 0 || miJugador >= Gestor.jugadores.Length)
        {
            Debug.Log($"ImReadyServerRpc: invalid player {miJugador} from client {senderClientId}, ignored");
            return;
        }
        ulong currentClientId = Gestor.jugadores[miJugador].localClientId;
        // 0 means the seat is unclaimed, so any sender may take it.
        if (currentClientId != 0 && currentClientId != senderClientId)
        {
            Debug.Log($"ImReadyServerRpc: player {miJugador} already belongs to client {currentClientId}, ignored");
            return;
        }
        _connectedClients++;
        Gestor.jugadores[miJugador].esIA = false;
        Gestor.jugadores[miJugador].localClientId = localClientId;

    }

    public void StartHost()
    {
        NetworkManager.Singleton.StartHost();
    }

    /// <summary>
    /// numPlayers sets the Relay allocation's connection limit and also the number of ready players
    /// the host waits for. Returns the join code, or null if Relay throws.
    /// </summary>
    public async Task<string> CreateRelay(ushort numPlayers)
    {
        try
        {
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(numPlayers);

            string joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);

            // "dtls" selects the encrypted Relay connection, and JoinRelay uses the same type.
            var relayServerData = new RelayServerData(allocation, "dtls");

            NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().SetRelayServerData(relayServerData);

            StartHost();
            NumJugadoresNoIA = numPlayers;

            return joinCode;

        }
        catch (RelayServiceException e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    public async Task<bool> JoinRelay(string joinCode)
    {
        try
        {
            JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(joinCode);

            var relayServerData = new RelayServerData(joinAllocation, "dtls");

            NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().SetRelayServerData(relayServerData);

            // The player's name is sent to the host as UTF-8 connection data; the transport is
            // configured before StartClient, and the method returns false if Relay throws.
            NetworkManager.Singleton.NetworkConfig.ConnectionData = Encoding.UTF8.GetBytes(SettingsManager.Instance.PlayerName);
            NetworkManager.Singleton.StartClient();


            return true;
        }
        catch (RelayServiceException e)
        {
            Debug.LogException(e);
            return false;
        }
    }
    /// <summary>
    /// Raised on each peer with the number of the seat that was turned into AI.
    /// </summary>
    public event Action<int> ClientDisconnected;
}
