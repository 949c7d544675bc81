/*
 * A multiplayer menu screen built on Unity Lobby and Authentication services. It lets the player
 * set a name, browse, refresh, join or quick-join lobbies, and create a lobby from a chosen
 * scenario panel, player count, order mode and AI level. Three content panels (lobby list, create
 * lobby, joined lobby) are swapped by their display style, and LobbyManager events drive those
 * swaps and the list refreshes. Start reads fields that SetVisualElements fills in, so that lookup
 * must already have run. The host starts the game with the start button, while other clients start
 * from the OnGameStarted event; both paths compute a seat index, configure MultiplayerManager,
 * clear the current save and load the scene named by the scenario.
 */
using System.Collections.Generic;
using System.Linq;
using Model;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;
using UnityEngine.SceneManagement;
using Utilities;

public class MultiplayerScreen : MenuScreen
{
    /// <summary>
    /// Element names passed to Q in SetVisualElements; they must match the names in the UI layout,
    /// since a failed Q returns null.
    /// </summary>
    const string k_CreateLobbyContent = "CreateLobbyContent";
    const string k_TuaregPanel = "TuaregPanel";
    const string k_NiloPanel = "NiloPanel";
    const string k_FeudalPanel = "FeudalPanel";
    const string k_MayaPanel = "MayaPanel";
    const string k_VikingoPanel = "VikingoPanel";
    const string k_HieloPanel = "HieloPanel";
    const string k_OptionsPanelColumnOne = "OptionsPanelColumnOne";
    const string k_OptionsPanelColumnTwo = "OptionsPanelColumnTwo";
    const string k_ScenarioLabel = "Scenario__label";
    const string k_PlayersDropDown = "Players__dropDown";
    const string k_OrderDropDown = "Order__dropDown";
    const string k_LobbyNameField = "LobbyName__field";
    const string k_CreateLobbyButton = "CreateLobby__button";
    const string k_LobbyListContent = "LobbyListContent";
    const string k_PlayerNameField = "PlayerName__field";
    const string k_ShowCreateLobbyButton = "ShowCreateLobby__button";
    const string k_RefreshLobbiesButton = "RefreshLobbies_button";
    const string k_LobbiesListView = "LobbiesListView";
    const string k_JoinLobbyButton = "JoinLobby__button";
    const string k_QuickJoinLobbyButton = "QuickJoin__button";
    const string k_JoinedLobbyContent = "JoinedLobbyContent";
    const string k_LobbyNameLabel = "LobbyName__label";
    const string k_JoinedLobbyScenarioLabel = "JoinedLobbyScenario__label";
    const string k_JoinedLobbyPlayersLabel = "JoinedLobbyPlayers__label";
    const string k_ExitLobbyButton = "ExitLobby__button";
    const string k_StartGameButton = "StartGame__button";
    const string k_CloseButton = "Close__button";

    /// <summary>
    /// Paths passed to Resources.Load for the row templates of the two list views.
    /// </summary>
    const string k_LobbyListItemPath = "GameUI/LobbyListItem";
    const string k_PlayersListItemPath = "GameUI/PlayersListItem";
    const string k_IALevelDropdownField = "IALevel__DropdownField";

