using SimpleFileBrowser;
using UIControls;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The New Game and Settings screens and the string table, in the Main Menu scene as the host builds it.
    /// Each screen is opened with ShowScreen, as the menu's button does.
    /// </summary>
    public class MenuTests : EngineTest
    {
        static VisualElement Open<T>() where T : MenuScreen
        {
            SceneManager.LoadScene("Main Menu");
            Engine.Step();
            Object.FindObjectOfType<T>().ShowScreen();
            return Object.FindObjectOfType<UIDocument>().rootVisualElement.Q(typeof(T).Name);
        }

        [Fact]
        public void PickingAScenarioShowsItsNameAndOptionsAndGenerateGivesItWithThePlayers()
        {
            var screen = Open<NewGameScreen>();
            MapCreationInfo generated = null;
            Object.FindObjectOfType<NewGameScreen>().GenerateClicked += info => generated = info;
            var generate = screen.Q<Button>("Generate__button");

            Assert.False(PointerInput.Click(generate));
            Assert.True(screen.Q("OptionsPanelColumnOne").style.visibility == Visibility.Hidden);

            Assert.True(PointerInput.Click(screen.Q("MayaPanel")));
            Assert.Equal("Maya", screen.Q<Label>("Scenario__label").text);
            Assert.True(screen.Q("OptionsPanelColumnOne").style.visibility == Visibility.Visible);
            screen.Q<DropdownField>("Players__dropDown").value = "5";
            Assert.True(PointerInput.Click(generate));

            Assert.Equal(Scenario.Maya, generated.Scenario);
            Assert.Equal(5, generated.Players);
        }

        [Fact]
        public void TheDifficultyListIsInTheSelectedLanguage()
        {
            PlayerPrefs.SetInt("IALevel", 3);
            var level = Open<NewGameScreen>().Q<DropdownField>("IALevel__DropdownField");

            Assert.Equal(new[] { "Muy fácil", "Fácil", "Normal", "Avanzado", "Difícil", "Muy difícil" }, level.choices);
            Assert.Equal("Difícil", level.value);

            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("en");

            Assert.Equal("Very easy", level.choices[0]);
            Assert.Equal("Hard", level.value);
        }

        [Fact]
        public void AMissingKeyShowsAsTheKeyAndArgumentsAreFormatted()
        {
            Assert.Equal("NOSUCHKEY", LocalizationService.LocalizeUIString("NOSUCHKEY"));
            Assert.Equal("El jugador 3 ha cerrado 2 hexágonos",
                LocalizationService.LocalizeUIString("PLAYERCLOSESBOLSA", LocalizationSettings.AvailableLocales.GetLocale("es"),
                    FallbackBehavior.DontUseFallback, 3, 2));
            Assert.Equal(Scenario.None, GameUtilities.GetEnumValueFromString<Scenario>("Maya_"));
        }

        [Fact]
        public void SettingsShowTheCurrentValues()
        {
            PlayerPrefs.SetString("Language", "en");
            PlayerPrefs.SetInt("Width", 1280);
            PlayerPrefs.SetInt("Height", 720);
            PlayerPrefs.SetString("FullScreen", "False");
            PlayerPrefs.SetString("PersistentPopUps", "False");
            PlayerPrefs.SetInt("IALevel", 3);
            PlayerPrefs.SetInt("StartPosition", 1);
            PlayerPrefs.SetString("SavePath", DataPath);

            var screen = Open<SettingsScreen>();

            Assert.Equal("English", screen.Q<DropdownField>("Language__DropdownField").value);
            Assert.Equal("1280 x 720", screen.Q<DropdownField>("Resolution__DropdownField").value);
            Assert.False(screen.Q<SlideToggle>("FullScreen__Toggle").value);
            Assert.False(screen.Q<SlideToggle>("PersistentPopups__Toggle").value);
            Assert.Equal("Very hard", screen.Q<DropdownField>("IALevel__DropdownField").value);
            Assert.Equal(DataPath, screen.Q<TextField>("SaveFolder__field").value);
        }

        [Fact]
        public void ApplyMakesTheChangesCurrentAndSavesThem()
        {
            var screen = Open<SettingsScreen>();
            screen.Q<DropdownField>("Language__DropdownField").value = "English";
            screen.Q<DropdownField>("Resolution__DropdownField").value = "1280 x 720";
            screen.Q<DropdownField>("IALevel__DropdownField").value = "Difícil";
            Assert.True(PointerInput.Click(screen.Q<SlideToggle>("FullScreen__Toggle")));
            FileBrowser.NextPick = new[] { DataPath };
            Assert.True(PointerInput.Click(screen.Q<Button>("SaveFolder__button")));
            Engine.Step();
            Engine.Step();
            Assert.Equal(DataPath, screen.Q<TextField>("SaveFolder__field").value);

            Assert.True(PointerInput.Click(screen.Q<Button>("Apply__button")));

            Assert.Equal("en", LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Equal(1280, Screen.width);
            Assert.False(Screen.fullScreen);
            Assert.Equal(NivelDificultad.Dificil, SettingsManager.Instance.DifficultyLevel);
            Assert.Equal(DataPath, SettingsManager.Instance.SavePath);
            Engine.Reset();
            Assert.Equal("en", PlayerPrefs.GetString("Language"));
            Assert.Equal(3, PlayerPrefs.GetInt("IALevel"));
            Assert.Equal(0, PlayerPrefs.GetInt("StartPosition"));
            Assert.Equal(720, PlayerPrefs.GetInt("Height"));
        }

        [Fact]
        public void RevertPutsTheControlsBackAndDropsTheChanges()
        {
            var screen = Open<SettingsScreen>();
            var language = screen.Q<DropdownField>("Language__DropdownField");
            var level = screen.Q<DropdownField>("IALevel__DropdownField");
            var fullScreen = screen.Q<SlideToggle>("FullScreen__Toggle");
            var popUps = screen.Q<SlideToggle>("PersistentPopups__Toggle");
            language.value = "English";
            level.value = "Difícil";
            PointerInput.Click(fullScreen);
            PointerInput.Click(popUps);

            Assert.True(PointerInput.Click(screen.Q<Button>("Revert__button")));
            Assert.Equal("español", language.value);
            Assert.Equal("Normal", level.value);
            Assert.True(fullScreen.value);
            Assert.True(popUps.value);

            PointerInput.Click(screen.Q<Button>("Apply__button"));
            Assert.Equal("es", LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Equal(NivelDificultad.Normal, SettingsManager.Instance.DifficultyLevel);
            Assert.True(SettingsManager.Instance.PersistentPopUps);

            Assert.True(PointerInput.Click(screen.Q<Button>("Close__button")));
            Assert.True(screen.style.display == DisplayStyle.None);
        }
    }
}
