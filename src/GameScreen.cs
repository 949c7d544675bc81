/*
 * Runs an in-game UI Toolkit screen. On enable it finds the named elements in the attached
 * UIDocument, sets up the message log list, and fills the scenario info panel using the active
 * scene's name. It then builds hex cards from a per-scenario JSON resource with Addressables
 * sprites, and only after that registers the button click handlers. Pause, save and quit clicks
 * are passed on as plain events, while the log and info buttons toggle panels here. A loading
 * screen shows first: UpdateLoadingProgress sets a target that Update animates the bar toward.
 * Once the target reaches 1, a click on the bar switches to the in-game panel and raises
 * StartGameClicked.
 */
using System;
using System.Collections.Generic;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using UnityEngine.UIElements;
using UIControls;
using Game.UI;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using UnityEngine.UIElements.Experimental;

[RequireComponent(typeof(UIDocument))]
public class GameScreen : MonoBehaviour
{
    /// <summary>
    /// Multiplies the wheel delta in the message list; with the default of 500, a wheel delta.y of
    /// 3 moves the scroll offset by 1500.
    /// </summary>
    public float ScrollFactor { get; set; } = 500.0f;

    private const string k_PauseButton = "Pause__button";
    private const string k_SaveButton = "Save__button";
    private const string k_QuitButton = "Quit__button";
    private const string k_TurnNumberLabel = "Turn_Number__label";
    private const string k_ScoreToolTip = "Score__toolTip";
    private const string k_ScoresButton = "Scores__button";
    private const string k_LogButton = "Log__button";
    private const string k_PlayerScoreLabel = "Player_score__label";
    private const string k_BestScoreLabel = "Best_score__label";
    private const string k_ToWinScoreLabel = "ToWin_score__label";
    private const string k_InGamePanel = "InGamePanel";
    private const string k_LoadingScreen = "LoadingScreen";
    private const string k_ProgressBar = "ProgressBar";
    private const string k_MainPanel = "MainPanel";
    private const string k_ScenarioInfo = "ScenarioInfo";
    private const string k_ScenarioDescriptionLabel = "ScenarioDescriptionLabel";
    private const string k_ScenarioRulesLabel = "ScenarioRulesLabel";
    private const string k_ScenarioHexesScrollView = "ScenarioHexesScrollView";
    private const string k_InfoButton = "Info__button";

    Button _pauseButton;
    Button _saveButton;
    Button _quitButton;
    Button _scoresButton;
    Button _logButton;
    Button _infoButton;
    PopUpWindow _popUpWindow;
    PopUpText _popUpText;
    Label _turnNumberLabel;
    Label _playerScoreLabel;
    Label _bestScoreLabel;
    Label _toWinScoreLabel;
    Label _scenarioDescriptionLabel;
    Label _scenarioRulesLabel;
    ScoreToolTip _scoreToolTip;
    VisualElement _loadingScreen;
    VisualElement _inGamePanel;
    VisualElement _scenarioInfo;
    VisualElement _mainPanel;
    ProgressBar _progressBar;
    ListView _messagesListListView;
    const string k_MessagesListListView = "MessagesList__listView";
    const string k_listItemPath = "GameUI/MessagesListItem";
    const string k_hexInfoItemPath = "GameUI/HexInfoListItem";
    const string k_hexImage = "HexImage";
    const string k_hexNameLabel = "HexNameLabel";
    const string k_hexCostLabel = "HexCostLabel";
    const string k_hexValueLabel = "HexValueLabel";
    ScrollView _scenarioHexesScrollView;
    /// <summary>
    /// Holds one handle for every sprite load started by LoadHexItemAsync, failed loads included,
    /// so OnDestroy can release each of them.
    /// </summary>
    readonly List<AsyncOperationHandle<Sprite>> _spriteHandles = new List<AsyncOperationHandle<Sprite>>();
    public int MainPanelHeight
    {
        get
        {
            // Reads 0 until SetVisualElements has found the main panel; after that it is the
            // laid-out height, truncated to an int.
            return _mainPanel == null ? 0 : (int)_mainPanel.layout.height;
        }
    }

    /// <summary>
    /// Update only moves the bar while this lies in (0, 1], so the starting value of 0 leaves the
    /// bar still.
    /// </summary>
    float _progressBarFillTarget = 0f;

    public event Action PauseButtonClicked;

    public event Action SaveButtonClicked;

    public event Action QuitButtonClicked;

    public event Action StartGameClicked;

