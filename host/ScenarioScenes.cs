using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The six scenario scenes: a Grid with its TilemapTierra, Gestor and the scenario's map on one object, and the main
/// camera with Camara.
/// </summary>
public static partial class Scenes
{
    static void RegisterScenarios()
    {
        SceneManager.AddScene("Tuareg", Scenario<MapaTuareg>);
        SceneManager.AddScene("Nilo", Scenario<MapaNilo>);
        SceneManager.AddScene("Feudal", Scenario<MapaFeudal>);
        SceneManager.AddScene("Maya", Scenario<MapaMaya>);
        SceneManager.AddScene("Vikingo", Scenario<MapaVikingo>);
        SceneManager.AddScene("Hielo", Scenario<MapaHielo>);
    }

    static void Scenario<TMapa>() where TMapa : Mapa
    {
        MainCamera().gameObject.AddComponent<Camara>();
        var grid = Grid("TilemapTierra");
        var gestorObject = new GameObject("Gestor");
        WithTiles(gestorObject.AddComponent<TMapa>()).grid = grid;
        var gestor = gestorObject.AddComponent<Gestor>();
        gestor.grid = grid;
        gestor._mapCreationInfo = MapCreationInfo;
    }
}
