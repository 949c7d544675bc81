using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

/// <summary>
/// The scenes of the build, in build index order, each built in code from the classes its scene file held,
/// and the blank placeholder prefabs of the Resources folders the game loads.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        if (SceneManager.sceneCountInBuildSettings > 0)
            return;
        SceneManager.AddScene("Boot", Boot);
        SceneManager.AddScene("Main Menu", MainMenu);
        RegisterScenarios();
        SceneManager.AddScene("MapaTest", MapaTestScene);
        SceneManager.AddScene("GestorTilesTest", GestorTilesTestScene);
        RegisterPrefabs();
    }

    static void Boot()
    {
        new GameObject("Managers").AddComponent<SettingsManager>();
        new GameObject("LoadMainMenu").AddComponent<LoadMainMenu>();
    }

    /// <summary>Sets a serialized field as the editor does, a private one too.</summary>
    static void Serialize(Component component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);

    static void RegisterPrefabs()
    {
        Resources.AddFolder("Unidades", name => name == "Carro" || name == "Mula"
            ? new GameObject(name, typeof(SpriteRenderer), typeof(Animator), typeof(UnidadTest))
            : new GameObject(name, typeof(SpriteRenderer), typeof(Animator), typeof(Unidad)) { tag = "Unidades" });
        Resources.AddFolder("Seleccion", name => new GameObject(name, typeof(SpriteRenderer)));
        Resources.AddFolder("Estandartes", name => new GameObject(name, typeof(SpriteRenderer), typeof(Animator)) { tag = "Elementos" });
        Resources.AddFolder("Menhires", name => new GameObject(name, typeof(SpriteRenderer)) { tag = "Elementos" });
        Resources.AddFolder("Caminos", name => new GameObject(name, typeof(SpriteRenderer)));
    }

    /// <summary>A Grid with a child Tilemap of each name.</summary>
    static Grid Grid(params string[] tilemaps)
    {
        var grid = new GameObject("Grid").AddComponent<Grid>();
        foreach (var name in tilemaps)
            new GameObject(name, typeof(Tilemap)).transform.SetParent(grid.transform);
        return grid;
    }

    static Camera MainCamera()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }

    /// <summary>Fills each Tile field left empty with a blank Tile named like the field, as the editor's assignments would.</summary>
    public static T WithTiles<T>(T component) where T : Component
    {
        for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(f => typeof(TileBase).IsAssignableFrom(f.FieldType) && f.GetValue(component) == null))
            {
                var tile = ScriptableObject.CreateInstance<Tile>();
                tile.name = field.Name;
                field.SetValue(component, tile);
            }
        return component;
    }
}
