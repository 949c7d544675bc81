using System.Reflection;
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

    /// <summary>Sets a serialized field as the editor does, a private one too.</summary>
    static void Serialize(Component component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
}
