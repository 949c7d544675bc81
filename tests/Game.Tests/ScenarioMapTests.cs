/*
 * Builds each scenario map on its own, without a scene, and checks the shapes its generator draws.
 * Genera makes the camera, the grid and its TilemapTierra child that the map needs, adds the map
 * type under test and starts it for two players with a fixed seed, so each run draws the same map.
 * The tests read cells from GetMapInfoHexesForSave, where an x of 0 marks an impassable cell and y
 * tells the cell's kind. Unidas checks whether a set of cells is connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules the Nilo, Feudal, Maya, Vikingo and Hielo maps add, on maps drawn for two players.
    /// </summary>
    public class ScenarioMapTests : EngineTest
    {
        static Mapa Genera(Type tipo, int seed = 1)
        {
            // The camera object is made first and tagged MainCamera so that Camera.main finds it.
            new GameObject("Main Camera", typeof(Camera), typeof(Camara)) { tag = "MainCamera" };
            var grid = new GameObject("Grid", typeof(Grid));
            new GameObject("TilemapTierra", typeof(Tilemap)).transform.SetParent(grid.transform);
            var mapa = Scenes.WithTiles((Mapa)new GameObject("Gestor").AddComponent(tipo));
            mapa.grid = grid.GetComponent<Grid>();
            // Two players; the seed fixes the draw, so a seed that fails a test fails it on every
            // run.
            mapa.Inicia(2, seed);
            return mapa;
        }

        // The cells reached from the first one through neighbours among them.
        static HashSet<Vector3Int> Unidas(Mapa mapa, IEnumerable<Vector3Int> celdas)
        {
            // Breadth-first walk from an arbitrary first cell over cells of the set only; an empty
            // set throws at First.
            var todas = celdas.ToHashSet();
            var vistas = new HashSet<Vector3Int> { todas.First() };
            var cola = new Queue<Vector3Int>(vistas);
            while (cola.Count > 0)
                foreach (var v in mapa.dameCoordAdyacentes(cola.Dequeue()))
                    if (todas.Contains(v) && vistas.Add(v)) cola.Enqueue(v);
            return vistas;
        }

        [Theory]
        [InlineData(typeof(MapaNilo))]
        [InlineData(typeof(MapaFeudal))]
        [InlineData(typeof(MapaMaya))]
        [InlineData(typeof(MapaVikingo))]
        public void LandIsOnePieceWithImpassableCellsAndChoicesForTheFirstTurn(Type tipo)
        {
            var mapa = Genera(tipo);
            var celdas = mapa.GetMapInfoHexesForSave();
            // Cells with x 0 are the impassable ones; every other cell counts as passable land.
            var pasables = celdas.Where(c => c.Value.x > 0).Select(c => c.Key).ToList();

            // If the walk from one passable cell reaches them all, the land is in one piece.
            Assert.Equal(pasables.Count, Unidas(mapa, pasables).Count);
            Assert.Contains(celdas.Values, v => v.x == 0);
            Assert.All(celdas.Values.Where(v => v.x == 0), v => Assert.Equal(0, v.y));
            // Side 1 must have at least one choice on turn 0 at the first turn's cost.
            Assert.NotEmpty(mapa.dameCandidatosInicialesIA(0, mapa.dameCosteTurnoInicial(), 1));
        }

        [Fact]
        public void NiloRiverRunsTheValleyAndTheBestFarmsLieOnItsBanks()
        {
            var mapa = Genera(typeof(MapaNilo));
            var celdas = mapa.GetMapInfoHexesForSave();
            var rio = celdas.Where(c => c.Value.x == 2).Select(c => c.Key).ToList();

            Assert.Equal(rio.Count, Unidas(mapa, rio).Count);
            // The river starts at most one column in from the west edge and ends at most one
            // column from the east edge.
            Assert.InRange(rio.Min(c => c.x) - celdas.Keys.Min(c => c.x), 0, 1);
            Assert.InRange(celdas.Keys.Max(c => c.x) - rio.Max(c => c.x), 0, 1);
            // Every cell of kind 3 must touch a river cell.
            Assert.All(celdas.Where(c => c.Value.y == 3), c => Assert.Contains(mapa.dameCoordAdyacentes(c.Key), rio.Contains));
        }

        [Fact]
        public void FeudalCastlesStandOnHillsBesideTheMountainsOnePerPlayer()
        {
            // Seed 128 draws the Feudal map used for these checks.
            var mapa = Genera(typeof(MapaFeudal), 128);
            var castillos = mapa.GetMapInfoHexesForSave().Where(c => c.Value.y == 3).ToList();

            Assert.Equal(2, castillos.Count);
            Assert.All(castillos, c => Assert.Equal(2, c.Value.x));
            // Each castle borders at least one cell of cost 0.
            Assert.All(castillos, c => Assert.Contains(mapa.dameCoordAdyacentes(c.Key), v => mapa.dameCoste(v) == 0));
        }

        [Fact]
        public void MayaRaisesPyramidsOnAThirdOfTheCenotes()
        {
            var valores = Genera(typeof(MapaMaya)).GetMapInfoHexesForSave().Values;
            int piramides = valores.Count(v => v.y == 3);

            Assert.NotEqual(0, piramides);
            // Integer division, e.g. 6 plain cenotes and 3 pyramids give (6 + 3) / 3 = 3.
            Assert.Equal((valores.Count(v => v.y == 2) + piramides) / 3, piramides);
        }

        [Fact]
        public void AMapDrawnAgainHasOneLandTilePerLandCell()
        {
            // Seed 44 makes the generator start over, as the log line checked below shows.
            var celdas = Genera(typeof(MapaMaya), 44).GetMapInfoHexesForSave();

            Assert.Contains("REINICIANDO CREACION DE MAPA", Log);
            var tiles = UnityEngine.Object.FindObjectOfType<Tilemap>().Cells.ToList();
            // After the redraw the tilemap holds exactly one tile per map cell, with none left
            // from the first try.
            Assert.Equal(celdas.Count, tiles.Count);
            Assert.All(tiles, c => Assert.True(celdas.ContainsKey(c)));
        }

        [Fact]
        public void HieloIceHasOnlyItsOwnLandforms()
        {
            var hielo = Genera(typeof(MapaHielo)).GetMapSettingsForSave().SettingsBiome.Single(b => b.Name == "HIELO");

            Assert.Equal(3, hielo.Landforms.Count);
        }

        [Fact]
        public void VikingoHarboursAreTheVillagesOnTheCoast()
        {
            var mapa = Genera(typeof(MapaVikingo));
            var celdas = mapa.GetMapInfoHexesForSave();
            // A cell counts as coast when any of its neighbours has cost -1.
            bool costa(Vector3Int c) => mapa.dameCoordAdyacentes(c).Any(v => mapa.dameCoste(v) == -1);

            Assert.Contains(celdas.Values, v => v.y == 3);
            Assert.All(celdas.Where(c => c.Value.y == 3), c => Assert.True(costa(c.Key)));
            // Cells of kind 2 must never touch the coast.
            Assert.All(celdas.Where(c => c.Value.y == 2), c => Assert.False(costa(c.Key)));
        }
    }
}
