/*
 * Wires the main menu's UI Toolkit buttons to the modal screens, showing one screen and hiding the
 * others on each click. On enable it looks up each button by name in the UIDocument root,
 * registers a click callback that opens the matching screen, then collects the assigned screens
 * into a list. Showing a screen walks that list, calling ShowScreen on the requested one and
 * HideScreen on every other. The Continue button bypasses the modals and asks the
 * UserIntefaceController on the same object to change scene.
 */
using System.Collections.Generic;
using Unity.Services.Authentication;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// This class is the main component of the Main Menu scene. 
/// It coordinates the two layers of user interface screens: the modal menu screens and the Title Menu screen.
/// </summary>

[RequireComponent(typeof(UIDocument))]
public class MainMenuScreensManager : MonoBehaviour
{
    [Header("Modal Menu Screens")]
    [Tooltip("Only one modal interface can appear on-screen at a time.")]
    [SerializeField] private NewGameScreen m_NewGameScreen;
    [SerializeField] private SettingsScreen m_SettingsScreen;
    [SerializeField] private LoadGameScreen m_LoadGameScreen;
    [SerializeField] private MultiplayerScreen m_MultiplayerScreen;

    private VisualElement _createGameButton;
    private VisualElement _settingsButton;
    private VisualElement _continueButton;
    private VisualElement _loadGameButton;
    private VisualElement _multiplayerButton;

    private UIDocument m_MainMenuDocument;
    public UIDocument MainMenuDocument => m_MainMenuDocument;

    /// <summary>
    /// Filled by SetupModalScreens with only the assigned screens; ShowModalScreen acts on nothing
    /// outside this list.
    /// </summary>
    private List<MenuScreen> m_AllModalScreens = new List<MenuScreen>();

    private void OnEnable()
    {
        m_MainMenuDocument = GetComponent<UIDocument>();

        // Q yields null when no element has the name, and each result is used at once, so every
        // named button must exist in the document.
        _createGameButton = m_MainMenuDocument.rootVisualElement.Q<VisualElement>("NewGameButton");
        _createGameButton.RegisterCallback<ClickEvent>(ev => ShowModalScreen(m_NewGameScreen));

        _settingsButton = m_MainMenuDocument.rootVisualElement.Q<VisualElement>("SettingsButton");
        _settingsButton.RegisterCallback<ClickEvent>(ev => ShowModalScreen(m_SettingsScreen));


        _loadGameButton = m_MainMenuDocument.rootVisualElement.Q<VisualElement>("LoadGameButton");
        _loadGameButton.RegisterCallback<ClickEvent>(ev => ShowModalScreen(m_LoadGameScreen));

        _multiplayerButton = m_MainMenuDocument.rootVisualElement.Q<VisualElement>("MultiplayerButton");
        _multiplayerButton.RegisterCallback<ClickEvent>(ev => ShowModalScreen(m_MultiplayerScreen));

        _continueButton = m_MainMenuDocument.rootVisualElement.Q<VisualElement>("ContinueButton");
        _continueButton.RegisterCallback<ClickEvent>(ev =>
        {
            GetComponent<UserIntefaceController>().TransitionToScene();
        });
        // Read once per OnEnable, so Continue reflects whether SavedGame.current existed at that
        // moment.
        _continueButton.SetEnabled(SavedGame.current != null);

        SetupModalScreens();

    }


    private void Awake()
    {
    }

    private void SetupModalScreens() 
    {
        if (m_NewGameScreen != null) m_AllModalScreens.Add(m_NewGameScreen);
        if (m_SettingsScreen != null) m_AllModalScreens.Add(m_SettingsScreen);
        if (m_LoadGameScreen != null) m_AllModalScreens.Add(m_LoadGameScreen);
        if(m_MultiplayerScreen != null) m_AllModalScreens.Add(m_MultiplayerScreen);
    }
    private void ShowModalScreen(MenuScreen modalScreen)
    {
        foreach (var screen in m_AllModalScreens)
        {
            if (screen == modalScreen) screen?.ShowScreen();
            else screen?.HideScreen();
        }
    }

    public void ShowNewGameScreen()
    {
        ShowModalScreen(m_NewGameScreen);
    }
}
