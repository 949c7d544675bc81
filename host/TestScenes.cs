using UnityEngine;

/// <summary>
/// The map and tile test scenes of the first commit.
/// </summary>
public static partial class Scenes
{
    static void MapaTestScene()
    {
        MainCamera();
        var grid = Grid("TilemapMar", "TilemapTierra", "TilemapRio");
        WithTiles(new GameObject("MapaTest").AddComponent<MapaTest>()).grid = grid;
    }

    static void GestorTilesTestScene()
    {
        MainCamera();
        var grid = Grid("Tilemap");
        WithTiles(new GameObject("GestorTilesTest").AddComponent<GestorTilesTest>()).grid = grid;
    }
}
