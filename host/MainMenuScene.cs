/*
 * Builds the main menu scene at run time from components rather than from a scene file. The menu's
 * UIDocument, its four screens and the controllers are all on one object, and each controller gets
 * its screen through a plain field. The screens manager is added last, once every screen exists,
 * and gets its private fields set through reflection. A second object carries the multiplayer,
 * lobby, network and transport components.
 */
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UIElements;

public static partial class Scenes
{
    /// <summary>
    /// One object holds the main menu document, its modal screens and their controllers; another the online managers.
    /// </summary>
    static void MainMenu()
    {
        var ui = new GameObject("MainMenu");
        // The visual tree is loaded from Resources at GameUI/MainMenu and set before any screen
        // component is added to the same object.
        ui.AddComponent<UIDocument>().visualTreeAsset = Resources.Load<VisualTreeAsset>("GameUI/MainMenu");

        var newGameScreen = ui.AddComponent<NewGameScreen>();
        var newGameController = ui.AddComponent<NewGameScreenController>();
        newGameController._newGameScreen = newGameScreen;
        // This is the single shared MapCreationInfo instance that each scenario's Gestor also
        // receives, so settings chosen here are what the game scene reads.
        newGameController._mapCreationInfo = MapCreationInfo;

        var settingsScreen = ui.AddComponent<SettingsScreen>();
        ui.AddComponent<SettingsScreenController>()._settingsScreen = settingsScreen;

        var loadGameScreen = ui.AddComponent<LoadGameScreen>();
        var loadGameController = ui.AddComponent<LoadGameScreenController>();
        loadGameController._loadGameScreen = loadGameScreen;
        // A new UserIntefaceController is added here for the load controller alone; no other
        // component in this scene gets it.
        loadGameController._userInterfaceController = ui.AddComponent<UserIntefaceController>();

        var multiplayerScreen = ui.AddComponent<MultiplayerScreen>();
        // MultiplayerManager keeps this object (and so the lobby and the network session) across scenes.
        var multiplayer = new GameObject("MultiplayerManager");
        multiplayer.AddComponent<MultiplayerManager>();
        multiplayer.AddComponent<LobbyManager>();
        multiplayer.AddComponent<NetworkManager>();
        multiplayer.AddComponent<UnityTransport>();

        // Serialize finds each field by exact name, private included, so if a name no longer
        // matches, GetField returns null and the scene build throws.
        var screens = ui.AddComponent<MainMenuScreensManager>();
        Serialize(screens, "m_NewGameScreen", newGameScreen);
        Serialize(screens, "m_SettingsScreen", settingsScreen);
        Serialize(screens, "m_LoadGameScreen", loadGameScreen);
        Serialize(screens, "m_MultiplayerScreen", multiplayerScreen);
    }
}
