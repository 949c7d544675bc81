using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that play a scenario scene: the scene is loaded as the New Game screen leaves it, and every
    /// message Gestor shows is closed at once, as a player closing the pop-up would (unless CloseMessages is false).
    /// </summary>
    public abstract class ScenarioTest : EngineTest
    {
        protected readonly List<string> Messages = new List<string>();
        protected Gestor Gestor;
        protected bool CloseMessages = true;

        protected ScenarioTest()
        {
            Time.captureDeltaTime = 1f;
            SavedGame.current = null;
            SettingsManager.Instance.SetSaveFolder(System.IO.Path.Combine(DataPath, "Saves"));
            SettingsManager.Instance.ApplyAndSaveChanges();
        }

        protected Gestor Load(string scene) => Load(() => { SceneManager.LoadScene(scene); Engine.Step(); });

        /// <summary>Runs <paramref name="load"/>, which loads a scenario scene.</summary>
        protected Gestor Load(System.Action load)
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            load();
            SceneManager.sceneLoaded -= OnSceneLoaded;
            // The player does not scroll by resting the pointer at the screen's edge.
            Object.FindObjectOfType<Camara>().anchuraBordeScroll = 0;
            return Gestor;
        }

        protected Gestor Play(Scenario scenario, int players)
        {
            Scenes.MapCreationInfo.Scenario = scenario;
            Scenes.MapCreationInfo.Players = players;
            return Load(scenario.ToString());
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Gestor = Object.FindObjectOfType<Gestor>();
            if (CloseMessages)
                Gestor.ShowMessage += (text, player, persistent, closed) => { Messages.Add(text); closed?.Invoke(); };
        }

        protected Jugador Human => Gestor.jugadores[Gestor.miJugador];

        /// <summary>Where the game stands, for a failing assertion's message.</summary>
        protected string State() => $"turn {Gestor.Turno}, player {Gestor.JugadorActual} of {Gestor.jugadores.Length}, human {Gestor.miJugador}, " +
            $"actions {Gestor.AccionesTurnoActual}, playable {Playable().Count}, blocked {Gestor.jugadorNoPuedeColocar}, frame {Engine.Frame}, " +
            $"scores {string.Join(",", Gestor.jugadores.Select(j => j.puntosJugador))} of {Gestor.mapa.damePuntosTotal()}, to win {Gestor.PuntosParaGanar}";

        /// <summary>The cells the human may take now.</summary>
        protected List<Vector3Int> Playable() =>
            Object.FindObjectsOfType<Tilemap>().Single(t => t.name == "TilemapTierra").Cells
                .Where(c => Gestor.mapa.esOcupable(c, Gestor.Turno, Gestor.AccionesTurnoActual, Human.bandoJugador)).ToList();

        /// <summary>Runs frames until <paramref name="done"/>, giving work on other threads (saves, the computer's search) real time.</summary>
        protected static bool Wait(System.Func<bool> done)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            bool finished;
            while (!(finished = done()) && clock.Elapsed.TotalSeconds < 60)
                Engine.Step();
            return finished;
        }

        /// <summary>Clicks a cell with the left button, through the camera and the grid.</summary>
        protected void Click(Vector3Int cell)
        {
            Input.Click(0, Camera.main.WorldToScreenPoint(Gestor.grid.CellToWorld(cell)));
            Engine.Step();
        }

        /// <summary>Plays to the human's turn in turn 1 and closes a pocket: the human holds all the ring around a free cell
        /// but one of cost 1, and takes that one. Returns the pocket's cell.</summary>
        protected Vector3Int ClosePocket()
        {
            PlayUntil(() => Gestor.Turno == 1 && Gestor.JugadorActual == Gestor.miJugador);
            var mapa = Gestor.mapa;
            var pocket = mapa.GetMapInfoHexesForSave().Keys.First(c => mapa.dameBando(c) == 0 && mapa.dameCoste(c) > 0 &&
                mapa.dameCoordAdyacentes(c).Any(n => mapa.dameCoste(n) == 1) &&
                mapa.dameCoordAdyacentes(c).All(n => mapa.dameBando(n) == 0 && mapa.dameCoste(n) > 0 &&
                    mapa.dameCoordAdyacentes(n).All(m => mapa.dameBando(m) == 0)));
            var ring = mapa.dameCoordAdyacentes(pocket);
            var last = ring.First(n => mapa.dameCoste(n) == 1);
            foreach (var n in ring.Where(n => n != last))
                mapa.ponBando(n, Human.bandoJugador);
            Click(last);
            return pocket;
        }

        /// <summary>Plays to the end: the human takes the first playable cell on each of its turns.</summary>
        protected bool PlayToTheEnd() => PlayUntil(() => Gestor.finalPartida);

        /// <summary>Plays, the human taking the first playable cell on each of its turns, until <paramref name="done"/>.</summary>
        protected bool PlayUntil(System.Func<bool> done) => Wait(() =>
        {
            if (done())
                return true;
            if (Gestor.JugadorActual == Gestor.miJugador && !Gestor.jugadorNoPuedeColocar && !Gestor.finalPartida && Playable() is var cells && cells.Count > 0)
                Click(cells[0]);
            return done();
        });
    }
}
