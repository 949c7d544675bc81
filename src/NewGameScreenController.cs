using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// Coordinates UI events for the New Game screen.
/// </summary>
public class NewGameScreenController : MonoBehaviour
{
    public NewGameScreen _newGameScreen;
    public MapCreationInfo _mapCreationInfo;
    private void OnEnable()
    {
        if (!_newGameScreen) _newGameScreen = GetComponent<NewGameScreen>();
        if (_newGameScreen)
        {
            _newGameScreen.GenerateClicked += OnNewGameScreen_GenerateClicked;
            _newGameScreen.DifficultyChanged += OnNewGameScreen_DifficultyChanged;
        }


    }

    private void OnDisable()
    {
        if (_newGameScreen)
        {
            _newGameScreen.GenerateClicked -= OnNewGameScreen_GenerateClicked;
            _newGameScreen.DifficultyChanged -= OnNewGameScreen_DifficultyChanged;

        }
    }



    private void OnNewGameScreen_GenerateClicked(MapCreationInfo value)
    {
        // Settings, the difficulty chosen here included, are applied and saved and the current game
        // cleared before the scenario scene is loaded.
        SettingsManager.Instance.ApplyAndSaveChanges();
        SaveGamesManager.ClearCurrentGame();

        // Only Scenario and Players are copied into the assigned _mapCreationInfo. Its other
        // fields keep their values.
        _mapCreationInfo.Scenario = value.Scenario;
        _mapCreationInfo.Players = value.Players;
        // The scene is picked by the scenario's ToString(), so every scenario value must match a
        // scene name in the build.
        SceneManager.LoadScene(_mapCreationInfo.Scenario.ToString());
    }

    /// <summary>
    /// Performs any actions required when the difficulty selection has changed.
    /// </summary>
    /// <param name="obj">The new difficulty value.</param>
    private void OnNewGameScreen_DifficultyChanged(NivelDificultad obj)
    {
        SettingsManager.Instance.SetDifficultyLevel(obj);

    }



}
