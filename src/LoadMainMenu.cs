/*
 * Startup script that calls Application.Quit once the local clock passes fechaLimite. It then
 * waits for localization to initialize and loads build scene 1 once SettingsManager reports its
 * settings ready, either at once or through a one-time SettingsLoaded handler.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;

public class LoadMainMenu : MonoBehaviour
{
    public System.DateTime fechaLimite = new System.DateTime(2023, 11, 1);

    IEnumerator Start()
    {
        System.DateTime fechaActual = System.DateTime.Now;

        if (fechaActual > fechaLimite)
        {
            Debug.Log("La fecha actual es posterior al 1 de Noviembre de 2023. Cerrando el juego.");
            Application.Quit();
        }
        else
        {
            Debug.Log("La fecha actual es anterior al 1 de Noviembre de 2023. Continuando con el juego.");
        }
        // Wait for localization to initialize.
        yield return LocalizationSettings.InitializationOperation;

        // Checking SettingsReady covers settings that finished loading during the wait, which the
        // event subscription alone might miss.
        if (SettingsManager.Instance.SettingsReady)
            SceneManager.LoadScene(1);
        else
            SettingsManager.Instance.SettingsLoaded += OnSettingsLoaded;
    }

    void OnSettingsLoaded(Settings obj)
    {
        // Unsubscribing first keeps any later SettingsLoaded event from loading the scene again.
        SettingsManager.Instance.SettingsLoaded -= OnSettingsLoaded;
        SceneManager.LoadScene(1);
    }
}