    /// <summary>
    /// Raised from OnGeometryChanged on every geometry change of the main panel, so handlers can
    /// run more than once.
    /// </summary>
    public event Action VisualElementsLoaded;
    /// <summary>
    /// Button callbacks are registered only after the awaited setup, hex cards included, has
    /// finished, so clicks made before then reach no handler.
    /// </summary>
    private async void OnEnable()
    {
        await SetVisualElements();
        RegisterButtonCallback();
    }

    private void OnDestroy()
    {
        // The hex card sprites are held until the screen goes.
        foreach (var spriteHandle in _spriteHandles)
            Addressables.Release(spriteHandle);
    }

    /// <summary>
    /// The UXML must contain each queried name; Q returns null for a missing element, and most
    /// results are used straight away.
    /// </summary>
    private async Task SetVisualElements()
    {
        //Set reference to UI objects
        VisualElement rootElement = GetComponent<UIDocument>().rootVisualElement;

        #region Setting Visual Elements (UXML)

        _popUpWindow = rootElement.Q<PopUpWindow>();
        _inGamePanel = rootElement.Q<VisualElement>(k_InGamePanel);
        _scenarioInfo = rootElement.Q<VisualElement>(k_ScenarioInfo);
        _mainPanel = _inGamePanel.Q<VisualElement>(k_MainPanel);
        // This geometry callback is the only place that raises VisualElementsLoaded.
        _mainPanel.RegisterCallback<GeometryChangedEvent>(OnGeometryChanged);

        //InGamePanel
        _pauseButton = _inGamePanel.Q<Button>(k_PauseButton);
        _saveButton = _inGamePanel.Q<Button>(k_SaveButton);
        _quitButton = _inGamePanel.Q<Button>(k_QuitButton);
        _logButton = _inGamePanel.Q<Button>(k_LogButton);
        _infoButton = _inGamePanel.Q<Button>(k_InfoButton);
        _scoresButton = _inGamePanel.Q<Button>(k_ScoresButton);
        _turnNumberLabel = _inGamePanel.Q<Label>(k_TurnNumberLabel);
        _playerScoreLabel = _inGamePanel.Q<Label>(k_PlayerScoreLabel);
        _bestScoreLabel = _inGamePanel.Q<Label>(k_BestScoreLabel);
        _toWinScoreLabel = _inGamePanel.Q<Label>(k_ToWinScoreLabel);

        //Top-level elements
        _scoreToolTip = rootElement.Q<ScoreToolTip>(k_ScoreToolTip);
        _loadingScreen = rootElement.Q<VisualElement>(k_LoadingScreen);
        _progressBar = _loadingScreen.Q<ProgressBar>(k_ProgressBar);

        //Initializing some values
        _scoresButton.AddManipulator(new TooltipManipulator(_scoreToolTip));
        _popUpText = GetComponent<PopUpText>();
        // Each enable starts on a visible loading screen with an empty bar, whatever state the
        // UXML left them in.
        _loadingScreen.style.display = DisplayStyle.Flex;
        _progressBar.value = 0;

        #endregion

        #region Messages List

        _messagesListListView = _inGamePanel.Q<ListView>(k_MessagesListListView);
        // The row template is loaded once here and reused by makeItem for every row the ListView
        // creates.
        var listItemAsset = Resources.Load<VisualTreeAsset>(k_listItemPath);

        _messagesListListView.makeItem = () => listItemAsset.Instantiate();
        // Row i shows entry i of the itemsSource set by UpdateMessagesList; an entry that is not a
        // string gives a null text through the as cast.
        _messagesListListView.bindItem = (ve, i) =>
        {
            Label messageLabel = ve.Q<Label>("Message");
            messageLabel.text = _messagesListListView.itemsSource[i] as string;
        };

        // The wheel event is stopped so parents do not scroll as well, and the inner ScrollView's
        // vertical offset is moved by the delta scaled by ScrollFactor.
        _messagesListListView.RegisterCallback<WheelEvent>((evt) =>
        {
            evt.StopPropagation();
            var scrollView = _messagesListListView.Q<ScrollView>();
            scrollView.scrollOffset = new Vector2(0, scrollView.scrollOffset.y + ScrollFactor * evt.delta.y);
        });
        #endregion

        #region Scenario Info

        // The scene name is the key for several lookups. For a scene named Nilo these are the
        // localization keys NiloDescription and NiloRules, the class LoadingScreenImageNilo and
        // the resource NiloHexItemsData.
        string escenario = SceneManager.GetActiveScene().name;
        _scenarioDescriptionLabel = _scenarioInfo.Q<Label>(k_ScenarioDescriptionLabel);
        _scenarioRulesLabel = _scenarioInfo.Q<Label>(k_ScenarioRulesLabel);
        _scenarioHexesScrollView = _scenarioInfo.Q<ScrollView>(k_ScenarioHexesScrollView);
        // Row direction with wrapping makes the hex cards flow across and then onto new lines
        // instead of stacking in one column.
        _scenarioHexesScrollView.contentContainer.style.flexDirection = FlexDirection.Row;
        _scenarioHexesScrollView.contentContainer.style.overflow = Overflow.Hidden;
        _scenarioHexesScrollView.contentContainer.style.flexWrap = Wrap.Wrap;

        _scenarioDescriptionLabel.text = LocalizationService.LocalizeUIString(escenario + "Description");
        _scenarioRulesLabel.text = LocalizationService.LocalizeUIString(escenario + "Rules");
        #endregion

        // Clearing first drops the classes from the UXML, so the loading screen carries only the
        // scenario-specific image class.
        _loadingScreen?.ClearClassList();
        _loadingScreen?.AddToClassList("LoadingScreenImage" + escenario);

        // The main panel gets its base class back, then one background: wood for Tuareg and Nilo,
        // paper for every other scene.
        _mainPanel?.ClearClassList();
        _mainPanel?.AddToClassList(k_MainPanel);
        if(escenario.Equals("Tuareg") || escenario.Equals("Nilo"))
        {
            _mainPanel?.AddToClassList("MainPanel-background-wood");
        }
        else
            _mainPanel?.AddToClassList("MainPanel-background-paper");

        // This is awaited last, so SetVisualElements, and with it OnEnable, completes only after
        // every hex card has been built.
        await LoadHexItemAsync(escenario);
    }

