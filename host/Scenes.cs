using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes of the build, in build index order, each built in code from the classes its scene file held.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        if (SceneManager.sceneCountInBuildSettings > 0)
            return;
        SceneManager.AddScene("Boot", Boot);
        SceneManager.AddScene("Main Menu", MainMenu);
    }

    static void Boot()
    {
        new GameObject("Managers").AddComponent<SettingsManager>();
        new GameObject("LoadMainMenu").AddComponent<LoadMainMenu>();
    }
}
