/*
 * Loads two test scenes in the engine host, advances a frame and inspects the tilemaps they draw;
 * the second test also clicks each mouse button at one grid cell and follows a unit as it walks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Xunit;

namespace Game.Tests
{
    public class MapTestScenesTests : EngineTest
    {
        /// <summary>
        /// Single fails the test if no tilemap, or more than one, has the given name.
        /// </summary>
        static Tilemap Tilemap(string name) => Object.FindObjectsOfType<Tilemap>().Single(t => t.name == name);

        [Fact]
        public void MapaTestDrawsSeaLandCoastAndRivers()
        {
            SceneManager.LoadScene("MapaTest");
            Engine.Step();

            var tierra = Tilemap("TilemapTierra");
            var names = tierra.Cells.Select(c => tierra.GetTile(c).name).ToList();
            Assert.True(Tilemap("TilemapMar").Count > 0);
            Assert.Contains(names, n => n.StartsWith("hexPlains"));
            Assert.Contains(names, n => n.Contains("Coast"));
            Assert.True(Tilemap("TilemapRio").Count > 0);
        }

        [Fact]
        public void GestorTilesTestPlacesBannersWalksCartsAndPaints()
        {
            SceneManager.LoadScene("GestorTilesTest");
            Engine.Step();
            var grid = Object.FindObjectOfType<Grid>();
            var camera = Camera.main;
            var cell = new Vector3Int(2, 3, 0);
            var screen = camera.WorldToScreenPoint(grid.CellToWorld(cell));

            // Button 0 places a banner, button 1 sends the walker off and button 2 paints the
            // clicked cell, all at the same screen point.
            Input.Click(0, screen);
            Engine.Step();
            var banner = GameObject.FindObjectsOfType<SpriteRenderer>().Single(r => r.name.StartsWith("Estandarte"));
            Assert.Equal(cell, grid.WorldToCell(banner.transform.position));

            Input.Click(1, screen);
            Engine.Step();
            var walker = Object.FindObjectOfType<UnidadTest>();
            var firstStep = walker.destino;
            // The first step lies one cell width from the clicked cell, compared to two decimal
            // places.
            Assert.Equal(grid.cellSize.x, Vector2.Distance(grid.CellToWorld(cell), firstStep), 2);
            Engine.RunUntil(() => walker.destino != firstStep, 200);
            Assert.Equal(firstStep, walker.transform.position);

            Input.Click(2, screen);
            Engine.Step();
            Assert.Equal("tile", Tilemap("Tilemap").GetTile(cell).name);
        }
    }
}
