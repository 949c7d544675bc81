/*
 * Drives the Main Menu scene's UI Toolkit document with simulated pointer clicks. MenuTests covers
 * screen switching, the localized string table and the Settings screen's show, apply and revert
 * cycle, writing PlayerPrefs before the scene loads so the screens start from known values.
 * MenuGameTests builds on ScenarioTest to enter games through New Game, Load Game and Continue,
 * writing saves with SaveGamesManager from the live Gestor state. MainMenu is the shared entry
 * point, also used by the online tests.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using SimpleFileBrowser;
using UIControls;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu, its Settings screen and the string table, in the Main Menu scene as the host builds it.</summary>
    public class MenuTests : EngineTest
    {
        /// <summary>Loads the Main Menu scene and clicks one of its buttons; the document's root.</summary>
        internal static VisualElement MainMenu(string button = null)
        {
            // Loading the scene again replaces the previous menu, so callers must use the root
            // returned by the latest call, as the Load Game test does.
            SceneManager.LoadScene("Main Menu");
            Engine.Step();
            var root = Object.FindObjectOfType<UIDocument>().rootVisualElement;
            // PointerInput.Click returns whether the element took the click; the New Game test
            // expects false from Generate before a scenario is picked, so asserting true here
            // fails on a button that refuses it.
            if (button != null)
                Assert.True(PointerInput.Click(root.Q(button)));
            return root;
        }

        [Fact]
        public void EachButtonShowsItsScreenAndHidesTheOthers()
        {
            var root = MainMenu();
            var screens = new[] { "NewGameScreen", "SettingsScreen", "LoadGameScreen" };
            foreach (var shown in screens)
            {
                // Each screen's button is found by name, so NewGameScreen pairs with
                // NewGameButton.
                Assert.True(PointerInput.Click(root.Q(shown.Replace("Screen", "Button"))));
                // Exactly the clicked screen has display Flex; the other two must not.
                Assert.All(screens, s => Assert.Equal(s == shown, root.Q(s).style.display == DisplayStyle.Flex));
            }
        }

        [Fact]
        public void TheDifficultyListIsInTheSelectedLanguage()
        {
            // Written before MainMenu loads the scene; the stored 3 is expected to appear as
            // Difícil, the fifth choice.
            PlayerPrefs.SetInt("IALevel", 3);
            var level = MainMenu("NewGameButton").Q("NewGameScreen").Q<DropdownField>("IALevel__DropdownField");

            Assert.Equal(new[] { "Muy fácil", "Fácil", "Normal", "Avanzado", "Difícil", "Muy difícil" }, level.choices);
            Assert.Equal("Difícil", level.value);

            // Changing the locale after the dropdown exists must retranslate both its choices and
            // its current value without reloading the scene.
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("en");

            Assert.Equal("Very easy", level.choices[0]);
            Assert.Equal("Hard", level.value);
        }

        [Fact]
        public void AMissingKeyShowsAsTheKeyAndArgumentsAreFormatted()
        {
            // An unknown key comes back as the key itself, and the arguments 3 and 2 fill the
            // translated sentence in that order.
            Assert.Equal("NOSUCHKEY", LocalizationService.LocalizeUIString("NOSUCHKEY"));
            Assert.Equal("El jugador 3 ha cerrado 2 hexágonos",
                LocalizationService.LocalizeUIString("PLAYERCLOSESBOLSA", null, FallbackBehavior.DontUseFallback, 3, 2));
            // A name that matches no member of Scenario yields Scenario.None instead of throwing.
            Assert.Equal(Scenario.None, GameUtilities.GetEnumValueFromString<Scenario>("Maya_"));
        }

        [Fact]
        public void SettingsShowTheCurrentValues()
        {
            // Every setting the screen shows is stored first, so the assertions below check that
            // the screen reads PlayerPrefs rather than its defaults.
            PlayerPrefs.SetString("Language", "en");
            PlayerPrefs.SetInt("Width", 1280);
            PlayerPrefs.SetInt("Height", 720);
            PlayerPrefs.SetString("FullScreen", "False");
            PlayerPrefs.SetString("PersistentPopUps", "False");
            PlayerPrefs.SetInt("IALevel", 3);
            PlayerPrefs.SetInt("StartPosition", 1);
            PlayerPrefs.SetString("SavePath", DataPath);

            var screen = MainMenu("SettingsButton").Q("SettingsScreen");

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
            var screen = MainMenu("SettingsButton").Q("SettingsScreen");
            screen.Q<DropdownField>("Language__DropdownField").value = "English";
            screen.Q<DropdownField>("Resolution__DropdownField").value = "1280 x 720";
            screen.Q<DropdownField>("IALevel__DropdownField").value = "Difícil";
            Assert.True(PointerInput.Click(screen.Q<SlideToggle>("FullScreen__Toggle")));
            // NextPick answers the next folder dialog with DataPath, so the browse button
            // completes without user input; the engine is stepped twice before the field is
            // checked.
            FileBrowser.NextPick = new[] { DataPath };
            Assert.True(PointerInput.Click(screen.Q<Button>("SaveFolder__button")));
            Engine.Step();
            Engine.Step();
            Assert.Equal(DataPath, screen.Q<TextField>("SaveFolder__field").value);
            Assert.Equal(DataPath, SettingsManager.Instance.SavePath);

            Assert.True(PointerInput.Click(screen.Q<Button>("Apply__button")));

            Assert.Equal("en", LocalizationSettings.SelectedLocale.Identifier.Code);
            // The full-screen toggle starts on, as the revert test shows, so the single click
            // earlier turns full screen off.
            Assert.Equal(1280, Screen.width);
            Assert.False(Screen.fullScreen);
            Assert.Equal(NivelDificultad.Dificil, SettingsManager.Instance.DifficultyLevel);
            // These reads follow Engine.Reset, and Apply is expected to have stored Difícil as 3
            // and the 720 height from the chosen resolution.
            Engine.Reset();
            Assert.Equal("en", PlayerPrefs.GetString("Language"));
            Assert.Equal(3, PlayerPrefs.GetInt("IALevel"));
            Assert.Equal(0, PlayerPrefs.GetInt("StartPosition"));
            Assert.Equal(720, PlayerPrefs.GetInt("Height"));
        }

        [Fact]
        public void RevertPutsTheControlsBackAndDropsTheChanges()
        {
            var screen = MainMenu("SettingsButton").Q("SettingsScreen");
            var language = screen.Q<DropdownField>("Language__DropdownField");
            var level = screen.Q<DropdownField>("IALevel__DropdownField");
            var fullScreen = screen.Q<SlideToggle>("FullScreen__Toggle");
            var popUps = screen.Q<SlideToggle>("PersistentPopups__Toggle");
            // Four controls are changed without applying; Revert must restore each to the current
            // settings: Spanish, Normal and both toggles on.
            language.value = "English";
            level.value = "Difícil";
            PointerInput.Click(fullScreen);
            PointerInput.Click(popUps);

            Assert.True(PointerInput.Click(screen.Q<Button>("Revert__button")));
            Assert.Equal("español", language.value);
            Assert.Equal("Normal", level.value);
            Assert.True(fullScreen.value);
            Assert.True(popUps.value);

            // Applying after a revert keeps the original language, difficulty and pop-up setting,
            // showing the reverted edits were dropped rather than held.
            PointerInput.Click(screen.Q<Button>("Apply__button"));
            Assert.Equal("es", LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Equal(NivelDificultad.Normal, SettingsManager.Instance.DifficultyLevel);
            Assert.True(SettingsManager.Instance.PersistentPopUps);

            Assert.True(PointerInput.Click(screen.Q<Button>("Close__button")));
            Assert.True(screen.style.display == DisplayStyle.None);
        }
    }

    /// <summary>The main menu's ways into a game: New Game, Load Game and Continue.</summary>
    public class MenuGameTests : ScenarioTest
    {
        /// <summary>
        /// The rows of a list view are the children of its ScrollView's content container, one
        /// element per row.
        /// </summary>
        static VisualElement Rows(VisualElement screen) => screen.Q<ListView>().Q<ScrollView>().contentContainer;

        /// <summary>
        /// Saves the running game under the given name, tagged with the Tuareg scenario, from
        /// Gestor's map, jugadores, turn, actions and player fields.
        /// </summary>
        void Save(string name) => SaveGamesManager.SaveGame(name, "Tuareg", Gestor.mapa, Gestor.jugadores, Gestor.Turno,
            Gestor.AccionesTurnoActual, Gestor.JugadorActual, Gestor.miJugador);

        [Fact]
        public void NewGameStartsThePickedScenarioWithThePlayersAndDifficulty()
        {
            var screen = MenuTests.MainMenu("NewGameButton").Q("NewGameScreen");
            var generate = screen.Q<Button>("Generate__button");
            // With no scenario chosen Generate refuses the click and the options column stays
            // hidden.
            Assert.False(PointerInput.Click(generate));
            Assert.True(screen.Q("OptionsPanelColumnOne").style.visibility == Visibility.Hidden);
            // An element added inside TuaregPanel takes the click too, so a click on any child of
            // a panel selects that panel's scenario.
            var image = new VisualElement();
            screen.Q("TuaregPanel").Add(image);
            Assert.True(PointerInput.Click(image));
            Assert.Equal("Tuareg", screen.Q<Label>("Scenario__label").text);

            Assert.True(PointerInput.Click(screen.Q("MayaPanel")));
            Assert.Equal("Maya", screen.Q<Label>("Scenario__label").text);
            Assert.True(screen.Q("OptionsPanelColumnOne").style.visibility == Visibility.Visible);
            screen.Q<DropdownField>("Players__dropDown").value = "5";
            screen.Q<DropdownField>("IALevel__DropdownField").value = "Difícil";
            // SavedGame.current is set to a bare object so the last assertion can show that
            // starting a new game sets it back to null.
            SavedGame.current = (SavedGame)RuntimeHelpers.GetUninitializedObject(typeof(SavedGame));
            Assert.True(PointerInput.Click(generate));
            Engine.Step();

            Assert.Equal("Maya", SceneManager.GetActiveScene().name);
            // The five players chosen in the dropdown reach the loaded scene's Gestor, and Difícil
            // is saved as 3.
            Assert.Equal(5, Object.FindObjectOfType<Gestor>().jugadores.Length);
            Assert.Equal(NivelDificultad.Dificil, SettingsManager.Instance.DifficultyLevel);
            Assert.Equal(3, PlayerPrefs.GetInt("IALevel"));
            Assert.Null(SavedGame.current);
        }

        [Fact]
        public void LoadGameListsTheSavesNewestFirstDeletesAndLoadsTheChosenOne()
        {
            MenuTests.MainMenu(); // with no save folder yet, the list fails to load
            Play(Scenario.Tuareg, 2);
            // Plays until turn 1 comes back to the local player, so the saves below hold a game at
            // turn 1.
            PlayUntil(() => Gestor.Turno == 1 && Gestor.JugadorActual == Gestor.miJugador);
            Save("older");
            Save("newer");
            // Two files that are not saves go in the folder: plain text that must not be listed,
            // and a BinaryFormatter Hashtable that must not be turned into a save object, which
            // the log check below covers.
            File.WriteAllText(Path.Combine(SettingsManager.Instance.SavePath, "junk"), "not a save");
            using (var other = File.Create(Path.Combine(SettingsManager.Instance.SavePath, "other")))
                new BinaryFormatter().Serialize(other, new Hashtable { ["turno"] = 1 });

            var root = MenuTests.MainMenu();
            var screen = root.Q("LoadGameScreen");
            Assert.True(Wait(() => screen.Q<ListView>().itemsSource != null));
            Assert.True(PointerInput.Click(root.Q("LoadGameButton")));
            var names = Rows(screen).Children().Select(r => r.Q<Label>("SaveName").text).ToList();
            // Newest first: newer, written second, must come before older.
            Assert.Equal(new[] { "newer", "older" }, names.Take(2));
            Assert.Equal("Tuareg", Rows(screen)[0].Q<Label>("Scenario").text);
            Assert.DoesNotContain("junk", names);
            Assert.DoesNotContain(Log, l => l.Contains("InvalidCastException")); // no object but a save's is built
            Assert.False(PointerInput.Click(screen.Q<Button>("Load__button")));

            // A double click picks a row and fills the detail panel; the row's own button then
            // deletes that save's file and hides the options column again.
            Assert.True(PointerInput.DoubleClick(Rows(screen)[0]));
            Assert.Equal("newer", screen.Q<Label>("SaveName__label").text);
            Assert.True(PointerInput.Click(Rows(screen)[0].Q<Button>()));
            Assert.True(screen.Q("OptionsPanelColumnOne").style.visibility == Visibility.Hidden);
            Assert.False(File.Exists(Path.Combine(SettingsManager.Instance.SavePath, "newer")));

            // After the deletion the first row is older, with two players at turn 1 in Tuareg.
            Assert.True(PointerInput.DoubleClick(Rows(screen)[0]));
            Assert.Equal((2, 1, "Tuareg"), (screen.Q<IntegerField>("PlayerNumber__IntegerField").value,
                screen.Q<IntegerField>("Turn__IntegerField").value, screen.Q<Label>("Scenario__label").text));
            Assert.True(PointerInput.Click(screen.Q<Button>("Load__button")));
            Engine.Step();
            Assert.Equal("Tuareg", SceneManager.GetActiveScene().name);
            Assert.Equal("older", SavedGame.current.saveGameName);
            Assert.Equal(1, Object.FindObjectOfType<Gestor>().Turno);
        }

        [Fact]
        public void ContinueIsEnabledOnlyWithACurrentGameAndGoesOnWithIt()
        {
            // With no game played yet, Continue is disabled.
            Assert.False(MenuTests.MainMenu().Q("ContinueButton").enabledSelf);
            Play(Scenario.Tuareg, 2);
            // An autosave still being written would become the current game after the save.
            int turns = 0, autoSaves = 0;
            // Each turn pass should be followed by one autosave; waiting until the two counts
            // match means none is still pending when the manual save is made.
            Gestor.PasaTurno += () => turns++;
            Gestor.AutoSave += ok => autoSaves++;
            PlayUntil(() => Gestor.Turno == 1 && Gestor.JugadorActual == Gestor.miJugador);
            Wait(() => autoSaves == turns);
            Save("partida");

            // Continue must bring back the Tuareg game at turn 1 from the save just written.
            MenuTests.MainMenu("ContinueButton");
            Engine.Step();

            Assert.Equal("Tuareg", SceneManager.GetActiveScene().name);
            Assert.Equal(1, Object.FindObjectOfType<Gestor>().Turno);
        }
    }
}
