using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

/// <summary>
/// Coordinates the game screen with the game: Gestor's loading, turn, scores and messages go to the screen, and the
/// screen's buttons pause, save and quit the game.
/// </summary>
public class GameScreenController : MonoBehaviour
{
    public GameScreen _gameScreen;
    public Gestor _gestor;

    private readonly List<string> _messages = new List<string>();
    // Messages raised before the player leaves the loading screen are shown when the game starts.
    private Action _heldMessages;
    private bool _gameStarted = false;
    private bool _scoresChanged = false;

    private void OnEnable()
    {
        _gestor.PropertyChanged += OnGestor_PropertyChanged;
        _gestor.ShowMessage += OnGestor_ShowMessage;
        _gestor.PasaTurno += OnGestor_PasaTurno;
        _gestor.AutoSave += OnGestor_AutoSave;
        _gameScreen.StartGameClicked += OnGameScreen_StartGameClicked;
        _gameScreen.PauseButtonClicked += OnGameScreen_PauseButtonClicked;
        _gameScreen.SaveButtonClicked += OnGameScreen_SaveButtonClicked;
        _gameScreen.QuitButtonClicked += OnGameScreen_QuitButtonClicked;
        _gameScreen.VisualElementsLoaded += OnGameScreen_VisualElementsLoaded;
    }

    private void OnDisable()
    {
        _gestor.PropertyChanged -= OnGestor_PropertyChanged;
        _gestor.ShowMessage -= OnGestor_ShowMessage;
        _gestor.PasaTurno -= OnGestor_PasaTurno;
        _gestor.AutoSave -= OnGestor_AutoSave;
        _gameScreen.StartGameClicked -= OnGameScreen_StartGameClicked;
        _gameScreen.PauseButtonClicked -= OnGameScreen_PauseButtonClicked;
        _gameScreen.SaveButtonClicked -= OnGameScreen_SaveButtonClicked;
        _gameScreen.QuitButtonClicked -= OnGameScreen_QuitButtonClicked;
        _gameScreen.VisualElementsLoaded -= OnGameScreen_VisualElementsLoaded;
    }

    /// <summary>
    /// Turn and scores are shown once a frame, after Gestor has run: it changes the actions before it counts the
    /// scores again.
    /// </summary>
    private void Update()
    {
        if (!_scoresChanged) return;
        _scoresChanged = false;
        _gameScreen.UpdateTurnLabel(LocalizationService.LocalizeUIString("TURNLABEL", null, FallbackBehavior.DontUseFallback,
            _gestor.Turno + 1, _gestor.JugadorActual + 1, _gestor.AccionesTurnoActual));
        _gameScreen.UpdateScores(_gestor.jugadores.ToList(), _gestor.miJugador, _gestor.DamePuntosTotal(), _gestor.PuntosParaGanar, _gestor.EscenarioActual);
    }

    private void OnGestor_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Gestor.LoadingProgress))
            _gameScreen.UpdateLoadingProgress(_gestor.LoadingProgress);
        else
            _scoresChanged = true;
    }

    private void OnGestor_PasaTurno()
    {
        _scoresChanged = true;
    }

    /// <summary>
    /// Every message goes into the messages log, and shows as a pop-up in the colour of the player it is about.
    /// </summary>
    private void OnGestor_ShowMessage(string message, short jugador, bool persistent, Action clickAction)
    {
        _messages.Add(message);
        _gameScreen.UpdateMessagesList(_messages);
        StyleColor color = GameUtilities.GetColorForPlayer(_gestor.jugadores[jugador].colorJugador, _gestor.EscenarioActual);
        if (_gameStarted)
            _gameScreen.ShowPopUpText(message, color, persistent, clickAction);
        else
            _heldMessages += () => _gameScreen.ShowPopUpText(message, color, persistent, clickAction);
    }

    private void OnGestor_AutoSave(bool saved)
    {
        if (!saved)
            _gameScreen.ShowPopUpText(LocalizationService.LocalizeUIString("GAMENOTSAVED"));
    }

    private void OnGameScreen_StartGameClicked()
    {
        _gameStarted = true;
        _heldMessages?.Invoke();
        _heldMessages = null;
    }

    private void OnGameScreen_PauseButtonClicked()
    {
        _gestor.PauseGame();
        _gameScreen.ShowPopUpWindow("#PAUSED", null, _gestor.ResumeGame);
    }

    private void OnGameScreen_SaveButtonClicked()
    {
        bool saved = SaveGamesManager.SaveGame(_gestor.EscenarioActual + " " + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss"),
            _gestor.EscenarioActual.ToString(), _gestor.mapa, _gestor.jugadores, _gestor.Turno, _gestor.AccionesTurnoActual,
            _gestor.JugadorActual, _gestor.miJugador);
        _gameScreen.ShowPopUpText(LocalizationService.LocalizeUIString(saved ? "GAMESAVED" : "GAMENOTSAVED"));
    }

    private void OnGameScreen_QuitButtonClicked()
    {
        _gestor.PauseGame();
        _gameScreen.ShowPopUpWindow("#QUITCONFIRM", _gestor.ResumeGame, QuitToMainMenu);
    }

    /// <summary>
    /// The game is saved as the current game, so the Main Menu's Continue goes on with it, and an online game is left.
    /// </summary>
    private void QuitToMainMenu()
    {
        SaveGamesManager.SaveGame("autoSave", _gestor.EscenarioActual.ToString(), _gestor.mapa, _gestor.jugadores, _gestor.Turno,
            _gestor.AccionesTurnoActual, _gestor.JugadorActual, _gestor.miJugador);
        if (MultiplayerManager.Instance != null)
            MultiplayerManager.Instance.DisconnectFromGame();
        SceneManager.LoadScene("Main Menu");
    }

    /// <summary>
    /// The camera keeps the height of the game screen's main panel free below the map.
    /// </summary>
    private void OnGameScreen_VisualElementsLoaded()
    {
        var camara = Camera.main.GetComponent<Camara>();
        if (camara.anchoPixelsBarra == _gameScreen.MainPanelHeight) return;
        camara.anchoPixelsBarra = _gameScreen.MainPanelHeight;
        // Before the map has placed the camera, the map's own start reads the new height.
        if (_gestor.LoadingProgress == 1) camara.Recoloca();
    }
}
