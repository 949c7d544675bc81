using UnityEngine;

public static partial class Scenes
{
    static partial void MainMenuSaves(GameObject ui, NewGameScreen newGameScreen, SettingsScreen settingsScreen)
    {
        var newGameController = ui.AddComponent<NewGameScreenController>();
        newGameController._newGameScreen = newGameScreen;
        newGameController._mapCreationInfo = MapCreationInfo;

        var loadGameScreen = ui.AddComponent<LoadGameScreen>();
        var loadGameController = ui.AddComponent<LoadGameScreenController>();
        loadGameController._loadGameScreen = loadGameScreen;
        loadGameController._userInterfaceController = ui.AddComponent<UserIntefaceController>();

        // Multiplayer goes here: MultiplayerScreen and its controller on `ui` (and into the manager's
        // m_MultiplayerScreen), and the `MultiplayerManager` object (MultiplayerManager, LobbyManager,
        // NetworkManager with UnityTransport), kept across scenes.

        var screens = ui.AddComponent<MainMenuScreensManager>();
        Serialize(screens, "m_NewGameScreen", newGameScreen);
        Serialize(screens, "m_SettingsScreen", settingsScreen);
        Serialize(screens, "m_LoadGameScreen", loadGameScreen);
    }
}