    /// <summary>
    /// Multiplier on the wheel delta in the scenario selector; with the default 500 and a delta.y
    /// of 3, the vertical offset moves by 1500.
    /// </summary>
    public float ScrollFactor { get; set; } = 500f;
    private VisualElement _createLobbyContent;
    private VisualElement _lobbyListContent;
    private VisualElement _joinedLobbyContent;
    private VisualElement _tuaregPanel;
    private VisualElement _niloPanel;
    private VisualElement _feudalPanel;
    private VisualElement _mayaPanel;
    private VisualElement _vikingoPanel;
    private VisualElement _hieloPanel;
    private VisualElement _optionsPanelOne;
    private VisualElement _optionsPanelTwo;
    private DropdownField _playersDropdownField;
    private DropdownField _orderDropdownField;
    private TextField _lobbyNameField;
    private Button _createLobbyButton;
    private Button _showCreatLobbyButton;
    private Button _refreshLobbiesButton;
    private Button _joinLobbyButton;
    private Button _quickJoinButton;
    private ListView _lobbiesListView;
    private Button _closeButton;
    private Label _scenarioLabel;
    private TextField _playerNameField;
    private Button _exitLobbyButton;
    private Label _lobbyNameLabel;
    private Label _joinedLobbyScenarioLabel;
    private Label _joinedLobbyPlayersLabel;
    private ListView _playersListView;
    private Button _startGameButton;
    /// <summary>
    /// Stays None until SelectScenario parses a clicked panel, and StartMultiplayerGame does
    /// nothing while it is None.
    /// </summary>
    private Scenario _selectedScenario = Scenario.None;
    private ScrollView _escenarioSelector;
    private DropdownField _iaLevelDropdownField;
    private MultiplayerManager _multiplayerManager;
    /// <summary>
    /// Sent to CreateLobby and changed only by OrderModeChanged.
    /// </summary>
    private LobbyManager.OrderMode _selectedOrder = LobbyManager.OrderMode.ByJoinOrder;
    protected override void Awake()
    {
        base.Awake();
        // Subscribed in Awake and removed in OnDestroy.
        LocalizationSettings.Instance.OnSelectedLocaleChanged += OnLocaleChanged;
    }
    // Start is called before the first frame update
    private void Start()
    {
        // The null-conditional leaves the field null if no object has this name; later uses sit
        // inside try blocks, so the resulting exception is only logged.
        _multiplayerManager = GameObject.Find("MultiplayerManager")?.GetComponent<MultiplayerManager>();
        // The value is seeded before the callback is registered, so this first assignment is not
        // written back to LobbyManager and SettingsManager.
        _playerNameField.value = LobbyManager.Instance.PlayerName;
        _playerNameField.RegisterValueChangedCallback(_playerNameField_ValueChanged);
        // The handlers subscribed here are removed in OnDestroy.
        if (LobbyManager.Instance != null)
        {
            LobbyManager.Instance.OnLobbyListChanged += OnLobbyManager_OnLobbyListChanged;
            LobbyManager.Instance.OnJoinedLobby += OnLobbyManager_OnJoinedLobby;
            LobbyManager.Instance.OnJoinedLobbyUpdate += OnLobbyManager_OnJoinedLobbyUpdate;
            LobbyManager.Instance.OnLeftLobby += OnLobbyManager_OnLeftLobby;
            LobbyManager.Instance.OnKickedFromLobby += OnLobbyManager_OnKickedFromLobby;
            LobbyManager.Instance.OnGameStarted += OnLobbyManager_OnGameStarted;
        }
    }

    private void OnEnable()
    {
    }

    /// <summary>
    /// Removes exactly the handlers added in Awake and Start, so the singletons do not call into a
    /// destroyed screen.
    /// </summary>
    private void OnDestroy()
    {
        LocalizationSettings.Instance.OnSelectedLocaleChanged -= OnLocaleChanged;
        if (LobbyManager.Instance != null)
        {
            LobbyManager.Instance.OnLobbyListChanged -= OnLobbyManager_OnLobbyListChanged;
            LobbyManager.Instance.OnJoinedLobby -= OnLobbyManager_OnJoinedLobby;
            LobbyManager.Instance.OnJoinedLobbyUpdate -= OnLobbyManager_OnJoinedLobbyUpdate;
            LobbyManager.Instance.OnLeftLobby -= OnLobbyManager_OnLeftLobby;
            LobbyManager.Instance.OnKickedFromLobby -= OnLobbyManager_OnKickedFromLobby;
            LobbyManager.Instance.OnGameStarted -= OnLobbyManager_OnGameStarted;
        }
    }

    /// <summary>
    /// Being kicked is handled the same as leaving: the screen returns to the lobby list.
    /// </summary>
    private void OnLobbyManager_OnKickedFromLobby(object sender, LobbyManager.LobbyEventArgs e)
    {
        OnLobbyManager_OnLeftLobby(sender, e);
    }

