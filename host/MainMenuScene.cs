using UnityEngine;
using UnityEngine.UIElements;

public static partial class Scenes
{
    /// <summary>
    /// One object holds the main menu document, its modal screens and their controllers.
    /// </summary>
    static void MainMenu()
    {
        var ui = new GameObject("MainMenu");
        ui.AddComponent<UIDocument>().visualTreeAsset = Resources.Load<VisualTreeAsset>("GameUI/MainMenu");

        var newGameScreen = ui.AddComponent<NewGameScreen>();
        var newGameController = ui.AddComponent<NewGameScreenController>();
        newGameController._newGameScreen = newGameScreen;
        newGameController._mapCreationInfo = MapCreationInfo;

        var settingsScreen = ui.AddComponent<SettingsScreen>();
        ui.AddComponent<SettingsScreenController>()._settingsScreen = settingsScreen;

        var loadGameScreen = ui.AddComponent<LoadGameScreen>();
        var loadGameController = ui.AddComponent<LoadGameScreenController>();
        loadGameController._loadGameScreen = loadGameScreen;
        loadGameController._userInterfaceController = ui.AddComponent<UserIntefaceController>();

        // Multiplayer goes here: MultiplayerScreen and its controller on `ui`, the screen also into the manager's
        // m_MultiplayerScreen, and the `MultiplayerManager` object (MultiplayerManager, LobbyManager, NetworkManager
        // with UnityTransport), kept across scenes.

        var screens = ui.AddComponent<MainMenuScreensManager>();
        Serialize(screens, "m_NewGameScreen", newGameScreen);
        Serialize(screens, "m_SettingsScreen", settingsScreen);
        Serialize(screens, "m_LoadGameScreen", loadGameScreen);
    }
}
