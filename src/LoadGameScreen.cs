/*
 * Shows a list of saved games and raises events so another component can select, delete or load
 * one. SetVisualElements looks up the UI elements and sets up how list rows are created and bound.
 * Start then fills the list asynchronously from SaveGamesManager once its load reports success.
 * Choosing a row raises ItemClicked and enables the load button; SetSelectedGameInfo fills and
 * reveals the details panel, and ResetSelectedGameInfo clears the selection and hides the panel
 * again. Each delete button finds its saved game through the index label written when its row was
 * bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;

public class LoadGameScreen : MenuScreen
{
    //UI Elements
    const string k_LoadButton = "Load__button";
    const string k_CloseButton = "Close__button";
    //DataListView
    const string k_listItemPath = "GameUI/LoadedGameListItem";
    //Option Panel
    const string k_PlayerNumberField = "PlayerNumber__IntegerField";
    const string k_SaveNameLabel = "SaveName__label";
    const string k_ScenarioLabel = "Scenario__label";
    const string k_SaveTimeLabel = "SaveTime__label";
    const string k_TurnField = "Turn__IntegerField";
    const string k_OptionsPanelColumnOne = "OptionsPanelColumnOne";

    //UI ELEMENTS
    Button _loadButton;
    Button _closeButton;
    ListView _loadedGamesList;
    VisualElement _optionsPanelColumnOne;
    Label _saveNameLabel;
    Label _scenarioLabel;
    Label _saveTimeLabel;
    IntegerField _turnIntegerField;
    IntegerField _playerNumberIntegerField;


    public event Action LoadClicked;
    public event Action<SavedGame> ItemClicked;
    public event Action<SavedGame> DeleteClicked;



    void Start()
    {
        LoadSavedGamesAsync();
    }

    /// <summary>
    /// Declared async void, so no caller awaits it; if the load task returns false, the list source
    /// is left unset.
    /// </summary>
    private async void LoadSavedGamesAsync() {
        Task<bool> loadSavedGamesTask = SaveGamesManager.LoadAllGamesAsync();
        await loadSavedGamesTask;
        
        if (loadSavedGamesTask.Result) {
            // ToList makes a separate snapshot of the values, so later changes appear only after
            // ReloadSavedGamesList rebuilds it.
            _loadedGamesList.itemsSource = SaveGamesManager.savedGames.Values.ToList();
        }
        
    }


    protected override void SetVisualElements()
    {
        base.SetVisualElements();

        _loadButton = m_Screen.Q<Button>(k_LoadButton);
        
        _closeButton = m_Screen.Q<Button>(k_CloseButton);

        _loadedGamesList = m_Screen.Q<ListView>();

        var listItemAsset = Resources.Load<VisualTreeAsset>(k_listItemPath);

        // Each row is a fresh instance of the item template loaded from Resources.
        _loadedGamesList.makeItem = () => listItemAsset.Instantiate();
        _loadedGamesList.bindItem = (ve, i) =>
        {
            var name = ve.Q<Label>("SaveName");
            var scenario = ve.Q<Label>("Scenario");
            var index = ve.Q<Label>("Index");
            var date = ve.Q<Label>("Date");
            var deleteButton = ve.Q<Button>();

            var savedGameItem = _loadedGamesList.itemsSource[i] as SavedGame;

            // The row's position in itemsSource is stored as text so DeleteButton_onClick can read
            // it back and locate the matching saved game.
            index.text = i.ToString();
            name.text = savedGameItem.saveGameName;
            scenario.text = savedGameItem.Escenario;
            date.text = savedGameItem.SaveTime.ToString();

            deleteButton.RegisterCallback<ClickEvent>(DeleteButton_onClick);
        };
        
        _optionsPanelColumnOne = m_Screen.Q<VisualElement>(k_OptionsPanelColumnOne);
        // The details panel stays hidden until SetSelectedGameInfo makes it visible.
        _optionsPanelColumnOne.style.visibility = Visibility.Hidden;
        _saveNameLabel = _optionsPanelColumnOne.Q<Label>(k_SaveNameLabel);
        _scenarioLabel = _optionsPanelColumnOne.Q<Label>(k_ScenarioLabel);
        _playerNumberIntegerField = _optionsPanelColumnOne.Q<IntegerField>(k_PlayerNumberField);
        _turnIntegerField = _optionsPanelColumnOne.Q<IntegerField>(k_TurnField);
        _saveTimeLabel = _optionsPanelColumnOne.Q<Label>(k_SaveTimeLabel);

        _loadedGamesList.itemsChosen += OnLoadedGamesList_selectionChanged;
    }

    protected override void OnShow()
    {
        ResetSelectedGameInfo();
    }

    void OnLoadedGamesList_selectionChanged(IEnumerable<object> obj)
        {
            // Only the first chosen item is used; the load button stays disabled if it is not a
            // SavedGame.
            var selectedSavedGame  = obj.First() as SavedGame;
            if(selectedSavedGame != null) {
                ItemClicked?.Invoke(selectedSavedGame);
                _loadButton.SetEnabled(true);
            } 
        }

    private void DeleteButton_onClick(ClickEvent evt){
        
        Debug.Log(evt.target);
        // The clicked button's parent is taken to be the row that holds the Index label.
        var item = (evt.target as Button)?.parent;
        
        if(item != null) {
            
            int index = -1;
            // The parsed position indexes savedGames.Values, which lines up with the rows because
            // itemsSource was built from those same values in the same order.
            int.TryParse(item.Q<Label>("Index").text, out index);
            if(index >= 0) {
               
                DeleteClicked?.Invoke(SaveGamesManager.savedGames.Values[index]);
            }
        }

        
    }

    void OnLoadButton(ClickEvent evt)
    {
        LoadClicked?.Invoke();
    }

    protected override void RegisterButtonCallbacks()
    {
        // The null-conditional calls skip any button that was not found in the layout.
        _loadButton?.RegisterCallback<ClickEvent>(OnLoadButton);
        _closeButton?.RegisterCallback<ClickEvent>(OnCloseButton);
    }

    internal void SetSelectedGameInfo(SavedGame selectedSaveGame)
    {
        // The player count shown is the length of the jugadores array.
        _playerNumberIntegerField.value = selectedSaveGame.jugadores.Length;
        _saveNameLabel.text = selectedSaveGame.saveGameName;
        _scenarioLabel.text = selectedSaveGame.Escenario;
        _turnIntegerField.value = selectedSaveGame.Turno;
        _saveTimeLabel.text = selectedSaveGame.SaveTime.ToString();
        _optionsPanelColumnOne.style.visibility = Visibility.Visible;
        
    }

    public void ResetSelectedGameInfo()
    {
        // Clearing the selection and disabling the load button means a row must be chosen again
        // before the button can raise LoadClicked.
        _loadedGamesList.ClearSelection();
        _optionsPanelColumnOne.style.visibility = Visibility.Hidden;
        _loadButton.SetEnabled(false);
    }

    public void ReloadSavedGamesList()
    {
        _loadedGamesList.itemsSource = SaveGamesManager.savedGames.Values.ToList();
        // Rebinding the rows rewrites every index label, so positions stay aligned with
        // savedGames.Values after a deletion.
        _loadedGamesList.RefreshItems();
    }
}
