/*
 * Checks what a played scene shows: how units move and face, the camera's scroll and zoom limits,
 * the heat map toggle and the ColorChanger fade. Inputs are set through the test Input, and frames
 * run through Engine at a fixed captureDeltaTime, so game time is exact. The ColorChanger test
 * needs no scenario and builds its sprite on its own.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScenarioViewTests : ScenarioTest
    {
        [Fact]
        public void UnitsWalkBetweenTheirPlayersCells()
        {
            Play(Scenario.Tuareg, 2);
            Click(Playable().First());
            // Playing on to turn 3 leaves the human's unit on the board before its movement is
            // timed.
            PlayUntil(() => Gestor.Turno == 3);
            var unit = Object.FindObjectsOfType<Unidad>().First(u => u.bando == Human.bandoJugador);
            var start = unit.transform.position;

            Time.captureDeltaTime = 1f / 30;
            // 600 frames at 1/30 s each make 20 seconds of game time.
            Engine.RunUntil(() => false, 600);

            Assert.NotEqual(start, unit.transform.position);
            // The unit's destination must be a cell of the human's side.
            Assert.Equal(Human.bandoJugador, Gestor.mapa.dameBando(Gestor.grid.WorldToCell(unit.destino)));
        }

        [Fact]
        public void AUnitWithNoWayOutTurnsOneStepAndFacesItsNewHeading()
        {
            Play(Scenario.Tuareg, 2);
            var cell = Playable().First();
            Click(cell);
            var unit = Object.FindObjectsOfType<Unidad>().First(u => u.bando == Human.bandoJugador);
            // Placed on its own cell and facing NW, the unit is expected to turn one step to NE
            // and fire the NE trigger.
            unit.transform.position = Gestor.grid.CellToWorld(cell);
            unit.direccion = "NW";

            Gestor.mapa.dameNuevaDireccion(unit.gameObject, unit.bando);

            Assert.Equal(("NE", "NE"), (unit.direccion, unit.animator.Triggers.Last()));
        }

        [Fact]
        public void TheCameraScrollsAndZoomsWithinTheMap()
        {
            Play(Scenario.Hielo, 6);
            var camara = Object.FindObjectOfType<Camara>();
            var camera = Camera.main;
            // The size before any zoom, to compare with after zooming back out.
            float full = camera.orthographicSize;

            Input.SetAxis("Mouse ScrollWheel", 1);
            Engine.RunUntil(() => false, 20);
            // Twenty frames of scrolling in must reach the lower limit alturaMin.
            Assert.Equal(camara.alturaMin, camera.orthographicSize);

            Input.SetAxis("Mouse ScrollWheel", 0);
            Input.SetAxis("Horizontal", 1);
            Input.SetAxis("Vertical", 1);
            Engine.RunUntil(() => false, 20);
            Input.SetAxis("Horizontal", 0);
            Input.SetAxis("Vertical", 0);
            var p = camera.transform.position;
            // Panned into the top-right corner, the camera's centre stops half a view from the
            // edges; the half-width is orthographicSize times the screen's aspect, e.g. size 5 at
            // 16:9 stops at maxX - 8.889. Both are compared to 3 decimal places.
            Assert.Equal(camara.maxX - camera.orthographicSize * Screen.width / Screen.height, p.x, 3);
            Assert.Equal(camara.maxY - camera.orthographicSize, p.y, 3);

            Input.SetAxis("Mouse ScrollWheel", -1);
            Engine.RunUntil(() => false, 20);
            Input.SetAxis("Mouse ScrollWheel", 0);
            // Scrolling out must return the camera to its first size.
            Assert.Equal(full, camera.orthographicSize);
        }

        [Fact]
        public void KeyCTogglesTheHeatMap()
        {
            Play(Scenario.Tuareg, 2);

            Input.PressKey("c");
            Engine.Step();
            // The heat map's objects carry the EditorOnly tag, and a second press removes them.
            Assert.NotEmpty(GameObject.FindGameObjectsWithTag("EditorOnly"));

            Input.PressKey("c");
            Engine.Step();
            Assert.Empty(GameObject.FindGameObjectsWithTag("EditorOnly"));
        }

        [Fact]
        public void ColorChangerFadesBetweenGreys()
        {
            var renderer = new GameObject("Sprite", typeof(SpriteRenderer), typeof(ColorChanger)).GetComponent<SpriteRenderer>();
            Time.captureDeltaTime = 0.1f;
            Engine.Step();
            var first = renderer.material.color;
            // Twelve more frames at 0.1 s add 1.2 seconds.
            Engine.RunUntil(() => false, 12);

            var c = renderer.material.color;
            Assert.NotEqual(first, c);
            // The colour must have changed while keeping red, green and blue equal.
            Assert.True(c.r == c.g && c.g == c.b);
        }
    }
}
