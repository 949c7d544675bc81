/*
 * Tests online play against in-process lobby, relay and authentication services. Open loads the
 * Multiplayer screen and waits for sign-in; Create builds a lobby through the screen, while
 * NewLobby and Other build lobbies and players directly through LobbyService, as other machines
 * would. Rpc calls the MultiplayerManager's non-public RPC methods by reflection to play the other
 * side of a network exchange, and Host runs a full three-seat start with a second NetworkManager
 * acting as a remote client. Text and Rows read the screen field that Open sets, so Open must come
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IngameDebugConsole;
using Model;
using UIControls;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Networking.Transport.Relay;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    /// <summary>Online play from the Multiplayer screen of the Main Menu; other players join through the in-process services.</summary>
    public class OnlineTests : ScenarioTest
    {
        VisualElement screen;
        static LobbyManager Lobbies => LobbyManager.Instance;
        static MultiplayerManager Multi => MultiplayerManager.Instance;
        string Text(string label) => screen.Q("JoinedLobbyContent").Q<Label>(label).text;
        /// <summary>
        /// Reads one label from every row of the list view inside the named element.
        /// </summary>
        List<string> Rows(string list, string label) =>
            screen.Q(list).Q<ListView>().Q<ScrollView>().contentContainer.Children().Select(r => r.Q<Label>(label).text).ToList();
        static bool Shown(VisualElement e) => e.style.display == DisplayStyle.Flex;

        /// <summary>
        /// The id is also used as the displayed name; the score is stored as a public string so it
        /// can be read outside the lobby's members.
        /// </summary>
        static Player Other(string id, int score) => new Player(id, data: new Dictionary<string, PlayerDataObject>
        {
            { LobbyKeys.PlayerName, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member, id) },
            { LobbyKeys.Score, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Public, score.ToString()) }
        });

        /// <summary>Runs an RPC of the MultiplayerManager as if it came from another machine.</summary>
        static object Rpc(string name, params object[] args) => typeof(MultiplayerManager)
            .GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Object.FindObjectOfType<MultiplayerManager>(), args);

        /// <summary>
        /// Blocks on Result; the lobby is hosted by a player named host with score 30, and its
        /// order mode is passed as the raw string stored under OrderMode.
        /// </summary>
        static Lobby NewLobby(int players, string order, string scenario = "Hielo") => LobbyService.Instance.CreateLobbyAsync("Otra", players,
            new CreateLobbyOptions { Player = Other("host", 30), Data = new Dictionary<string, DataObject> {
                { LobbyKeys.Scenario, new DataObject(DataObject.VisibilityOptions.Public, scenario) },
                { LobbyKeys.OrderMode, new DataObject(DataObject.VisibilityOptions.Public, order) } } }).Result;

        void Open()
        {
            screen = MenuTests.MainMenu("MultiplayerButton").Q("MultiplayerScreen");
            // Both sign-in and the first lobby list must be done before the screen is used.
            Assert.True(Wait(() => AuthenticationService.Instance.IsSignedIn && screen.Q<ListView>("LobbiesListView").itemsSource != null));
        }

        /// <summary>Creates a lobby on the screen: the scenario, "Sala", the players and order given.</summary>
        Lobby Create(string scenario, string players, int order)
        {
            Assert.True(PointerInput.Click(screen.Q<Button>("ShowCreateLobby__button")));
            Assert.True(PointerInput.Click(screen.Q(scenario + "Panel")));
            screen.Q<TextField>("LobbyName__field").value = "Sala";
            screen.Q<DropdownField>("Players__dropDown").value = players;
            // Order is set by index; index 1 gives ByScoreOrder, as the lobby test checks.
            screen.Q<DropdownField>("Order__dropDown").index = order;
            Assert.True(PointerInput.Click(screen.Q<Button>("CreateLobby__button")));
            Assert.True(Wait(() => Lobbies.GetJoinedLobby() != null));
            return Lobbies.GetJoinedLobby();
        }

        [Fact]
        public void ThePlayerNameFieldShowsAndChangesTheKeptName()
        {
            SettingsManager.Instance.SetPlayerName("Ana");
            Open();
            var field = screen.Q<TextField>("PlayerName__field");
            Assert.Equal("Ana", field.value);

            // Editing the field updates LobbyManager and SettingsManager at once, but PlayerPrefs
            // only after ApplyAndSaveChanges.
            field.value = "Bea";

            Assert.Equal(("Bea", "Bea"), (Lobbies.PlayerName, SettingsManager.Instance.PlayerName));
            SettingsManager.Instance.ApplyAndSaveChanges();
            Assert.Equal("Bea", PlayerPrefs.GetString("PlayerName"));
        }

        [Fact]
        public void ACreatedLobbyShowsItsPlayersAndTheHostKicksOneAndLeaves()
        {
            Open();
            // The console command sets this player's score, which shows as 10 in the lobby's only
            // row.
            DebugLogConsole.ExecuteCommand("SetScore 10");
            var lobby = Create("Maya", "4", 1);
            Assert.True(Shown(screen.Q("JoinedLobbyContent")) && !Shown(screen.Q("LobbyListContent")));
            Assert.Equal(("Sala", "Maya", "1/4"), (Text("LobbyName__label"), Text("JoinedLobbyScenario__label"), Text("JoinedLobbyPlayers__label")));
            Assert.Equal("ByScoreOrder", lobby.Data[LobbyKeys.OrderMode].Value);
            Assert.Equal(new[] { "10" }, Rows("JoinedLobbyContent", "Score__label"));

            // The join is not awaited; the screen's player count is polled until it shows the
            // second player.
            LobbyService.Instance.JoinLobbyByIdAsync(lobby.Id, new JoinLobbyByIdOptions { Player = Other("second", 5) });
            Assert.True(Wait(() => Text("JoinedLobbyPlayers__label") == "2/4"));
            Assert.Equal(new[] { SettingsManager.Instance.PlayerName, "second" }, Rows("JoinedLobbyContent", "PlayerName__label"));
            // The kick button of the second row, which belongs to the player second.
            var kick = screen.Q("JoinedLobbyContent").Q<ListView>().Q<ScrollView>().contentContainer[1].Q<Button>("Kick__button");
            Assert.True(PointerInput.Click(kick));
            Assert.True(Wait(() => Text("JoinedLobbyPlayers__label") == "1/4"));

            Assert.True(PointerInput.Click(screen.Q<Button>("ExitLobby__button")));
            Assert.True(Wait(() => Shown(screen.Q("LobbyListContent"))));
            Assert.Null(Lobbies.GetJoinedLobby());
            // Once the host leaves, the service has no lobbies left to list.
            Assert.Empty(LobbyService.Instance.QueryLobbiesAsync().Result.Results);
        }

        [Fact]
        public void ListedLobbiesAreJoinedAndQuickJoinedAndAKickedPlayerGoesBackToTheList()
        {
            Open();
            var lobby = NewLobby(3, "ByJoinOrder", "Nilo");
            Assert.True(PointerInput.Click(screen.Q<Button>("RefreshLobbies_button")));
            Assert.True(Wait(() => Rows("LobbyListContent", "LobbyName__label").Contains("Otra")));
            Assert.Equal(("Nilo", "1/3"), (Rows("LobbyListContent", "Scenario__label")[0], Rows("LobbyListContent", "Players__label")[0]));

            // Double clicking the listed lobby picks it before Join is pressed; as a non-host this
            // player cannot start the game.
            Assert.True(PointerInput.DoubleClick(screen.Q("LobbyListContent").Q<ListView>().Q<ScrollView>().contentContainer[0]));
            Assert.True(PointerInput.Click(screen.Q<Button>("JoinLobby__button")));
            Assert.True(Wait(() => Shown(screen.Q("JoinedLobbyContent"))));
            Assert.Equal(("Otra", "2/3"), (Text("LobbyName__label"), Text("JoinedLobbyPlayers__label")));
            Assert.False(screen.Q<Button>("StartGame__button").enabledSelf);

            // Removing this player through the service, as a host kick would, must send the screen
            // back to the list, where Quick Join becomes usable again and joins the same lobby.
            LobbyService.Instance.RemovePlayerAsync(lobby.Id, AuthenticationService.Instance.PlayerId);
            Assert.True(Wait(() => Shown(screen.Q("LobbyListContent"))));
            Assert.True(Wait(() => screen.Q<Button>("QuickJoin__button").enabledSelf));
            Assert.True(PointerInput.Click(screen.Q<Button>("QuickJoin__button")));
            Assert.True(Wait(() => Shown(screen.Q("JoinedLobbyContent"))));
            Assert.Equal(lobby.Id, Lobbies.GetJoinedLobby().Id);
        }

        [Fact]
        public void TheDebugCommandsStartAClientThatGoesBackToTheMenuWhenNoHostAnswers()
        {
            Open();
            DebugLogConsole.ExecuteCommand("SetMiJugador 2");
            DebugLogConsole.ExecuteCommand("SetIsMulti true");
            DebugLogConsole.ExecuteCommand("StartClient");
            // The three console commands set the local seat, turn on multiplayer and start a
            // Netcode client.
            Assert.Equal((2, true, true), (Multi.MiJugador, Multi.IsMulti, NetworkManager.Singleton.IsClient));

            // With no host answering, two engine steps are enough for the client to give up:
            // multiplayer is off, the client is stopped and build index 1, the menu, is active.
            Engine.Step();
            Engine.Step();

            Assert.Equal((false, false), (Multi.IsMulti, NetworkManager.Singleton.IsClient));
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        }

        /// <summary>The game hosts a Tuareg lobby of three and starts it: "second" joins the relay from its machine and is ready
        /// for seat 1, "third" never connects.</summary>
        NetworkManager Host()
        {
            Open();
            // The two other players join through the service, not the screen, and the count must
            // reach 3/3 before the game is started.
            var lobby = Create("Tuareg", "3", 0);
            foreach (var id in new[] { "second", "third" })
                LobbyService.Instance.JoinLobbyByIdAsync(lobby.Id, new JoinLobbyByIdOptions { Player = Other(id, 0) });
            Assert.True(Wait(() => Text("JoinedLobbyPlayers__label") == "3/3"));
            // After the start the host writes a relay join code into the lobby, which the second
            // NetworkManager uses to join the same relay over dtls.
            Load(() => { Assert.True(PointerInput.Click(screen.Q<Button>("StartGame__button"))); Engine.Step(); });
            Assert.True(Wait(() => Lobbies.GetJoinedLobby().Data[LobbyKeys.RelayCode].Value != ""));
            var client = new GameObject("second").AddComponent<NetworkManager>();
            client.gameObject.AddComponent<UnityTransport>().SetRelayServerData(new RelayServerData(
                RelayService.Instance.JoinAllocationAsync(Lobbies.GetJoinedLobby().Data[LobbyKeys.RelayCode].Value).Result, "dtls"));
            Assert.True(client.StartClient());
            // Only second reports ready, for seat 1, with the sender set to its own client id;
            // third never does.
            Rpc("ImReadyServerRpc", 1, client.LocalClientId, new ServerRpcParams { Receive = { SenderClientId = client.LocalClientId } });
            return client;
        }

        [Fact]
        public void TheHostStartsTheGameOnItsRelayAndGivesTheSeatsOfThoseWhoNeverConnectToTheComputer()
        {
            var client = Host();
            Assert.Equal(new[] { NetworkManager.ServerClientId, client.LocalClientId }, NetworkManager.Singleton.ConnectedClientsIds);
            // Seed is a private NetworkVariable read by reflection; it must be non-zero and match
            // the seed of the generated map.
            var seed = ((NetworkVariable<int>)typeof(MultiplayerManager).GetField("Seed", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Multi)).Value;
            Assert.Equal((true, seed), (seed != 0, Gestor.mapa.GetMapSettingsForSave().Seed));
            // Before the start completes no player is current (-1); it becomes 0 once it does.
            Assert.Equal(-1, Gestor.JugadorActual);

            Assert.True(Wait(() => Gestor.JugadorActual == 0));
            // Seat 0 is the host with client id 0, seat 1 the connected client, and seat 2, whose
            // player never connected, is played by the computer.
            Assert.Equal(new[] { (false, 0UL), (false, client.LocalClientId), (true, 0UL) }, Gestor.jugadores.Select(j => (j.esIA, j.localClientId)));
            Assert.Null(Lobbies.GetJoinedLobby());
            var cell = Playable()[0];
            // A click by the human on a playable cell places a unit for its side and is passed to
            // clients through the PlaceUnitClientRpc seen in the log.
            Click(cell);
            Assert.Equal(Human.bandoJugador, Gestor.mapa.dameBando(cell));
            Assert.Contains("MM::PlaceUnitClientRpc", Log);

            Assert.True(PlayUntil(() => Gestor.JugadorActual == 1));
            var second = Gestor.jugadores[1].bandoJugador;
            // The first hex the map lets the second player occupy this turn is sent as if from
            // that client's machine.
            var move = Gestor.mapa.GetMapInfoHexesForSave().Keys.First(c => Gestor.mapa.esOcupable(c, Gestor.Turno, Gestor.AccionesTurnoActual, second));
            Rpc("PlaceUnitServerRpc", move);
            Assert.Equal(second, Gestor.mapa.dameBando(move));
        }

        [Fact]
        public void AClientThatLeavesTheGameLeavesItsSeatToTheComputer()
        {
            var client = Host();
            Assert.True(Wait(() => Gestor.JugadorActual == 0));
            int left = -1;
            // Shutting down the client must raise ClientDisconnected with 2 and turn seat 1 over
            // to the computer, clearing its client id.
            Multi.ClientDisconnected += bando => left = bando;

            client.Shutdown();

            Assert.Equal((2, true, 0UL), (left, Gestor.jugadores[1].esIA, Gestor.jugadores[1].localClientId));
        }

        [Fact]
        public void QuittingAnOnlineGameLeavesItAndTheNextNewGameIsPlayedAlone()
        {
            Host();
            Assert.True(Wait(() => Gestor.JugadorActual == 0));
            var root = Object.FindObjectOfType<GameScreen>().GetComponent<UIDocument>().rootVisualElement;
            Assert.True(PointerInput.Click(root.Q("ProgressBar")));
            Assert.True(PointerInput.Click(root.Q("Quit__button")));
            // The quit needs confirming in the pop-up; after one step the main menu is active and
            // neither multiplayer nor the Netcode client is left on.
            Assert.True(PointerInput.Click(root.Q<PopUpWindow>().confirmButton));
            Engine.Step();
            Assert.Equal(("Main Menu", false, false), (SceneManager.GetActiveScene().name, Multi.IsMulti, NetworkManager.Singleton.IsClient));

            // A single-player Maya game afterwards must reach turn 1 with no exception in the log
            // other than IOException and no timeout message.
            Log.Clear();
            screen = Object.FindObjectOfType<UIDocument>().rootVisualElement;
            Assert.True(PointerInput.Click(screen.Q("NewGameButton")));
            Assert.True(PointerInput.Click(screen.Q("MayaPanel")));
            Load(() => { Assert.True(PointerInput.Click(screen.Q<Button>("Generate__button"))); Engine.Step(); });
            Assert.True(Wait(() => Gestor.JugadorActual == 0));
            Assert.True(PlayUntil(() => Gestor.Turno == 1));
            Assert.DoesNotContain(Log, l => l.Contains("Exception") && !l.Contains("IOException") || l.Contains("timed out"));
        }

        [Fact]
        public void AClientJoinsTheHostsRelayWhenTheGameStartsAndBuildsTheMapFromTheHostsSeed()
        {
            Open();
            var lobby = NewLobby(2, "ByJoinOrder");
            Assert.True(PointerInput.Click(screen.Q<Button>("RefreshLobbies_button")));
            Assert.True(Wait(() => screen.Q<Button>("QuickJoin__button").enabledSelf));
            Assert.True(PointerInput.Click(screen.Q<Button>("QuickJoin__button")));
            Assert.True(Wait(() => Lobbies.GetJoinedLobby() != null));
            // The host's machine opens its relay and shares the code in the lobby.
            var host = new GameObject("host").AddComponent<NetworkManager>();
            Object.DontDestroyOnLoad(host);
            var allocation = RelayService.Instance.CreateAllocationAsync(2).Result;
            host.gameObject.AddComponent<UnityTransport>().SetRelayServerData(new RelayServerData(allocation, "dtls"));
            Assert.True(host.StartHost());
            // Once the lobby is locked with a relay code, the client is expected to join the relay
            // and load Hielo, the scenario NewLobby sets by default.
            LobbyService.Instance.UpdateLobbyAsync(lobby.Id, new UpdateLobbyOptions { IsLocked = true, Data = new Dictionary<string, DataObject>
                { { LobbyKeys.RelayCode, new DataObject(DataObject.VisibilityOptions.Member, RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId).Result) } } });

            Load(() => Wait(() => SceneManager.GetActiveScene().name == "Hielo"));
            Assert.Equal(new[] { NetworkManager.ServerClientId, NetworkManager.Singleton.LocalClientId }, host.ConnectedClientsIds);
            // The client is seat 1 of two, and no turn has started yet.
            Assert.Equal((1, 2, -1), (Gestor.miJugador, Gestor.jugadores.Length, Gestor.JugadorActual));
            // The host's generation and start RPCs are played on the client: the map must be built
            // from seed 1234, and starting with every seat human makes player 0 current and leaves
            // the lobby.
            Rpc("StartGenerationClientRpc", 1234);
            Assert.Equal(1234, Gestor.mapa.GetMapSettingsForSave().Seed);
            Rpc("StartGameClientRpc", (object)Gestor.jugadores.Select(j => new Jugador(j) { esIA = false }).ToArray());
            Assert.Equal(0, Gestor.JugadorActual);
            Assert.Null(Lobbies.GetJoinedLobby());
        }

        [Fact]
        public void SeatsFollowTheJoinOrderOrTheScoresWithEmptySeatsCountingAs25()
        {
            // Services are initialised directly, without opening the screen.
            Unity.Services.Core.UnityServices.InitializeAsync().Wait();
            AuthenticationService.Instance.SignInAnonymouslyAsync().Wait();
            // GetMyPlayerPosition is private and static, called by reflection on a freshly joined
            // four-seat lobby where the host scores 30 and this player 100.
            int Seat(string order) => (int)typeof(MultiplayerScreen).GetMethod("GetMyPlayerPosition", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { LobbyService.Instance.JoinLobbyByIdAsync(NewLobby(4, order).Id,
                    new JoinLobbyByIdOptions { Player = Other(AuthenticationService.Instance.PlayerId, 100) }).Result });

            // By join order this player, second to join, gets seat 1; by score, with the two empty
            // seats counted as 25, the scores 25, 25, 30 and 100 put the 100 last, at seat 3.
            Assert.Equal((1, 3), (Seat("ByJoinOrder"), Seat("ByScoreOrder")));
        }

        [Fact]
        public void ImReadySeatsOnlyTheClientThatSendsItInAFreeSeat()
        {
            // A bare MultiplayerManager and Gestor are created without any network session; seat 0
            // is human, seat 1 free for the computer and seat 2 already held by client 7.
            var multi = new GameObject("MultiplayerManager").AddComponent<MultiplayerManager>();
            multi.Gestor = new GameObject("Gestor").AddComponent<Gestor>();
            var seats = multi.Gestor.jugadores = new[] { new Jugador(1, 0, false), new Jugador(2, 1, true), new Jugador(3, 2, true) };
            seats[2].localClientId = 7;
            void Ready(int seat, ulong client, ulong sender) => Rpc("ImReadyServerRpc", seat, client, new ServerRpcParams { Receive = { SenderClientId = sender } });

            // Three requests are refused: a sender other than the client named, a seat beyond the
            // array and a seat another client holds. Only the matching sender on free seat 1 takes
            // it.
            Ready(1, 5, 6);
            Ready(3, 5, 5);
            Ready(2, 5, 5);
            Assert.Equal(new[] { (false, 0UL), (true, 0UL), (true, 7UL) }, seats.Select(j => (j.esIA, j.localClientId)));
            Ready(1, 5, 5);
            Assert.Equal((false, 5UL), (seats[1].esIA, seats[1].localClientId));
        }
    }
}