    private void OnGeometryChanged(GeometryChangedEvent evt)
    {
        VisualElementsLoaded?.Invoke();
    }

    /// <summary>
    /// With no resource for the scene, the scroll view is left unchanged. Each card's sprite is
    /// awaited in turn, so cards are built one after another in JSON order.
    /// </summary>
    private async Task LoadHexItemAsync(string escenario)
    {
        // Hacer Flex el ScenarioHexesScrollView
        //Set up scroll view
        TextAsset jsonFile = Resources.Load<TextAsset>(escenario + "HexItemsData");

        //Read list of hex items from file
        if (jsonFile != null)
        {
            // The JSON text must match HexItemsDataWrapper; each entry supplies spritePath, name,
            // value and cost to one card.
            var hexItemsDataWrapper = JsonUtility.FromJson<HexItemsDataWrapper>(jsonFile.text);
            //need unique items for each scrollview that need to be displayed
            _scenarioHexesScrollView.contentContainer.style.display = DisplayStyle.None;
            // Enabled again, the screen loads the cards anew in place of the ones it holds.
            _scenarioHexesScrollView.Clear();

            foreach (var hexItemData in hexItemsDataWrapper.hexItemsData)
            {
                //El path que nos manda el hexItemData es el de los sprites de unity, no el de los simbolos
                var hexItemAsset = Resources.Load<VisualTreeAsset>(k_hexInfoItemPath);
                // Every card is a fresh instance of the template, so no two entries share
                // elements.
                var hexItem = hexItemAsset.Instantiate();

                // The JSON path is relative, and prefixing the HexTerrain folder turns it into the
                // Addressables key.
                var spritePath = "Assets/HexTerrain/" + hexItemData.spritePath;
                var spriteHandle = Addressables.LoadAssetAsync<Sprite>(spritePath);
                // The handle is stored before the await so it is released in OnDestroy even if the
                // load fails.
                _spriteHandles.Add(spriteHandle);
                await spriteHandle.Task;
                   
                if (spriteHandle.Status == AsyncOperationStatus.Succeeded)
                {
                    var sprite = spriteHandle.Result;
                    // Use the sprite
                    hexItem.Q<VisualElement>(k_hexImage).style.backgroundImage = new StyleBackground(sprite);

                }
                else
                {
                    // On failure only a log line is written; the card keeps its template image and
                    // is still added with its labels.
                    Debug.Log("Failed to load sprite: " + spriteHandle.OperationException);
                }

                hexItem.Q<Label>(k_hexNameLabel).text = LocalizationService.LocalizeUIString(hexItemData.name);
                hexItem.Q<Label>(k_hexValueLabel).text = LocalizationService.LocalizeUIString("VALUE") + " " + hexItemData.value.ToString() ;
                // A cost of 0 shows the localized IMPASSABLE text instead of a number; a cost of 3
                // shows the localized COST word followed by 3.
                hexItem.Q<Label>(k_hexCostLabel).text = LocalizationService.LocalizeUIString("COST") + " " + (hexItemData.cost == 0 ? LocalizationService.LocalizeUIString("IMPASSABLE") : hexItemData.cost.ToString());

                _scenarioHexesScrollView.Add(hexItem);
            }
            _scenarioHexesScrollView.contentContainer.style.display = DisplayStyle.Flex;
        }
    }

