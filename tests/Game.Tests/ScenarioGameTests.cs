/*
 * Plays scenario scenes from start to finish through ScenarioTest's helpers, then checks what
 * Gestor, the map and the scene hold. Each test first calls Play, which records the scenario and
 * the player count and loads the scene. Settings that must shape the new game are applied before
 * Play. Moves are made by clicking cells, or by PlayUntil and PlayToTheEnd, which take the human's
 * first playable cell on each of its turns. The save tests write through SaveGamesManager, read
 * the save folder back and reload a scene from SavedGame.current.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScenarioGameTests : ScenarioTest
    {
        /// <summary>
        /// The six scenarios that the member-data theories below run.
        /// </summary>
        public static TheoryData<Scenario> Scenarios =>
            new TheoryData<Scenario>(Scenario.Tuareg, Scenario.Hielo, Scenario.Nilo, Scenario.Feudal, Scenario.Maya, Scenario.Vikingo);

        /// <summary>
        /// Counts the scene's selection markers, the sprites whose names start with Seleccion1 or
        /// Seleccion2; the first test compares this count with the number of cells the human may
        /// take.
        /// </summary>
        static int Selections() => Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name.StartsWith("Seleccion1") || r.name.StartsWith("Seleccion2"));

        [Theory]
        [InlineData(Scenario.Tuareg)]
        [InlineData(Scenario.Hielo)]
        public void NewGameStartsWithTheMapDrawnAndTheHumansSeatAndHexesMarked(Scenario scenario)
        {
            // Start position 1 is applied and saved before Play so the new scene reads it; with
            // four players the human is then expected at index 2 or 3.
            SettingsManager.Instance.SetStartPosition(1);
            SettingsManager.Instance.ApplyAndSaveChanges();
            Play(scenario, 4);

            // Sides are numbered 1 to 4 in seat order, each side has its own colour, and exactly
            // one player is not a computer.
            Assert.Equal(new[] { 1, 2, 3, 4 }, Gestor.jugadores.Select(j => j.bandoJugador));
            Assert.Equal(4, Gestor.jugadores.Select(j => j.colorJugador).Distinct().Count());
            Assert.InRange(Gestor.miJugador, 2, 3);
            Assert.Single(Gestor.jugadores, j => !j.esIA);
            Assert.True(Gestor.mapa.damePuntosTotal() > 0);
            Assert.Equal(1f, Gestor.LoadingProgress);

            // Wait runs frames until the human's turn comes, so any computer seats before it have
            // moved first.
            Wait(() => Gestor.JugadorActual == Gestor.miJugador);
            Assert.Equal(Playable().Count, Selections());
        }

        [Theory]
        [InlineData(Scenario.Tuareg)]
        [InlineData(Scenario.Hielo)]
        public void AClickOnAMarkedHexPlacesUnitsAndSpendsItsCost(Scenario scenario)
        {
            Play(scenario, 2);
            // Taking the cheapest playable cell keeps the click within the actions left.
            var cell = Playable().OrderBy(c => Gestor.mapa.dameCoste(c)).First();
            int left = Gestor.AccionesTurnoActual - Gestor.mapa.dameCoste(cell);

            Click(cell);

            Assert.Equal(Human.bandoJugador, Gestor.mapa.dameBando(cell));
            // If the cost used up the actions, the turn is expected to pass to player 1 with 2
            // actions; otherwise player 0 keeps the turn with the remainder, e.g. 3 actions and
            // cost 1 give (0, 2).
            Assert.Equal(left == 0 ? (1, 2) : (0, left), (Gestor.JugadorActual, Gestor.AccionesTurnoActual));
            Assert.Contains(Object.FindObjectsOfType<Unidad>(), u => u.bando == Human.bandoJugador);
        }

        [Theory]
        [MemberData(nameof(Scenarios))]
        public void AGameIsPlayedToTheEndAndTheEndScreenLinesUpTheUnits(Scenario scenario)
        {
            Play(scenario, 3);

            // State() puts the turn, the scores and the target into the failure message.
            Assert.True(PlayToTheEnd(), State());
            var scores = Gestor.jugadores.Select(j => Gestor.mapa.damePuntosBando(j.bandoJugador)).ToList();
            Assert.Equal(scores.Max(), Gestor.DameGanador().puntosJugador);
            // The game is expected to end either because the top score reached the target or
            // because every point on the map has been taken.
            Assert.True(scores.Max() >= Gestor.PuntosParaGanar || scores.Sum() == Gestor.mapa.damePuntosTotal());
            // Units keep walking while the end screen draws them to their player's row.
            Time.captureDeltaTime = 1f / 60;
            // The condition never holds, so the run lasts all 1500 frames, 25 seconds of game time
            // at 1/60 s each.
            Engine.RunUntil(() => false, 1500);
            // Each unit must sit within 1 of its side's row height 2 * (3 - bando - 1): side 1 at
            // 2, side 2 at 0, side 3 at -2.
            Assert.All(Object.FindObjectsOfType<Unidad>(), u => Assert.InRange(u.transform.position.y - 2 * (3 - u.bando - 1), -1f, 1f));
        }

        [Fact]
        public void ClosingAPocketGivesItToThePlayerWhoClosedIt()
        {
            Play(Scenario.Tuareg, 2);

            // ClosePocket gives the human all but one of a free cell's neighbours and clicks the
            // last one.
            var pocket = ClosePocket();

            Assert.Equal(Human.bandoJugador, Gestor.mapa.dameBando(pocket));
            // The closed pocket must also appear in the list of pockets the map saves.
            Assert.Contains(pocket, Gestor.mapa.GetBolsasForSave());
        }

        [Theory]
        [InlineData(Scenario.Tuareg)]
        [InlineData(Scenario.Hielo)]
        public void SavedGamesAreWrittenReadBackAndDeleted(Scenario scenario)
        {
            Play(scenario, 2);
            // Each turn passed starts an autosave; the list is read once every one of them is written.
            int turns = 0, autoSaves = 0;
            // The counters are hooked before play starts so that no turn or autosave event is
            // missed.
            Gestor.PasaTurno += () => turns++;
            Gestor.AutoSave += ok => autoSaves++;
            Assert.True(PlayUntil(() => turns > 1 && Gestor.JugadorActual == Gestor.miJugador));
            // Saves run on other threads, so Wait keeps stepping until one finished autosave has
            // been counted for each turn passed.
            Assert.True(Wait(() => autoSaves == turns));

            Assert.True(SaveGamesManager.SaveGame("partida", scenario.ToString(), Gestor.mapa, Gestor.jugadores, Gestor.Turno,
                Gestor.AccionesTurnoActual, Gestor.JugadorActual, Gestor.miJugador));
            Assert.True(SaveGamesManager.LoadAllGamesAsync().Result);
            // The autosaves of every turn leave a single autoSave entry, listed after the named
            // save.
            Assert.Equal(new[] { "partida", "autoSave" }, SaveGamesManager.savedGames.Values.Select(s => s.saveGameName));

            // Values[0] is the "partida" save, so its file must leave the save folder and one
            // entry must remain.
            Assert.True(SaveGamesManager.Delete(SaveGamesManager.savedGames.Values[0]));
            Assert.False(File.Exists(Path.Combine(SettingsManager.Instance.SavePath, "partida")));
            Assert.Single(SaveGamesManager.savedGames);
        }

        [Theory]
        [MemberData(nameof(Scenarios))]
        public void ASavedGameIsRestoredWithItsMapHexesTurnAndPlayers(Scenario scenario)
        {
            Play(scenario, 3);
            PlayUntil(() => Gestor.Turno == 2 && Gestor.JugadorActual == Gestor.miJugador);
            SaveGamesManager.SaveGame("partida", scenario.ToString(), Gestor.mapa, Gestor.jugadores, Gestor.Turno,
                Gestor.AccionesTurnoActual, Gestor.JugadorActual, Gestor.miJugador);
            // SavedGame.current holds what SaveGame just wrote; the tile name of each of its cells
            // is read from the live tilemap to compare after the reload.
            var saved = SavedGame.current;
            var tiles = saved.InfoHexes.Keys.ToDictionary(c => c, c => Object.FindObjectOfType<UnityEngine.Tilemaps.Tilemap>().GetTile(c).name);

            SaveGamesManager.LoadAllGamesAsync().Wait();
            // The save read back from disk is made current before the scene loads, and the
            // assertions below expect the scene to rebuild from it.
            SavedGame.current = SaveGamesManager.savedGames.Values.Single(s => s.saveGameName == "partida");
            Load(scenario.ToString());

            // Both sides are sorted by the cell's text so that dictionary order does not matter.
            Assert.Equal(saved.InfoHexes.OrderBy(h => h.Key.ToString()), Gestor.mapa.GetMapInfoHexesForSave().OrderBy(h => h.Key.ToString()));
            var tilemap = Object.FindObjectOfType<UnityEngine.Tilemaps.Tilemap>();
            Assert.All(tiles, t => Assert.Equal(t.Value, tilemap.GetTile(t.Key).name));
            // The turn must come back as 2, the turn the game was saved in.
            Assert.Equal((2, saved.JugadorActual, saved.AccionesTurnoActual, saved.MiJugador), (Gestor.Turno, Gestor.JugadorActual, Gestor.AccionesTurnoActual, Gestor.miJugador));
            Assert.Equal(saved.jugadores.Select(j => (j.colorJugador, j.esIA)), Gestor.jugadores.Select(j => (j.colorJugador, j.esIA)));
        }
    }
}
