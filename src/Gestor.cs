/*
 * Runs one match of a turn-based hex placement game in a Unity scene. Start sets things up in a
 * fixed order. SetEscenario picks the map component from the scene name. SetJugadores builds or
 * restores the players. StartMapGeneration builds or restores the board, and StartGame sets the
 * counters and shows the welcome message. Each step raises LoadingProgress. When
 * MultiplayerManager reports a multiplayer session, Start stops after the players are set and
 * leaves map generation and StartGame to be called later. Each frame, Update either waits for an
 * AI search running on a worker thread or reads a click from the local player, then sends a valid
 * cell to PlaceUnit. PlaceUnit claims the cell, fills enclosed areas, spends actions, rescores and
 * calls pasaTurno once the actions run out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Unity.Services.Core;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Grid = UnityEngine.Grid;
using Component = UnityEngine.Component;

public class Gestor : MonoBehaviour, INotifyPropertyChanged
{
    int _turno = -1;
    /// <summary>
    /// The -1 starting values act as markers for "not started". Update does nothing until StartGame
    /// sets a real player index here.
    /// </summary>
    int _actualJugador = -1;
    int _puntosParaGanar = 0;
    int accionesTurnoActual = -1;

    float _loadingProgress;

    public Scenario EscenarioActual { get; set; } = Scenario.None;
    public int numeroJugadores = 3;
    /// <summary>
    /// Countdown in seconds that Update lowers only while an AI player moves. pasaTurno and
    /// StartGame set it to 5, or to 1 when the local player is stuck.
    /// </summary>
    private float tiempoFinalNoJugador = 0;
    public bool finalPartida = false;
    public bool jugadorNoPuedeColocar = false;
    private bool _closeToWinWarned = false;
    /// <summary>
    /// Starts paused, so no placement happens until the welcome message's close callback calls
    /// ResumeGame.
    /// </summary>
    bool _gamePaused = true;
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Vector3Int.back means "no cell". The async AI search writes its result here.
    /// </summary>
    Vector3Int _coordenadasIA = Vector3Int.back;
    /// <summary>
    /// AI search state. 0 means idle, 1 means searching and 2 means a result is waiting in
    /// _coordenadasIA for Update to apply.
    /// </summary>
    int _estadoIA = 0;

    public MapCreationInfo _mapCreationInfo;

    public Grid grid;
    public Mapa mapa;

    /// <summary>
    /// Actions a player gets on each turn after turn 0. Turn 0 uses the map's own starting cost
    /// instead.
    /// </summary>
    public const int accionesTurno = 2;
    public Jugador[] jugadores;
    public int miJugador;
    /// <summary>
    /// Keys whose true value means the longer first-time explanation has not been shown yet.
    /// EsPrimerMensaje reads it, and PlaceUnit clears the closed-area key after first use.
    /// </summary>
    public Dictionary<string, bool> FirstMessage;

    public event Action PasaTurno;
    public event Action<bool> AutoSave;
    /// <summary>
    /// Arguments are the localized text, the player index as a short, a flag, and an optional
    /// callback. Callers that pause the game pass ResumeGame as that callback.
    /// </summary>
    public event Action<string, short, bool, Action> ShowMessage;

    /// <summary>
    /// Each property setter returns early on an unchanged value, so PropertyChanged fires only on
    /// real changes. The property name is filled in through CallerMemberName.
    /// </summary>
    public int Turno
    {
        get => _turno;
        set
        {
            if (value == _turno) return;
            _turno = value; NotifyPropertyChanged();
        }
    }
    public int JugadorActual
    {
        get => _actualJugador;
        set
        {
            if (value == _actualJugador) return;
            _actualJugador = value; NotifyPropertyChanged();
        }
    }
    public int PuntosParaGanar
    {
        get => _puntosParaGanar;
        set
        {
            if (value == _puntosParaGanar) return;
            _puntosParaGanar = value; NotifyPropertyChanged();
        }
    }

    public int AccionesTurnoActual
    {
        get => accionesTurnoActual;
        set
        {
            if (value == accionesTurnoActual) return;
            accionesTurnoActual = value; NotifyPropertyChanged();
        }
    }
    public float LoadingProgress
    {
        get => _loadingProgress;
        set
        {
            if (value == _loadingProgress) return;
            _loadingProgress = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// The order matters. mapa must be chosen before map generation, and numeroJugadores and
    /// jugadores must exist before the board is built and saved hexes are replayed onto it.
    /// </summary>
    void Start()
    {
        if (MultiplayerManager.Instance != null)
            MultiplayerManager.Instance.SetGestor(this);

        FirstMessage = new Dictionary<string, bool>
        {
            { "PLAYERCLOSESBOLSA", true },
            { "DESPLIEGUE", true },
            { "PLAYERTURNMESSAGE", true }
        };
        LoadingProgress = 0f;

        SetEscenario();

        SetJugadores();

        if (MultiplayerManager.Instance != null && MultiplayerManager.Instance.IsMulti)
        {
            // wait
        }
        else
        {
            StartMapGeneration();
            if (SavedGame.current != null)
                SetSavedHexesStatus();
            StartGame();
        }
    }

    /// <summary>
    /// In multiplayer, the given player array replaces the local one. With a save, the counters are
    /// restored from it. Otherwise play starts on turn 0 with player 0 and the map's starting cost.
    /// The game is then paused behind the welcome message, and PasaTurno is raised once so
    /// listeners see the first turn.
    /// </summary>
    public void StartGame(Jugador[] jugadoresMulti = null)
    {
        if (jugadoresMulti != null)
        {
            jugadores = jugadoresMulti;
        }
        LoadingProgress = 0.9f;

        if (SavedGame.current != null)
        {
            AccionesTurnoActual = SavedGame.current.AccionesTurnoActual;
            JugadorActual = SavedGame.current.JugadorActual;
            Turno = SavedGame.current.Turno;
        }
        else
        {
            AccionesTurnoActual = mapa.dameCosteTurnoInicial();
            JugadorActual = 0;
            Turno = 0;
        }

        // The local player does not move first, either by the saved current player or by not being
        // index 0 in a new game. So the AI gets a 5 second delay, and nothing is highlighted for
        // the local player yet.
        if ((SavedGame.current != null && SavedGame.current.JugadorActual != SavedGame.current.MiJugador) ||
            (SavedGame.current == null && miJugador != 0))
        {
            // Tardan los jugadores 5 segundos en decidir
            tiempoFinalNoJugador = 5;
        }

        else
            mapa.pintaSeleccionJugador(Turno, AccionesTurnoActual, jugadores[miJugador].colorJugador, jugadores[miJugador].bandoJugador);

        // Scoring runs before play so PuntosParaGanar and every player's points are correct for a
        // restored board.
        recalculaPuntuacion();
        LoadingProgress = 1;
        PauseGame();

        string welcomeMesssage = LocalizationService.LocalizeUIString("WELCOMETOSCENARIO", null, FallbackBehavior.DontUseFallback,
            LocalizationService.LocalizeUIString(EscenarioActual.ToString()).ToUpper());
        welcomeMesssage += "\n\n" +
            LocalizationService.LocalizeUIString("YOUAREPLAYER", null, FallbackBehavior.DontUseFallback, miJugador + 1);

        ShowMessage?.Invoke(welcomeMesssage, (short)miJugador, true, () => { ResumeGame(); });

        PasaTurno?.Invoke();
    }

    /// <summary>
    /// In a saved hex, Value.z holds the owning bando and 0 means unowned. Bando is 1-based, so
    /// bando 3 draws with jugadores[2]'s colour. Owned hexes outside the saved closed areas are
    /// replayed first, then the hexes inside them.
    /// </summary>
    private void SetSavedHexesStatus()
    {
        mapa.SetBolsasFromSave(SavedGame.current.Bolsas);

        // Turno is still -1 here because StartGame has not run yet.
        var tilesOfEnemy = SavedGame.current.InfoHexes.Where(x => x.Value.z > 0 && !SavedGame.current.Bolsas.Contains(x.Key));
        var tilesOfEnemyBolsas = SavedGame.current.InfoHexes.Where(x => x.Value.z > 0 && SavedGame.current.Bolsas.Contains(x.Key));

        foreach (var item in tilesOfEnemy)
        {
            Vector3Int coordenadasHex = item.Key;
            int bando = item.Value.z;
            int jugador = bando - 1;

            mapa.ponBando(coordenadasHex, bando);
            mapa.colocaUnidades(bando, jugadores[jugador].colorJugador, coordenadasHex, Turno);
        }

        foreach (var item in tilesOfEnemyBolsas)
        {
            Vector3Int coordenadasHex = item.Key;
            int bando = item.Value.z;
            int jugador = bando - 1;

            mapa.ponBando(coordenadasHex, bando);
            mapa.colocaUnidades(bando, jugadores[jugador].colorJugador, coordenadasHex, Turno);
        }

        LoadingProgress = 0.4f;
    }
    /// <summary>
    /// Sets numeroJugadores and miJugador, then either generates new players or rebuilds them from
    /// the save.
    /// </summary>
    private void SetJugadores()
    {
        if (MultiplayerManager.Instance != null && MultiplayerManager.Instance.IsMulti)
        {
            numeroJugadores = MultiplayerManager.Instance.NumJugadores;
            miJugador = MultiplayerManager.Instance.MiJugador;
        }
        else
        {
            numeroJugadores = SavedGame.current != null ? SavedGame.current.jugadores.Length : _mapCreationInfo.Players;
            // The StartPosition setting picks a random seat in the lower or upper half, and
            // Random.Range excludes its upper bound. With 5 players, 0 gives seat 0 or 1 and any
            // other value gives seat 2, 3 or 4.
            miJugador = SavedGame.current != null ? SavedGame.current.MiJugador
                : (SettingsManager.Instance.CurrentSettings.StartPosition == 0 ? UnityEngine.Random.Range(0, numeroJugadores / 2)
                : UnityEngine.Random.Range(numeroJugadores / 2, numeroJugadores));
        }

        Debug.Log("miJugador: " + miJugador.ToString());
        // En el caso de guardar partida los jugadores se guardan al salir de la partida
        if (SavedGame.current == null)
        {
            // Every generated player starts as AI, so only the local seat is switched to human.
            GeneraListaJugadores(numeroJugadores, EscenarioActual);
            jugadores[miJugador].esIA = false;
        }
        else
        {
            jugadores = new Jugador[SavedGame.current.jugadores.Length];
            for (var i = 0; i < SavedGame.current.jugadores.Length; i++)
            {
                jugadores[i] = new Jugador(SavedGame.current.jugadores[i]);
            }
        }
        LoadingProgress = 0.2f;
    }

    /// <summary>
    /// In multiplayer, the given seed goes to mapa.Inicia and ImReady reports this player to the
    /// manager. In single player, the board is either rebuilt for the save or generated without a
    /// seed.
    /// </summary>
    public void StartMapGeneration(int seed = 0)
    {
        if (MultiplayerManager.Instance != null && MultiplayerManager.Instance.IsMulti)
        {
            mapa.Inicia(numeroJugadores, seed);
            MultiplayerManager.Instance.ImReady(miJugador);
        }
        else
        {
            if (SavedGame.current != null)
                mapa.IniciaFromSave(numeroJugadores);
            else mapa.Inicia(numeroJugadores);
        }
        LoadingProgress = 0.3f;
    }

    /// <summary>
    /// Parses the active scene's name into a Scenario and takes the matching Mapa subclass from
    /// this same GameObject. An unlisted scenario leaves mapa null.
    /// </summary>
    void SetEscenario()
    {
        string escenarioActual = SceneManager.GetActiveScene().name;
        EscenarioActual = GameUtilities.GetEnumValueFromString<Scenario>(escenarioActual);
        switch (EscenarioActual)
        {
            case Scenario.Tuareg:
                mapa = gameObject.GetComponent<MapaTuareg>();
                break;
            case Scenario.Nilo:
                mapa = gameObject.GetComponent<MapaNilo>();
                break;
            case Scenario.Feudal:
                mapa = gameObject.GetComponent<MapaFeudal>();
                break;
            case Scenario.Maya:
                mapa = gameObject.GetComponent<MapaMaya>();
                break;
            case Scenario.Vikingo:
                mapa = gameObject.GetComponent<MapaVikingo>();
                break;
            case Scenario.Hielo:
                mapa = gameObject.GetComponent<MapaHielo>();
                break;
            default:
                mapa = null;
                break;
        }
        LoadingProgress = 0.1f;
    }
    // Update is called once per frame
    void Update()
    {
        // Nothing runs until StartGame has set a current player.
        if (_actualJugador > -1)
        {
            // Once the game is over, the end screen animates every frame. If the local player was
            // stuck, PasaTurno keeps being raised every frame.
            if (finalPartida)
            {
                mapa.limpiaSeleccion();
                MostrarFinPartida();
                if (jugadorNoPuedeColocar)
                    PasaTurno?.Invoke();
            }
            else if (!_gamePaused)
            {
                Vector3Int coordenadasHex = Vector3Int.back;
                bool isPlacePreRendered = false;
                bool isPlaceValid = false;
                // For an AI player, state 0 starts a search. Frames spent in state 1 only count
                // the timer down.
                if (jugadores[JugadorActual].esIA)
                {
                    tiempoFinalNoJugador -= Time.deltaTime;
                    if (_estadoIA == 0)
                    {
                        damecasillaIA(Turno, AccionesTurnoActual, numeroJugadores, jugadores[JugadorActual].colorJugador, jugadores[JugadorActual].bandoJugador, SettingsManager.Instance.CurrentSettings.IALevel, Turno == 0 && JugadorActual == 0);
                    }
                    else if (_estadoIA == 2 &&
                        (tiempoFinalNoJugador <= 0 || (tiempoFinalNoJugador - 1.5f <= 0 && AccionesTurnoActual == accionesTurno)))
                    {
                        // This marks the placement as AI-made. In multiplayer, that stops the host
                        // from placing it locally and is forwarded to the manager.
                        isPlacePreRendered = true;
                        coordenadasHex = _coordenadasIA;
                        _coordenadasIA = Vector3Int.back;
                        _estadoIA = 0;

                        // The search returned the "no cell" marker, so the AI passes its turn.
                        if (coordenadasHex == Vector3Int.back)
                        {
                            Debug.Log("LA IA " + jugadores[JugadorActual].bandoJugador + " NO PUEDE COLOCAR");
                            ShowMessage?.Invoke(LocalizationService.LocalizeUIString("IACANTPLACE", null, FallbackBehavior.DontUseFallback, JugadorActual + 1), (short)JugadorActual, false, null);
                            pasaTurno();
                        }
                        else
                        {
                            isPlaceValid = true;
                        }
                    }
                }
                else if (JugadorActual == miJugador && jugadorNoPuedeColocar)
                {
                    pasaTurno();
                }
                else if (JugadorActual == miJugador && Input.GetMouseButtonDown(0))
                {
                    // Clicks that land on UI elements are ignored.
                    if (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject())
                    {
                        Vector3 coordenadasSeleccionadasIni = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        coordenadasHex = grid.WorldToCell(coordenadasSeleccionadasIni);
                        Debug.Log("AccionesTurnoActual " + AccionesTurnoActual);
                        if (mapa.esOcupable(coordenadasHex, Turno, AccionesTurnoActual, jugadores[miJugador].bandoJugador))
                        {
                            isPlaceValid = true;
                        }
                    }
                }
                if (isPlaceValid)
                {
                    // In multiplayer, the host applies its own click placements at once and
                    // forwards every placement to the manager. AI placements are forwarded only.
                    // Non-hosts forward without placing locally.
                    if (MultiplayerManager.Instance != null && MultiplayerManager.Instance.IsMulti)
                    {
                        if (MultiplayerManager.Instance.IsHost && !isPlacePreRendered)
                        {
                            PlaceUnit(coordenadasHex);
                        }
                        MultiplayerManager.Instance.PlaceUnit(coordenadasHex, isPlacePreRendered);
                    }
                    else
                        PlaceUnit(coordenadasHex);
                }
            }

            // Debug heat map toggle. A press removes existing markers if there are any, and
            // otherwise spawns one marker per scored cell.
            if (Input.GetKeyDown("c"))
            {
                GameObject[] lista = GameObject.FindGameObjectsWithTag("EditorOnly");
                if (lista.Length > 0)
                {
                    foreach (GameObject item in lista)
                        Destroy(item);
                    return;
                }

                Dictionary<Vector3Int, int> mapaCalor = mapa.dameMapaCalor(Turno, AccionesTurnoActual, numeroJugadores, jugadores[JugadorActual].colorJugador, jugadores[JugadorActual].bandoJugador, 3);
                int maxMapaCalor = mapaCalor.Values.Max();
                foreach (var itemMapa in mapaCalor)
                {
                    GameObject mapaCalorObj = (GameObject)Instantiate(Resources.Load("Caminos/CaminoTuareg"),
                       grid.CellToWorld(itemMapa.Key), Quaternion.identity);
                    mapaCalorObj.GetComponent<SpriteRenderer>().sortingOrder = 10;
                    mapaCalorObj.GetComponent<SpriteRenderer>().color = Color.white;
                    mapaCalorObj.gameObject.tag = "EditorOnly";
                    // Markers are scaled relative to the hottest cell, up to 2.5. With a maximum
                    // of 8, a cell scoring 4 gets scale 1.25.
                    float escala = (float)itemMapa.Value / maxMapaCalor * 2.5f;
                    mapaCalorObj.transform.localScale = new Vector3(escala, escala, escala);
                }
            }
        }
    }

    /// <summary>
    /// On the end screen, draws one score label per player in that player's colour.
    /// </summary>
    void OnGUI()
    {
        if (finalPartida)
        {
            GUI.skin.label.fontSize = 30;
            float distanciaLabel = numeroJugadores % 2 == 0 ? -1f : -0.5f;
            for (int i = 0; i < numeroJugadores; i++)
            {
                GUI.contentColor = GameUtilities.GetColorForPlayer(jugadores[i].colorJugador, EscenarioActual);

                // Converts a world row height to screen pixels, aligned with the unit rows in
                // MostrarFinPartida. With 3 players and orthographic size 5, player 0 gets 5 + 0.5
                // - 2 * 2 = 1.5, so its label sits at 1.5 / 10 of the screen height.
                float spaceBetweenLabels = Camera.main.orthographicSize - distanciaLabel - (2 * (numeroJugadores - i - (numeroJugadores / 2)));
                GUI.Label(new Rect(10, spaceBetweenLabels * Screen.height / (2f * Camera.main.orthographicSize), 600, 40),
                    "PUNTOS JUGADOR " + i + ": " + jugadores[i].puntosJugador);
            }
        }
    }

    /// <summary>
    /// True only in the Hielo scenario, with persistent pop-ups on, and while the key is still
    /// unshown. An unknown key makes the dictionary indexer throw.
    /// </summary>
    public bool EsPrimerMensaje(string key)
    {
        return EscenarioActual == Scenario.Hielo && SettingsManager.Instance.PersistentPopUps && FirstMessage[key];
    }

    /// <summary>
    /// Called for clicks, for AI results and by the multiplayer path. A negative result from
    /// ponBando rejects the cell before any state changes.
    /// </summary>
    internal void PlaceUnit(Vector3Int coordenadasHex)
    {
        if (mapa.ponBando(coordenadasHex, jugadores[_actualJugador].bandoJugador) < 0)
            return;
        if (_actualJugador == miJugador)
            mapa.limpiaSeleccion();
        mapa.colocaUnidades(jugadores[_actualJugador].bandoJugador, jugadores[_actualJugador].colorJugador, coordenadasHex, Turno);
        if (_actualJugador != miJugador)
            mapa.pintaSeleccionNoJugador(jugadores[_actualJugador].colorJugador, coordenadasHex);

        // Closed areas are not checked on turn 0.
        if (Turno != 0)
        {
            // Each enclosed cell that is returned is claimed for the placing bando and drawn with
            // its units.
            List<Vector3Int> bolsas = mapa.compruebaCierreBolsa(coordenadasHex, jugadores[_actualJugador].bandoJugador);
            if (bolsas.Count > 0)
            {
                foreach (Vector3Int item in bolsas)
                {
                    mapa.ponBando(item, jugadores[_actualJugador].bandoJugador);
                    mapa.colocaUnidades(jugadores[_actualJugador].bandoJugador, jugadores[_actualJugador].colorJugador, item, Turno);
                }

                if (EsPrimerMensaje("PLAYERCLOSESBOLSA"))
                {
                    // The first closure pauses play and shows the long explanation, with
                    // ResumeGame as the close callback. Clearing the flag means later closures get
                    // the short message.
                    PauseGame();
                    ShowMessage?.Invoke(LocalizationService.LocalizeUIString("PLAYERCLOSESBOLSAEXP", null, FallbackBehavior.DontUseFallback, JugadorActual + 1, bolsas.Count),
                        (short)JugadorActual, EsPrimerMensaje("PLAYERCLOSESBOLSA"), ResumeGame);
                    FirstMessage["PLAYERCLOSESBOLSA"] = false;
                }
                else
                {
                    ShowMessage?.Invoke(LocalizationService.LocalizeUIString("PLAYERCLOSESBOLSA", null, FallbackBehavior.DontUseFallback, JugadorActual + 1, bolsas.Count),
                        (short)JugadorActual, EsPrimerMensaje("PLAYERCLOSESBOLSA"), ResumeGame);
                }
            }
        }

        // A cell's cost comes from the map, so a single placement can use up more than one action.
        AccionesTurnoActual -= mapa.dameCoste(coordenadasHex);
        recalculaPuntuacion();

        // Only an exact zero passes the turn here.
        if (AccionesTurnoActual == 0)
        {
            if (_actualJugador == miJugador)
                mapa.limpiaSeleccion();
            pasaTurno();
        }
        else
        {
            // With actions left, the local player's valid cells are repainted. If no cell is
            // valid, the turn passes without waiting for input.
            if (_actualJugador == miJugador)
                if (mapa.pintaSeleccionJugador(Turno, AccionesTurnoActual, jugadores[_actualJugador].colorJugador, jugadores[_actualJugador].bandoJugador) == 0)
                {
                    Debug.Log("EL JUGADOR NO PUEDE COLOCAR - Detectado en update");
                    ShowMessage?.Invoke(LocalizationService.LocalizeUIString("PLAYERCANTPLACE", null, FallbackBehavior.DontUseFallback, _actualJugador + 1), (short)JugadorActual, false, null);
                    pasaTurno();
                }
        }
    }

    /// <summary>
    /// Moves to the next player and wraps to player 0 with Turno + 1. With 3 players, passing from
    /// player 2 on turn 4 gives player 0 on turn 5. PasaTurno is raised even after the game has
    /// ended.
    /// </summary>
    void pasaTurno()
    {
        if (!finalPartida)
        {
            if (JugadorActual < numeroJugadores - 1)
                JugadorActual++;
            else
            {
                Turno++;
                JugadorActual = 0;
            }

            // Turn 0 keeps the map's starting cost for every player, and later turns get
            // accionesTurno.
            if (Turno == 0)
                AccionesTurnoActual = mapa.dameCosteTurnoInicial();
            else
                AccionesTurnoActual = accionesTurno;

            if (JugadorActual == miJugador)
            {
                // A paint count of zero means the local player cannot place. The flag set here is
                // never cleared in this class, so Update passes their turns from then on and
                // autosaving stops.
                if (mapa.pintaSeleccionJugador(Turno, AccionesTurnoActual, jugadores[miJugador].colorJugador, jugadores[miJugador].bandoJugador) == 0)
                {
                    Debug.Log("El jugador no puede colocar - detectado en pasaturno");
                    mapa.limpiaSeleccion();
                    if (!jugadorNoPuedeColocar)
                    {
                        ShowMessage?.Invoke(LocalizationService.LocalizeUIString("PLAYERCANTPLACE", null, FallbackBehavior.DontUseFallback, JugadorActual + 1), (short)JugadorActual, false, null);
                    }

                    jugadorNoPuedeColocar = true;

                    tiempoFinalNoJugador = 1f;
                }
                else
                    tiempoFinalNoJugador = 5f;
            }
            else
                tiempoFinalNoJugador = jugadorNoPuedeColocar ? 1 : 5f;

            if (!jugadorNoPuedeColocar)
                AutoSaveAsync();
        }

        PasaTurno?.Invoke();
    }

    /// <summary>
    /// Candidate cells are gathered on the main thread and the search runs on a worker thread
    /// through Task.Run. State 1 stops Update from starting a second search while one is running.
    /// The continuation sets state 2 for Update to act on.
    /// </summary>
    async void damecasillaIA(int turno, int puntosCosteTurnoActual, int numJugadores, int colorJugador, int bando, int nivel, bool inicioPartida)
    {
        List<Vector3Int> candidatos = mapa.dameCandidatosInicialesIA(turno, puntosCosteTurnoActual, bando);
        _estadoIA = 1;
        Debug.Log("IA COMIENZO " + Time.time);
        _coordenadasIA = await Task.Run(() => mapa.damecasillaIA(turno, puntosCosteTurnoActual, numJugadores, colorJugador, bando, candidatos, nivel, inicioPartida));
        Debug.Log("IA FIN " + Time.time);
        _estadoIA = 2;
    }

    /// <summary>
    /// Only a strictly higher score replaces the leader, so ties keep the earlier player. If nobody
    /// has more than 0 points, the result is null.
    /// </summary>
    public Jugador DameGanador()
    {
        Jugador ganador = null;
        int maxPuntos = 0;
        foreach (var item in jugadores)
        {
            int puntos = mapa.damePuntosBando(item.bandoJugador);
            if (puntos > maxPuntos)
            {
                maxPuntos = puntos;
                ganador = item;
            }
        }
        return ganador;
    }
    /// <summary>
    /// Called every frame once the game has ended. Each bando's units slide into a row, and
    /// decorations and tilemaps fade out.
    /// </summary>
    private void MostrarFinPartida()
    {
        int maxPuntosBando = 0;
        for (int i = 0; i < numeroJugadores; i++)
        {
            int puntosBando = mapa.damePuntosBando(jugadores[i].bandoJugador);
            if (puntosBando > maxPuntosBando)
                maxPuntosBando = puntosBando;
        }

        // Spreads the visible width over the top score plus 2 slots. With orthographic size 5 at
        // 16:9, the width is about 17.78, so a top score of 8 gives about 1.78 between icons,
        // starting from about -8.89.
        float spaceBetweenIcons = (2f * Camera.main.orthographicSize * Screen.width / Screen.height) / (maxPuntosBando + 2);
        var iniX = -Camera.main.orthographicSize * Screen.width / Screen.height;

        int[] casillasEnPosesion = new int[numeroJugadores];
        GameObject[] unidades = GameObject.FindGameObjectsWithTag("Unidades");
        foreach (GameObject item in unidades)
        {
            var bando = item.GetComponent<Unidad>().bando;
            casillasEnPosesion[bando - 1]++;
            // Row height is 2 * (players - bando - players / 2). With 3 players, bandos 1, 2 and 3
            // sit at y 2, 0 and -2.
            Vector3 destino = new Vector3(iniX + (casillasEnPosesion[bando - 1] * spaceBetweenIcons), 2 * (numeroJugadores - bando - (numeroJugadores / 2)), item.transform.position.z);
            if (Vector3.Distance(item.transform.position, destino) > 0.01f)
            {
                // Moves 1% of the remaining distance each frame, then snaps into place once within
                // 0.01.
                item.transform.position = Vector3.Lerp(item.transform.position, destino, 0.01f);
            }
            else
            {
                if (item.transform.position != destino)
                    item.transform.position = destino;
            }
        }

        GameObject[] elementosDecorativos = GameObject.FindGameObjectsWithTag("Elementos");
        foreach (GameObject item in elementosDecorativos)
        {
            Color colorActual = item.GetComponent<SpriteRenderer>().color;
            if (colorActual.a > 0)
            {
                // Alpha drops by 0.3 per second, so a fully opaque sprite is gone in about 3.3 s.
                float newAlpha = colorActual.a - (0.3f * Time.deltaTime);
                if (newAlpha < 0) newAlpha = 0;
                if (colorActual.a > 0)
                    item.GetComponent<SpriteRenderer>().color = new Color(colorActual.r, colorActual.g, colorActual.b, newAlpha);
            }
        }

        Component[] tilemaps = grid.GetComponentsInChildren(typeof(Tilemap));
        foreach (Tilemap tilemap in tilemaps)
        {
            Color colorActual = tilemap.color;
            if (colorActual.a > 0)
            {
                float newAlpha = colorActual.a - (0.3f * Time.deltaTime);
                // Tilemaps fade at the same rate as the decorations.
                if (newAlpha < 0) newAlpha = 0;
                if (colorActual.a > 0)
                    tilemap.color = new Color(colorActual.r, colorActual.g, colorActual.b, newAlpha);
            }
        }
    }

    public int DamePuntosTotal()
    {
        return mapa.damePuntosTotal();
    }

    /// <summary>
    /// Sets each player's points from the map and tracks the highest and second-highest scores. A
    /// score equal to the current highest falls into the second branch, so a tie makes the
    /// runner-up score equal the leader's.
    /// </summary>
    void recalculaPuntuacion()
    {
        int maxPuntos = 0; int penultimoPuntos = 0;
        int puntosTotal = 0;
        int puntosTotalMapa = mapa.damePuntosTotal();
        short jugadorMaxPuntos = -1;

        for (int i = 0; i < numeroJugadores; i++)
        {
            int puntosJugador = mapa.damePuntosBando(jugadores[i].bandoJugador);
            jugadores[i].puntosJugador = puntosJugador;
            if (puntosJugador > maxPuntos)
            {
                penultimoPuntos = maxPuntos;
                jugadorMaxPuntos = (short)i;
                maxPuntos = puntosJugador;
            }
            else if (puntosJugador > penultimoPuntos)
                penultimoPuntos = puntosJugador;

            puntosTotal += puntosJugador;
        }
        // The point total still reachable by the runner-up is their score plus every point not yet
        // owned. If the leader already has more than that, nobody can catch up and the game ends;
        // it also ends once no point is left unowned, a tie for the lead included.
        // Example: map worth 100, scores 40, 25 and 10 leave 25 unowned, so 25 + 25 = 50 and the
        // game goes on.
        PuntosParaGanar = penultimoPuntos + (puntosTotalMapa - puntosTotal);
        if (penultimoPuntos + (puntosTotalMapa - puntosTotal) < maxPuntos || puntosTotal == puntosTotalMapa)
            finalPartida = true;
        else if (!_closeToWinWarned && maxPuntos >= PuntosParaGanar * .65f)
        {
            _closeToWinWarned = true;
            // The warning fires once per match, when the leader reaches 65% of the runner-up's
            // reachable total. With a reachable total of 50, that happens at 32.5 points or more.
            ShowMessage(LocalizationService.LocalizeUIString("PLAYERABOUTTOWIN", null, FallbackBehavior.DontUseFallback, jugadorMaxPuntos + 1), jugadorMaxPuntos, false, null);
        }
        // Shown as one more than the runner-up's reachable total, which is the score the leader
        // needs to pass it.
        PuntosParaGanar++;
    }

    /// <summary>
    /// Colours 0 to 5 are drawn at random without repeats. In Feudal or Nilo with fewer than 6
    /// players, colour 4 or 5 is dropped at random first.
    /// </summary>
    public void GeneraListaJugadores(int numeroJugadores, Scenario scenario)
    {
        jugadores = new Jugador[numeroJugadores];
        List<int> numerosJugadores = new List<int>();
        List<int> available = new() { 0, 1, 2, 3, 4, 5 };
        if ((scenario == Scenario.Feudal || scenario == Scenario.Nilo) && numeroJugadores < 6)
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
                available.Remove(4);
            else
                available.Remove(5);
        }
        for (int i = 0; i < numeroJugadores; i++)
        {
            var colorJug = available[UnityEngine.Random.Range(0, available.Count())];
            numerosJugadores.Add(colorJug);
            available.Remove(colorJug);
        }

        // i + 1 is the 1-based bando that other methods turn back into an array index with bando -
        // 1. Every generated player starts as AI.
        for (int i = 0; i < numeroJugadores; i++)
            jugadores[i] = new Jugador(i + 1, numerosJugadores[i], true);
    }

    /// <summary>
    /// Every player matching the client id becomes AI and loses the id. Returns the bando of the
    /// last match, or -1 if none matched.
    /// </summary>
    internal short SetPlayerAsIAFromClientId(ulong obj)
    {
        int bando = -1;
        foreach (var item in jugadores)
        {
            if (item.localClientId == obj)
            {
                item.esIA = true;
                item.localClientId = 0;
                bando = item.bandoJugador;
            }
        }
        return (short)bando;
    }

    /// <summary>
    /// Passes the board, the players and all turn counters to the save manager. When the save
    /// finishes, its boolean result is raised through AutoSave.
    /// </summary>
    public async void AutoSaveAsync()
    {
        var task = SaveGamesManager.AutoSaveAsync(SceneManager.GetActiveScene().name, mapa, jugadores, Turno, AccionesTurnoActual, JugadorActual, miJugador, -1);
        await task;
        AutoSave?.Invoke(task.Result);
    }

    /// <summary>
    /// Switches the player at that index to AI control and clears its client id to 0.
    /// </summary>
    internal void SetPlayerAsIA(ushort player)
    {
        jugadores[player].esIA = true;
        jugadores[player].localClientId = 0;

    }

    public void PauseGame()
    {
        _gamePaused = true;
    }

    public void ResumeGame()
    {
        _gamePaused = false;
    }

    /// <summary>
    /// Raises PropertyChanged with the calling property's name, which the compiler fills in.
    /// </summary>
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
