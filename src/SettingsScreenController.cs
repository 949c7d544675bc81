/*
 * Forwards each change made on the Settings screen to the SettingsManager singleton. Language,
 * resolution, full-screen, persistent pop-up and difficulty changes are passed straight through.
 * Apply asks the manager to apply and save them, and Revert takes the values ResetChanges returns
 * and writes them back into the screen. Handlers are attached in OnEnable and detached in
 * OnDisable, so re-enabling does not attach them twice.
 */
using UnityEngine;
using UnityEngine.Localization.Settings;

/// <summary>
/// Coordinates UI events for the Settings screen.
/// </summary>
public class SettingsScreenController : MonoBehaviour
{
    public SettingsScreen _settingsScreen;
    private void OnEnable()
    {
        // Falls back to a SettingsScreen on the same GameObject; with neither, nothing is
        // subscribed.
        if (!_settingsScreen) _settingsScreen = GetComponent<SettingsScreen>();
        if (_settingsScreen)
        {
            _settingsScreen.LanguageChanged += _OnSettingsScreen_LanguageChanged;
            _settingsScreen.ResolutionChanged += _OnSettingsScreen_ResolutionChanged;
            _settingsScreen.FullScreenChanged += _OnSettingsScreen_FullScreenChanged;
            _settingsScreen.PersistentPopupChanged += _OnSettingsScreen_PersistentPopupChanged;
            _settingsScreen.RevertClicked += _OnSettingsScreen_RevertClicked;
            _settingsScreen.ApplyClicked += _OnSettingsScreen_ApplyClicked;

            _settingsScreen.DifficultyChanged += _OnSettingsScreen_DifficultyChanged;

        }
    }

    private void OnDisable()
    {
        if (_settingsScreen)
        {
            _settingsScreen.LanguageChanged -= _OnSettingsScreen_LanguageChanged;
            _settingsScreen.ResolutionChanged -= _OnSettingsScreen_ResolutionChanged;
            _settingsScreen.FullScreenChanged -= _OnSettingsScreen_FullScreenChanged;
            _settingsScreen.PersistentPopupChanged -= _OnSettingsScreen_PersistentPopupChanged;
            _settingsScreen.RevertClicked -= _OnSettingsScreen_RevertClicked;
            _settingsScreen.ApplyClicked -= _OnSettingsScreen_ApplyClicked;

            _settingsScreen.DifficultyChanged -= _OnSettingsScreen_DifficultyChanged;

        }
    }

    private void _OnSettingsScreen_FullScreenChanged(bool obj)
    {
        SettingsManager.Instance.SetFullScreen(obj); 
    }

    private void _OnSettingsScreen_PersistentPopupChanged(bool obj)
    {
        SettingsManager.Instance.SetPersistentPopUps(obj);
    }

    private void _OnSettingsScreen_ResolutionChanged(Resolution obj)
    {
        // Arguments go in height-then-width order, so a 1920×1080 resolution is passed as (1080,
        // 1920).
        SettingsManager.Instance.SetResolution(obj.height, obj.width);
    }

    private void _OnSettingsScreen_LanguageChanged(UnityEngine.Localization.Locale obj)
    {
        SettingsManager.Instance.SetLanguage(obj); 
    }
    private void _OnSettingsScreen_ApplyClicked()
    {
        SettingsManager.Instance.ApplyAndSaveChanges();
    }

    private void _OnSettingsScreen_RevertClicked()
    {
        
        // ResetChanges supplies the settings to display, and SetValues pushes them into the screen
        // so its controls show what the manager returned.
        _settingsScreen.SetValues(SettingsManager.Instance.ResetChanges());
        
    }

    private void OnSettingsMananager_SettingsLoaded(Settings obj)
    {
        _settingsScreen.SetValues(obj); 
    }

    /// <summary>
    /// The New Game screen controller makes the same SetDifficultyLevel call, so either screen
    /// changes the one difficulty value held by the manager.
    /// </summary>
    private void _OnSettingsScreen_DifficultyChanged(NivelDificultad obj)
    {
        SettingsManager.Instance.SetDifficultyLevel(obj);

    }

    
}
