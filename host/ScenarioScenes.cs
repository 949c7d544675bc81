using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

/// <summary>
/// The six scenario scenes: a Grid with its TilemapTierra, Gestor and the scenario's map on one object, and the main
/// camera with Camara, and the UI object: the game view's UIDocument, GameScreen, PopUpText, UIDocumentLocalization and GameScreenController.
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

        var ui = new GameObject("UI");
        var document = ui.AddComponent<UIDocument>();
        document.visualTreeAsset = Resources.Load<VisualTreeAsset>("GameUI/GameScreen");
        var gameScreen = ui.AddComponent<GameScreen>();
        var popUpText = ui.AddComponent<PopUpText>();
        ui.AddComponent<UIDocumentLocalization>();
        var controller = ui.AddComponent<GameScreenController>();
        controller._gameScreen = gameScreen;
        controller._gestor = gestor;
        Serialize(popUpText, "_gameScreenController", controller);
        Serialize(popUpText, "_Document", document);
    }
}
