/*
 * Turns Load Game screen events into save-game actions: clicking an entry remembers and shows it,
 * delete removes a save and refreshes the list, and load makes the remembered save current before
 * changing scene.
 */
using UnityEngine;

/// <summary>
/// Coordinates UI events for the Load Game screen.
/// </summary>
public class LoadGameScreenController : MonoBehaviour
{
    public LoadGameScreen _loadGameScreen;
    public UserIntefaceController _userInterfaceController;

    /// <summary>
    /// Last entry passed to ItemClicked; used by the delete check and by the load handler.
    /// </summary>
    private SavedGame _selectedSaveGame;


    private void OnEnable()
    {
        // Falls back to a LoadGameScreen on the same GameObject; with neither, nothing is
        // subscribed.
        if (!_loadGameScreen) _loadGameScreen = GetComponent<LoadGameScreen>();
        if (_loadGameScreen)
        {
            _loadGameScreen.ItemClicked += OnLoadGameScreen_ItemClicked;
            _loadGameScreen.DeleteClicked += OnLoadGameScreen_DeleteClicked;
            _loadGameScreen.LoadClicked += OnLoadGameScreen_LoadClicked;
        }
    }

    private void OnDisable()
    {
        if (_loadGameScreen)
        {
            _loadGameScreen.ItemClicked -= OnLoadGameScreen_ItemClicked;
            _loadGameScreen.DeleteClicked -= OnLoadGameScreen_DeleteClicked;
            _loadGameScreen.LoadClicked -= OnLoadGameScreen_LoadClicked;
        }
    }

    private void OnLoadGameScreen_DeleteClicked(SavedGame obj)
    {
        // The details panel is cleared only when the deleted save is the one shown, before
        // deletion and list reload.
        if (obj == _selectedSaveGame) _loadGameScreen.ResetSelectedGameInfo();
        SaveGamesManager.Delete(obj);
        _loadGameScreen.ReloadSavedGamesList();
    }

    private void OnLoadGameScreen_ItemClicked(SavedGame obj)
    {
        _selectedSaveGame = obj;       //Save data from selected game.
        _loadGameScreen.SetSelectedGameInfo(_selectedSaveGame);
    }

    private void OnLoadGameScreen_LoadClicked()
    {
        SavedGame.current = _selectedSaveGame; //Update current game with the selected game
        _userInterfaceController.TransitionToScene(); //Go to corresponding game level
    }

}
