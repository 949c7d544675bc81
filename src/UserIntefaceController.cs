using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves the player between the menus and the game scenes.
/// </summary>
public class UserIntefaceController : MonoBehaviour
{
    /// <summary>
    /// Goes on with SavedGame.current: its scenario names the scene, and the scene's Gestor takes
    /// the game from the save.
    /// </summary>
    public void TransitionToScene()
    {
        SceneManager.LoadScene(SavedGame.current.Escenario);
    }
}
