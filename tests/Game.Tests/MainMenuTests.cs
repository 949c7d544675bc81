using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The main menu's buttons through MainMenuScreensManager, in the Main Menu scene as the host builds it.
    /// </summary>
    public class MainMenuTests : EngineTest
    {
        static VisualElement OpenMainMenu()
        {
            SceneManager.LoadScene("Main Menu");
            Engine.Step();
            return Object.FindObjectOfType<UIDocument>().rootVisualElement;
        }

        [Fact]
        public void EachButtonShowsItsScreenAndHidesTheOthers()
        {
            var root = OpenMainMenu();
            var screens = new[] { "NewGameScreen", "SettingsScreen", "LoadGameScreen" };
            foreach (var (button, shown) in new[] { ("NewGameButton", "NewGameScreen"), ("SettingsButton", "SettingsScreen"), ("LoadGameButton", "LoadGameScreen") })
            {
                Assert.True(PointerInput.Click(root.Q(button)));
                foreach (var screen in screens)
                    Assert.Equal(screen == shown, root.Q(screen).style.display == DisplayStyle.Flex);
            }
        }

        [Fact]
        public void ContinueIsEnabledOnlyWhileAGameIsCurrent()
        {
            SavedGame.current = null;
            Assert.False(OpenMainMenu().Q("ContinueButton").enabledSelf);

            SavedGame.current = (SavedGame)RuntimeHelpers.GetUninitializedObject(typeof(SavedGame));
            Assert.True(OpenMainMenu().Q("ContinueButton").enabledSelf);
            SavedGame.current = null;
        }
    }
}