    /// <summary>
    /// The null-conditional calls skip any button the UXML lacks; the scores button gets no click
    /// handler, only the tooltip manipulator added earlier.
    /// </summary>
    private void RegisterButtonCallback()
    {
        _pauseButton?.RegisterCallback<ClickEvent>(PauseButtonCommand);
        _saveButton?.RegisterCallback<ClickEvent>(SaveButtonCommand);
        _quitButton?.RegisterCallback<ClickEvent>(ExitButtonCommand);
        _logButton?.RegisterCallback<ClickEvent>(ToggleMessagesListDisplay);
        _infoButton?.RegisterCallback<ClickEvent>(ToggleScenarioInfoDisplay);
    }

    private void ToggleScenarioInfoDisplay(ClickEvent evt)
    {
        // Only the inline style is compared, so a panel shown by its stylesheet alone does not
        // read as Flex, and the first click shows it rather than hiding it.
        if (_scenarioInfo.style.display == DisplayStyle.Flex)
            _scenarioInfo.style.display = DisplayStyle.None;
        else
            _scenarioInfo.style.display = DisplayStyle.Flex;
    }

    private void ToggleMessagesListDisplay(ClickEvent evt)
    {
        if (_messagesListListView.style.display == DisplayStyle.Flex)
            _messagesListListView.style.display = DisplayStyle.None;
        else
            _messagesListListView.style.display = DisplayStyle.Flex;
    }

    private void ExitButtonCommand(ClickEvent evt)
    {
        // Propagation stops here so the click does not reach parent elements; the action itself
        // belongs to whoever handles the event.
        evt.StopPropagation();
        QuitButtonClicked?.Invoke();
    }

    private void SaveButtonCommand(ClickEvent evt)
    {
        evt.StopPropagation();
        SaveButtonClicked?.Invoke();
    }

    private void PauseButtonCommand(ClickEvent evt)
    {
        evt.StopPropagation();
        PauseButtonClicked?.Invoke();
    }

    private void ShowPauseScreen(ClickEvent evt)
    {
        evt.StopPropagation();
        _popUpWindow.ClearConfirmedEvents();
        _popUpWindow.ClearCancelledEvents();
        _popUpWindow.Confirmed += () => _popUpWindow.Hide();
        _popUpWindow.Cancelled += () => _popUpWindow.Hide();
        _popUpWindow.Show();
    }

    /// <summary>
    /// Display a simple message with or without a button. Optionally takes a callback action for when the message is clicked.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="persistent"></param>
    /// <param name="clickAction"></param>
    public void ShowPopUpText(string text, StyleColor? color = null, bool persistent = false, Action clickAction = null)
    {
        // When no color is given, the message is shown in black.
        if(color == null)
            _popUpText.ShowMessage(text,Color.black, persistent, clickAction);
        else
            _popUpText.ShowMessage(text, color.Value, persistent, clickAction);
    }

    public void ClearPersistentMessages()
    {
        _popUpText.ClearPersistentMessages();
    }

    public void ClearAllMessages()
    {
        _popUpText.ClearAllMessages();
    }

    public void ShowModalMessage(string text)
    {
    }
    /// <summary>
    /// Handlers are cleared first so callbacks from earlier calls do not fire again. Hide is
    /// subscribed before the caller's action, so each button closes the window and then runs that
    /// action. A button without an action is hidden, so a call with neither action shows a window
    /// that only HidePopUpWindow can close.
    /// </summary>
    public void ShowPopUpWindow(string text, Action cancelAction = null, Action confirmedAction = null)
    {       
        _popUpWindow.ClearConfirmedEvents();
        _popUpWindow.ClearCancelledEvents();
        _popUpWindow.Confirmed += () => _popUpWindow.Hide();
        _popUpWindow.Cancelled += () => _popUpWindow.Hide();

        _popUpWindow.SetText(text);

        if (cancelAction != null)
        {
            _popUpWindow.cancelButton.style.display = DisplayStyle.Flex;
            _popUpWindow.Cancelled += cancelAction;

        }
        else
        {
            _popUpWindow.cancelButton.style.display = DisplayStyle.None;            
        }

        if (confirmedAction != null)
        {
            _popUpWindow.confirmButton.style.display = DisplayStyle.Flex;
            _popUpWindow.Confirmed += confirmedAction;

        }
        else
        {
            _popUpWindow.confirmButton.style.display = DisplayStyle.None;
        }

        _popUpWindow.Show();
    }

