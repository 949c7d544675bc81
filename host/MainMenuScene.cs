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
        var settingsScreen = ui.AddComponent<SettingsScreen>();
        ui.AddComponent<SettingsScreenController>()._settingsScreen = settingsScreen;
        MainMenuSaves(ui, newGameScreen, settingsScreen);
    }

    /// <summary>
    /// The parts that need the saved games and the multiplayer screen (MainMenuSaves.cs, built once SaveData.cs and
    /// MultiplayerScreen.cs are): the Load Game screen, the New Game controller and the MainMenuScreensManager.
    /// </summary>
    static partial void MainMenuSaves(GameObject ui, NewGameScreen newGameScreen, SettingsScreen settingsScreen);
}