    /// <summary>
    /// Only non-hosts react, because the host already loaded the scene in StartMultiplayerGame. The
    /// scene name comes from the lobby's "Scenario" data. A missing key or a null manager throws,
    /// and the exception is logged while the screen stays as it is.
    /// </summary>
    private void OnLobbyManager_OnGameStarted(object sender, System.EventArgs e)
    {
        if (!LobbyManager.Instance.IsLobbyHost())
        {
            try
            {
                var lobby = LobbyManager.Instance.GetJoinedLobby();
                var selectedScenario = lobby.Data["Scenario"].Value;
                _multiplayerManager.SetMiJugador(GetMyPlayerPosition(lobby));
                _multiplayerManager.NumJugadores = lobby.MaxPlayers;
                _multiplayerManager.IsMulti = true;
                SaveGamesManager.ClearCurrentGame();
                SceneManager.LoadScene(selectedScenario);
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }

    /// <summary>
    /// Shows the lobby list and hides the other two panels, so only one panel is visible.
    /// </summary>
    private void OnLobbyManager_OnLeftLobby(object sender, System.EventArgs e)
    {
        _lobbyListContent.style.display = DisplayStyle.Flex;
        _createLobbyContent.style.display = DisplayStyle.None;
        _joinedLobbyContent.style.display = DisplayStyle.None;
    }

    /// <summary>
    /// Quick join needs at least one lobby. Join is disabled again because a new source clears the
    /// meaning of any earlier choice until the user picks a row.
    /// </summary>
    private void OnLobbyManager_OnLobbyListChanged(object sender, LobbyManager.OnLobbyListChangedEventArgs e)
    {
        _lobbiesListView.itemsSource = e.lobbyList;
        _quickJoinButton.SetEnabled(e.lobbyList.Count > 0);
        _lobbiesListView.RefreshItems();
        _joinLobbyButton.SetEnabled(false);
    }

    /// <summary>
    /// Fills the joined panel. The players label reads count over max, so two players in a
    /// four-seat lobby shows "2/4". Only the host gets an enabled start button.
    /// </summary>
    private void OnLobbyManager_OnJoinedLobbyUpdate(object sender, LobbyManager.LobbyEventArgs e)
    {
        _lobbyNameLabel.text = e.lobby.Name;
        _joinedLobbyScenarioLabel.text = e.lobby.Data["Scenario"].Value;
        _joinedLobbyPlayersLabel.text = $"{e.lobby.Players.Count}/{e.lobby.MaxPlayers}";
        _startGameButton.SetEnabled(LobbyManager.Instance.IsLobbyHost());

        _playersListView.itemsSource = e.lobby.Players;
        _playersListView.RefreshItems();
    }

    /// <summary>
    /// Switches to the joined panel, then reuses the update handler so the labels and players list
    /// are filled at once.
    /// </summary>
    private void OnLobbyManager_OnJoinedLobby(object sender, LobbyManager.LobbyEventArgs e)
    {
        _lobbyListContent.style.display = DisplayStyle.None;
        _createLobbyContent.style.display = DisplayStyle.None;
        _joinedLobbyContent.style.display = DisplayStyle.Flex;
        OnLobbyManager_OnJoinedLobbyUpdate(sender, e);
    }

    /// <summary>
    /// The scenario panels and option columns are queried inside the create-lobby content, so that
    /// container has to be found first.
    /// </summary>
    protected override void SetVisualElements()
    {
        base.SetVisualElements();
        _createLobbyContent = m_Screen.Q<VisualElement>(k_CreateLobbyContent);
        _tuaregPanel = _createLobbyContent.Q<VisualElement>(k_TuaregPanel);
        _niloPanel = _createLobbyContent.Q<VisualElement>(k_NiloPanel);
        _feudalPanel = _createLobbyContent.Q<VisualElement>(k_FeudalPanel);
        _mayaPanel = _createLobbyContent.Q<VisualElement>(k_MayaPanel);
        _vikingoPanel = _createLobbyContent.Q<VisualElement>(k_VikingoPanel);
        _hieloPanel = _createLobbyContent.Q<VisualElement>(k_HieloPanel);
        _optionsPanelOne = _createLobbyContent.Q<VisualElement>(k_OptionsPanelColumnOne);
        _optionsPanelTwo = _createLobbyContent.Q<VisualElement>(k_OptionsPanelColumnTwo);

        _playersDropdownField = _optionsPanelOne.Q<DropdownField>(k_PlayersDropDown);
        // The choices are all numeric because CreateLobby parses the dropdown text with int.Parse.
        _playersDropdownField.choices = new List<string>() {"2", "3", "4", "5", "6"};
        _playersDropdownField.value = "3";
        
        _orderDropdownField = _optionsPanelOne.Q<DropdownField>(k_OrderDropDown);
        var localizedList = new List<string>();

        // Choices follow the enum's declaration order as localized strings; OrderModeChanged maps
        // the chosen text back to an enum value.
        foreach (var item in System.Enum.GetValues(typeof(LobbyManager.OrderMode)))
        {
            localizedList.Add(LocalizationService.LocalizeUIString(item.ToString()));
        }
        _orderDropdownField.choices = localizedList;
        _orderDropdownField.index = 0;

        _lobbyNameField = _optionsPanelOne.Q<TextField>(k_LobbyNameField);
        _createLobbyButton = _createLobbyContent.Q<Button>(k_CreateLobbyButton);
        _scenarioLabel = _optionsPanelOne.Q<Label>(k_ScenarioLabel);
        _lobbyListContent = m_Screen.Q<VisualElement>(k_LobbyListContent);
        _playerNameField = _lobbyListContent.Q<TextField>(k_PlayerNameField);
        _showCreatLobbyButton = _lobbyListContent.Q<Button>(k_ShowCreateLobbyButton);
        _refreshLobbiesButton = _lobbyListContent.Q<Button>(k_RefreshLobbiesButton);
        _lobbiesListView = _lobbyListContent.Q<ListView>(k_LobbiesListView);
        // makeItem builds a row from the template, and bindItem fills it for index i by casting
        // the source entry to Lobby; the row shows the lobby id, name, seat count and "Scenario"
        // data.
        var lobbyListItemAsset = Resources.Load<VisualTreeAsset>(k_LobbyListItemPath);
        _lobbiesListView.makeItem = () => lobbyListItemAsset.Instantiate();
        _lobbiesListView.bindItem = (ve, i) =>
        {
            var lobbyNameLabel = ve.Q<Label>(k_LobbyNameLabel);
            var lobbyPlayerLabel = ve.Q<Label>("Players__label");
            var lobbyScenarioLabel = ve.Q<Label>(k_ScenarioLabel);
            var id = ve.Q<Label>("Index");
            var lobby = _lobbiesListView.itemsSource[i] as Lobby;
            id.text = lobby.Id;
            lobbyNameLabel.text = lobby.Name;
            lobbyPlayerLabel.text = $"{lobby.Players.Count}/{lobby.MaxPlayers}";
            lobbyScenarioLabel.text = lobby.Data["Scenario"].Value;
        };
        // Choosing an entry only enables the join button; JoinSelectedLobby reads the list's
        // selectedItem.
        _lobbiesListView.itemsChosen += OnLobbiesList_ItemChosen;
        // Stays empty until the first lobby list event arrives.
        _lobbiesListView.itemsSource = null;
        _joinLobbyButton = _lobbyListContent.Q<Button>(k_JoinLobbyButton);
        _quickJoinButton = _lobbyListContent.Q<Button>(k_QuickJoinLobbyButton);

        _joinedLobbyContent = m_Screen.Q<VisualElement>(k_JoinedLobbyContent);
        _exitLobbyButton = _joinedLobbyContent.Q<Button>(k_ExitLobbyButton);
        _lobbyNameLabel = _joinedLobbyContent.Q<Label>(k_LobbyNameLabel);
        _joinedLobbyScenarioLabel = _joinedLobbyContent.Q<Label>(k_JoinedLobbyScenarioLabel);
        _joinedLobbyPlayersLabel = _joinedLobbyContent.Q<Label>(k_JoinedLobbyPlayersLabel);

        // Q without a name returns the first ListView inside the joined panel.
        _playersListView = _joinedLobbyContent.Q<ListView>();
        var playersListItemAsset = Resources.Load<VisualTreeAsset>(k_PlayersListItemPath);
        _playersListView.makeItem = () => playersListItemAsset.Instantiate();
        // Kick is enabled only for the host and never on the local player's own row. Assigning a
        // new Clickable on every bind replaces the handler of a recycled row, so a click kicks the
        // player currently shown.
        _playersListView.bindItem = (ve, i) =>
        {
            var playerName = ve.Q<Label>("PlayerName__label");
            var playerScore = ve.Q<Label>("Score__label");
            var kickButton = ve.Q<Button>("Kick__button");
            var id = ve.Q<Label>("Index");
            var player = _playersListView.itemsSource[i] as Player;
            id.text = player.Id;
            playerName.text = player.Data["PlayerName"].Value;
            playerScore.text = player.Data["Score"].Value;
            kickButton.SetEnabled(LobbyManager.Instance.IsLobbyHost() && AuthenticationService.Instance.PlayerId != player.Id);
            kickButton.clickable = new Clickable(() =>
            {
                LobbyManager.Instance.KickPlayer(player.Id);
            });
        };
        _closeButton = m_Screen.Q<Button>(k_CloseButton);
        _startGameButton = _joinedLobbyContent.Q<Button>(k_StartGameButton);
        // The wheel handler sets the vertical offset by ScrollFactor steps and pins x to 0.
        // StopPropagation keeps the event from reaching parent elements.
        _escenarioSelector = _createLobbyContent.Q<ScrollView>();

        _escenarioSelector.RegisterCallback<WheelEvent>((evt) =>
        {
            _escenarioSelector.scrollOffset = new Vector2(0, _escenarioSelector.scrollOffset.y + ScrollFactor * evt.delta.y);
            evt.StopPropagation();
        }, TrickleDown.NoTrickleDown);

        // The index is the stored difficulty cast to int, so the enum's values must run 0..n-1 in
        // declaration order to line up with these choices.
        _iaLevelDropdownField = _createLobbyContent.Q<DropdownField>(k_IALevelDropdownField);
        var localizedDifficultyList = new List<string>();
        foreach (var item in System.Enum.GetValues(typeof(NivelDificultad)))
        {
            localizedDifficultyList.Add(LocalizationService.LocalizeUIString(item.ToString()));
        }
        _iaLevelDropdownField.choices = localizedDifficultyList;
        _iaLevelDropdownField.index = (int)SettingsManager.Instance.DifficultyLevel;

    }

    /// <summary>
    /// Only the first chosen item is checked, and a non-Lobby entry leaves the button unchanged.
    /// </summary>
    private void OnLobbiesList_ItemChosen(IEnumerable<object> obj)
    {
        Lobby joinedLobby = obj.First() as Lobby;
        if (joinedLobby != null)
        {
            _joinLobbyButton.SetEnabled(true);
        }
    }

    /// <summary>
    /// Every change of the name is pushed to both the lobby player data and the saved settings.
    /// </summary>
    private void _playerNameField_ValueChanged(ChangeEvent<string> evt)
    {
        LobbyManager.Instance.UpdatePlayerName(evt.newValue);
        SettingsManager.Instance.SetPlayerName(evt.newValue);
        evt.StopPropagation();
    }

    /// <summary>
    /// Resets the screen on each show: the list panel, a player count of "3", a disabled join
    /// button and hidden option columns. SelectScenario reveals only column one.
    /// </summary>
    protected override void OnShow()
    {
        _playerNameField.value = LobbyManager.Instance.PlayerName;
        _playersDropdownField.value = "3";
        
        _createLobbyContent.style.display = DisplayStyle.None;
        _joinedLobbyContent.style.display = DisplayStyle.None;
        _lobbyListContent.style.display = DisplayStyle.Flex;
        _joinLobbyButton.SetEnabled(false);

        _optionsPanelOne.style.visibility = Visibility.Hidden;
        _optionsPanelTwo.style.visibility = Visibility.Hidden;

    }

    /// <summary>
    /// The null-conditional calls skip any element that Q did not find.
    /// </summary>
    protected override void RegisterButtonCallbacks()
    {
        _tuaregPanel?.RegisterCallback <ClickEvent>(SelectScenario);
        _niloPanel?.RegisterCallback <ClickEvent>(SelectScenario);
        _feudalPanel?.RegisterCallback <ClickEvent>(SelectScenario);
        _mayaPanel?.RegisterCallback <ClickEvent>(SelectScenario);
        _vikingoPanel?.RegisterCallback <ClickEvent>(SelectScenario);
        _hieloPanel?.RegisterCallback <ClickEvent>(SelectScenario);

        _showCreatLobbyButton?.RegisterCallback<ClickEvent>(evt =>
        {
            _lobbyListContent.style.display = DisplayStyle.None;
            _createLobbyContent.style.display = DisplayStyle.Flex;
        });
        _refreshLobbiesButton?.RegisterCallback<ClickEvent>(evt =>
        {
            LobbyManager.Instance.RefreshLobbyList();
        });

        _createLobbyButton?.RegisterCallback<ClickEvent>(CreateLobby);
        _closeButton?.RegisterCallback<ClickEvent>(OnCloseButton);
        _joinLobbyButton?.RegisterCallback<ClickEvent>(JoinSelectedLobby);
        _quickJoinButton?.RegisterCallback<ClickEvent>(QuickJoinLobby);
        _exitLobbyButton?.RegisterCallback<ClickEvent>(evt =>
        {
            LobbyManager.Instance.LeaveLobby();
        });
        _startGameButton?.RegisterCallback<ClickEvent>(StartMultiplayerGame);

        _orderDropdownField?.RegisterValueChangedCallback(OrderModeChanged);
        _iaLevelDropdownField?.RegisterValueChangedCallback(OnIALevelChanged);
    }

    /// <summary>
    /// Any text other than the localized "JoinOrder" string selects ByScoreOrder.
    /// </summary>
    private void OrderModeChanged(ChangeEvent<string> evt)
    {
        if (evt.newValue.Equals(LocalizationService.LocalizeUIString("JoinOrder")))
            _selectedOrder = LobbyManager.OrderMode.ByJoinOrder;
        else
            _selectedOrder = LobbyManager.OrderMode.ByScoreOrder;
    }

    /// <summary>
    /// The player count comes from the dropdown text, for example "3" gives 3 seats.
    /// </summary>
    private void CreateLobby(ClickEvent evt)
    {
        LobbyManager.Instance.CreateLobby(_lobbyNameField.text,
                                          int.Parse(_playersDropdownField.text),
                                          false, 
                                          _selectedScenario,
                                          _selectedOrder);
    }

    /// <summary>
    /// The cast yields null when nothing is selected or the item is not a Lobby.
    /// </summary>
    private void JoinSelectedLobby(ClickEvent evt)
    {
        LobbyManager.Instance.JoinLobby(_lobbiesListView.selectedItem as Lobby);
    }
    private void QuickJoinLobby(ClickEvent evt)
    {
        LobbyManager.Instance.QuickJoinLobby();
    }

    /// <summary>
    /// The host's path into the game. SelectScenario must have run first, and the scene is loaded
    /// by the enum name, so scene names must equal the Scenario names.
    /// </summary>
    private void StartMultiplayerGame(ClickEvent evt)
    {
        if (_selectedScenario != Scenario.None)
        {
            try
            {
                SettingsManager.Instance.ApplyAndSaveChanges();
                var lobby = LobbyManager.Instance.GetJoinedLobby();

                var myPosition = GetMyPlayerPosition(lobby);

                _multiplayerManager.SetMiJugador(myPosition);
                _multiplayerManager.NumJugadores = lobby.MaxPlayers;
                _multiplayerManager.IsMulti = true;
                SaveGamesManager.ClearCurrentGame();
                SceneManager.LoadScene(_selectedScenario.ToString());
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }

    /// <summary>
    /// Returns the local player's zero-based seat, or -1 if their id is not in the lobby. In score
    /// mode, empty seats are filled with "0"-id placeholders scoring 25, then sorted ascending by
    /// score (OrderBy is stable). For example, with four seats and scores 30 and 10, the order 10,
    /// 25, 25, 30 puts the first player at 3 and the second at 0. Otherwise the index follows
    /// lobby.Players order.
    /// </summary>
    private static int GetMyPlayerPosition(Lobby lobby)
    {
        var currentPlayerIndex = -1;
        if (lobby.Data["OrderMode"].Value == LobbyManager.OrderMode.ByScoreOrder.ToString())
        {
            var playerList = new List<Player>(lobby.Players);
            for (int i = lobby.Players.Count; i < lobby.MaxPlayers; i++)
            {
                playerList.Add(new Player("0", "0", new Dictionary<string, PlayerDataObject>() {{"Score", new PlayerDataObject(PlayerDataObject.VisibilityOptions.Public, "25")}}));
            }
            var orderedPlayers = playerList.OrderBy(x => int.Parse(x.Data["Score"].Value)).ToList();
            currentPlayerIndex = orderedPlayers.FindIndex(x => x.Id == AuthenticationService.Instance.PlayerId);
        }
        else
        {
            currentPlayerIndex = lobby.Players.FindIndex(x => x.Id == AuthenticationService.Instance.PlayerId);
        }
        return currentPlayerIndex;
    }

    /// <summary>
    /// The first Label under the clicked element supplies both the shown text and the string parsed
    /// into a Scenario, so that text must match an enum name.
    /// </summary>
    private void SelectScenario(ClickEvent evt)
    {
        var selection = (evt.target as VisualElement).Q<Label>();
        if (selection != null)
        {
            _scenarioLabel.text = selection.text;
            _selectedScenario = GameUtilities.GetEnumValueFromString<Scenario>(selection.text);
            _optionsPanelOne.style.visibility = Visibility.Visible;
        }
        else
        {
            Debug.LogError("NewGameScreen::SelectScenario::ScenarioName is null");
        }
    }

    /// <summary>
    /// Leaves any joined lobby before the base class closes the screen.
    /// </summary>
    protected override void OnCloseButton(ClickEvent evt)
    {
        LobbyManager.Instance.LeaveLobby();
        base.OnCloseButton(evt);
    }

    /// <summary>
    /// Uses the index rather than the localized text, so a language switch does not change which
    /// difficulty is stored.
    /// </summary>
    private void OnIALevelChanged(ChangeEvent<string> evt)
    {
        SettingsManager.Instance.SetDifficultyLevel((NivelDificultad)_iaLevelDropdownField.index);
    }
    /// <summary>
    /// Rebuilds both dropdowns in the new language. The order index goes back to 0, and the
    /// difficulty selection is restored from the stored setting.
    /// </summary>
    private void OnLocaleChanged(Locale obj)
    {
        var localizedList = new List<string>();

        foreach (var item in System.Enum.GetValues(typeof(LobbyManager.OrderMode)))
        {
            localizedList.Add(LocalizationService.LocalizeUIString(item.ToString()));
        }
        _orderDropdownField.choices = localizedList;
        _orderDropdownField.index = 0;

        var localizedDifficultyList = new List<string>();
        foreach (var item in System.Enum.GetValues(typeof(NivelDificultad)))
        {
            localizedDifficultyList.Add(LocalizationService.LocalizeUIString(item.ToString()));
        }
        _iaLevelDropdownField.choices = localizedDifficultyList;
        _iaLevelDropdownField.value = localizedDifficultyList[(int)SettingsManager.Instance.DifficultyLevel];
        _iaLevelDropdownField.index = (int)SettingsManager.Instance.DifficultyLevel;
    }

}
