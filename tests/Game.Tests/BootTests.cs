/*
 * Checks startup and settings persistence: a boot run past the cut-off quits while Boot is still
 * the active scene, and settings saved by one SettingsManager are read back by a new one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        [Fact]
        public void StartPastTheDateQuitsWithoutLoadingTheMainMenu()
        {
            Engine.Run(0, 300);

            Assert.True(Engine.QuitRequested);
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);
            Assert.Contains("La fecha actual es posterior al 1 de Noviembre de 2023. Cerrando el juego.", Log);
        }

        [Fact]
        public void SavedSettingsAreReadBackByTheNextSettingsManager()
        {
            var settings = new GameObject("Managers").AddComponent<SettingsManager>();
            settings.SetDifficultyLevel(NivelDificultad.Dificil);
            settings.SetResolution(720, 1280);
            settings.SetFullScreen(false);
            settings.ApplyAndSaveChanges();
            // Only what ApplyAndSaveChanges stored survives this reset; the language was never set
            // and is expected back as es.
            Engine.Reset();

            var next = new GameObject("Managers").AddComponent<SettingsManager>();

            Assert.Equal(NivelDificultad.Dificil, next.DifficultyLevel);
            Assert.Equal(720, next.Height);
            Assert.False(next.CurrentSettings.FullScreen);
            Assert.Equal("es", next.CurrentSettings.Language.Identifier.Code);
        }
    }
}
