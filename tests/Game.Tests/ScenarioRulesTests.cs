/*
 * Checks the placement, scoring and ending rules of a game by setting owners directly on the map
 * and calling its rules. Free finds an unowned cell that meets a condition, and ponBando sets an
 * owner without playing a turn. Click makes a real move through the scene, so Gestor recounts the
 * scores and checks for the end. esOcupable takes the cell, the turn, the actions left and the
 * side, in that order, as Playable calls it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScenarioRulesTests : ScenarioTest
    {
        /// <summary>
        /// The first unowned cell in the map's order that meets the condition; it throws if none
        /// does.
        /// </summary>
        Vector3Int Free(System.Func<Vector3Int, bool> where) =>
            Gestor.mapa.GetMapInfoHexesForSave().Keys.First(c => Gestor.mapa.dameBando(c) == 0 && where(c));

        [Fact]
        public void TurnZeroTakesAnyFreeCellWorthTwoAndLaterTurnsOnlyCellsBesideTheirOwn()
        {
            var mapa = Play(Scenario.Tuareg, 2).mapa;
            // Redraws the map with seed 7 and no owners, so the cells picked below are the same on
            // every run.
            mapa.Inicia(2, 7);
            var rich = Free(c => mapa.dameCoste(c) == 1 && mapa.damePuntos(c) > 1);

            // On turn 0 with 2 actions, a cost-1 cell worth more than 1 point may be taken.
            Assert.True(mapa.esOcupable(rich, 0, 2, 1));
            // Turn 0 refuses a cell worth 1 point, a cell of cost 0, and a cost-2 cell when only 1
            // action is left.
            Assert.False(mapa.esOcupable(Free(c => mapa.dameCoste(c) > 0 && mapa.damePuntos(c) == 1), 0, 2, 1));
            Assert.False(mapa.esOcupable(Free(c => mapa.dameCoste(c) == 0), 0, 2, 1));
            Assert.False(mapa.esOcupable(Free(c => mapa.dameCoste(c) == 2 && mapa.damePuntos(c) > 1), 0, 1, 1));

            mapa.ponBando(rich, 1);
            // A cell that side 1 owns cannot be taken by side 2.
            Assert.False(mapa.esOcupable(rich, 0, 2, 2));
            var beside = mapa.dameCoordAdyacentes(rich).First(c => mapa.dameBando(c) == 0 && mapa.dameCoste(c) > 0);
            // On turn 1, side 1 may take a free cell beside its own, while side 2, with no cell
            // next to it, may not.
            Assert.True(mapa.esOcupable(beside, 1, 2, 1));
            Assert.False(mapa.esOcupable(beside, 1, 2, 2));
            // After turn 0, side 1 is refused a cell with no side-1 neighbour.
            Assert.False(mapa.esOcupable(Free(c => mapa.dameCoste(c) > 0 && !mapa.dameCoordAdyacentes(c).Any(a => mapa.dameBando(a) == 1)), 1, 2, 1));
        }

        [Fact]
        public void ScoresSetTheTargetAndTheWinnerIsTheFirstOfTheBest()
        {
            Play(Scenario.Tuareg, 3);
            var mapa = Gestor.mapa;
            // There is no winner before anyone scores.
            Assert.Null(Gestor.DameGanador());

            // A cell whose worth another free cell shares, for the tie below.
            var cell = Playable().First(c => mapa.GetMapInfoHexesForSave().Keys.Any(f => f != c && mapa.dameBando(f) == 0 && mapa.damePuntos(f) == mapa.damePuntos(c)));
            Click(cell);
            int owned = Gestor.jugadores.Sum(j => j.puntosJugador);
            Assert.Equal(mapa.damePuntos(cell), Human.puntosJugador);
            // The target is expected to be the points still free plus one, e.g. 40 on the map with
            // 3 owned gives 38.
            Assert.Equal(0 + (mapa.damePuntosTotal() - owned) + 1, Gestor.PuntosParaGanar);

            var other = Gestor.jugadores.Last(j => j != Human);
            mapa.ponBando(Free(c => mapa.damePuntos(c) == mapa.damePuntos(cell)), other.bandoJugador);
            // With equal scores, the winner is whichever of the two comes first in jugadores.
            Assert.Same(Gestor.jugadores.First(j => j == Human || j == other), Gestor.DameGanador());
        }

        [Fact]
        public void TheGameEndsWhenTheRunnerUpCanNoLongerCatchUp()
        {
            Play(Scenario.Tuareg, 2);
            var mapa = Gestor.mapa;
            var last = Playable().First();
            // All land but one playable cell goes to the human beforehand, and that alone does not
            // end the game.
            foreach (var c in mapa.GetMapInfoHexesForSave().Keys.Where(c => c != last && mapa.dameCoste(c) > 0))
                mapa.ponBando(c, Human.bandoJugador);
            Assert.False(Gestor.finalPartida);

            Click(last);

            Assert.True(Gestor.finalPartida);
            Assert.Same(Human, Gestor.DameGanador());
        }

        [Fact]
        public void AFullBoardEndsTheGameOnATieAndTheEarlierPlayerWins()
        {
            Play(Scenario.Tuareg, 3);
            var mapa = Gestor.mapa;
            var last = Playable().First();
            // The human, first and with the last cell, and the second player share the lead; the third has the rest.
            int lead = (mapa.damePuntosTotal() + 2) / 3;
            var needs = new[] { lead - mapa.damePuntos(last), lead };
            foreach (var c in mapa.GetMapInfoHexesForSave().Keys.Where(c => c != last && mapa.damePuntos(c) > 0).OrderByDescending(mapa.damePuntos))
            {
                // Taking the largest cells first, each cell goes to the first of the two shares it
                // still fits in; a cell that fits neither goes to player 2.
                int j = System.Array.FindIndex(needs, n => n >= mapa.damePuntos(c));
                if (j >= 0) needs[j] -= mapa.damePuntos(c);
                mapa.ponBando(c, Gestor.jugadores[j >= 0 ? j : 2].bandoJugador);
            }
            // Both shares must come out exact, or the tie this test needs was not built.
            Assert.Equal(new[] { 0, 0 }, needs);

            Click(last);

            Assert.True(Gestor.finalPartida);
            Assert.Equal(Gestor.jugadores[0].puntosJugador, Gestor.jugadores[1].puntosJugador);
            Assert.Same(Human, Gestor.DameGanador());
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void EachComputerLevelPicksALegalCell(int nivel)
        {
            var mapa = Play(Scenario.Hielo, 2).mapa;
            // The rival has no cell to meet, as when it is shut in: the search still ends.
            foreach (var inicio in new[] { true, false })
            {
                // Turn 0, 2 actions, side 2; the first pass sets inicio and the second does not.
                var candidatos = mapa.dameCandidatosInicialesIA(0, 2, 2);
                var elegida = mapa.damecasillaIA(0, 2, 2, 1, 2, candidatos, nivel, inicio);
                Assert.Contains(elegida, candidatos);
                // The chosen cell goes to side 2, so the second pass runs on a map where it is
                // taken.
                mapa.ponBando(elegida, 2);
            }
            var despues = mapa.dameCandidatosInicialesIA(1, 2, 2);
            var siguiente = mapa.damecasillaIA(1, 2, 2, 1, 2, despues, nivel);
            Assert.Contains(siguiente, despues);
            // The turn-1 choice must also pass the placement rule for side 2.
            Assert.True(mapa.esOcupable(siguiente, 1, 2, 2));
        }
    }
}