    public void HidePopUpWindow()
    {
        _popUpWindow.Hide();
    }

    public void UpdateTurnLabel(string turn)
    {
        // A null turn clears the label instead of leaving the old text.
        _turnNumberLabel.text = turn ?? "";
    }
    /// <summary>
    /// Updates the scores in tooltip and the scoreboard in game screen
    /// </summary>
    /// <param name="jugadores"></param>
    /// <param name="miJugador"></param>
    /// <param name="puntosTotales"></param>
    /// <param name="puntosParaGanar"></param>
    /// <returns>void</returns>
    public void UpdateScores(List<Jugador> jugadores, int miJugador, int puntosTotales, int puntosParaGanar, Scenario escenario)
    {        
        _scoreToolTip.UpdateScores(jugadores, escenario);
        // The leader is picked by highest puntosJugador through GameUtilities.MaxBy. miJugador is
        // used as an index into jugadores, so it must be within the list.
        var jugadorMaxPuntos = GameUtilities.MaxBy(jugadores, x => x.puntosJugador);
        
        string miJugadorColor = GameUtilities.GetHTMLStringColorForPlayer(jugadores[miJugador].colorJugador, escenario);
        string maxPuntosColor = GameUtilities.GetHTMLStringColorForPlayer(jugadorMaxPuntos.colorJugador, escenario);

        // The label text is wrapped in a rich-text color tag using the player's HTML color string,
        // and the label's own style color is set to the same player color.
        _playerScoreLabel.text = $"<color=#{miJugadorColor}>{LocalizationService.LocalizeUIString("Player")}: {jugadores[miJugador].puntosJugador}</color>";
        _playerScoreLabel.style.color = new StyleColor(GameUtilities.GetColorForPlayer(jugadores[miJugador].colorJugador, escenario));
        _bestScoreLabel.text = $"<color=#{maxPuntosColor}>{LocalizationService.LocalizeUIString("Best")}: {jugadorMaxPuntos.puntosJugador}</color>";
        _bestScoreLabel.style.color = new StyleColor(GameUtilities.GetColorForPlayer(jugadorMaxPuntos.colorJugador, escenario));
        _toWinScoreLabel.text = $"{LocalizationService.LocalizeUIString("ToWin")}: {puntosParaGanar}";


    }
    internal void UpdateMessagesList(List<string> messages)
    {
        _messagesListListView.itemsSource = messages;
        // RefreshItems rebinds the visible rows, so the new or changed list contents show up
        // without rebuilding the view.
        _messagesListListView.RefreshItems();
    }

    internal void UpdateLoadingProgress(float loadingProgress)
    {
        // Only the target changes here; Update moves the bar toward it over the following frames.
        _progressBarFillTarget = loadingProgress;

        // The comparison is exact: a value such as 0.999 never offers the click to continue.
        if(loadingProgress == 1)
        {
            _progressBar.title = LocalizationService.LocalizeUIString("CLICKTOCONTINUE");
            _progressBar.RegisterCallback<ClickEvent>(OnFullBarClick);
            
        }
    }

    private void OnFullBarClick(ClickEvent evt)
    {
        // Unregistering makes the switch to the game happen once, so later clicks on the bar do
        // nothing.
        _progressBar.UnregisterCallback<ClickEvent>(OnFullBarClick);
        _loadingScreen.style.display = DisplayStyle.None;
        _scenarioInfo.style.display = DisplayStyle.None;
        _inGamePanel.style.display = DisplayStyle.Flex;
        StartGameClicked?.Invoke();
    }

    private void Update()
    {
        if (_progressBarFillTarget > 0 && _progressBarFillTarget <= 1)
        {
            if (_progressBarFillTarget > 0 && _progressBarFillTarget != _progressBar.value)
            {
                // The bar moves at most 10 units per second toward a target in (0, 1]. At 60
                // frames per second a step is about 0.167, so going from 0 to 0.5 takes three
                // frames.
                _progressBar.value = Mathf.MoveTowards(_progressBar.value, _progressBarFillTarget, 10f * Time.deltaTime);
            }
        }
    }
}
