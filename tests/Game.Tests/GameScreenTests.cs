/*
 * Plays Tuareg or Hielo with two players and checks the game screen's UI Toolkit elements through
 * clicks and pointer events: the loading bar and welcome, turn and score labels, the score
 * tooltip, the message log, the info panel, pause, save and quit, and the pop-up queue. Elements
 * are found by name under the current UIDocument's root, and waits run the engine until a
 * condition holds or a limit passes.
 */
using System.IO;
using System.Linq;
using UIControls;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game screen in the scenario scenes as the host builds them; Gestor's messages are closed through its pop-ups.</summary>
    public class GameScreenTests : ScenarioTest
    {
        /// <summary>
        /// Runs after the base constructor, so CloseMessages is off for every test here and each
        /// message pop-up has to be clicked away.
        /// </summary>
        public GameScreenTests() { CloseMessages = false; }

        /// <summary>
        /// Looked up on every use, so it follows the UIDocument of whatever scene is current,
        /// including the main menu after a quit.
        /// </summary>
        static VisualElement Root => Object.FindObjectOfType<UIDocument>().rootVisualElement;
        static Label PopUp => Root.Q<Label>("PopUpText__label");
        /// <summary>
        /// A pop-up counts as up by its popup-text-active class, not by its display style.
        /// </summary>
        static bool Showing(VisualElement popUp) => popUp.ClassListContains("popup-text-active");
        static bool Shown(string name) => Root.Q(name).style.display == DisplayStyle.Flex;
        /// <summary>
        /// Fails the test when PointerInput.Click returns false, so a press that does not go
        /// through stops the test at once.
        /// </summary>
        static void Press(string name) => Assert.True(PointerInput.Click(Root.Q(name)));

        /// <summary>Plays a two-player scenario, the human first, and clicks the full loading bar: the welcome is up.</summary>
        void Start(Scenario scenario)
        {
            Play(scenario, 2);
            Press("ProgressBar");
            Assert.True(Engine.RunUntil(() => Showing(PopUp), 5));
        }

        /// <summary>Whether a click on the cell gives it to the human.</summary>
        bool Takes(Vector3Int cell)
        {
            Click(cell);
            // True only if the click hands the cell to the human's side; a blocked click leaves
            // the owner as it was.
            return Gestor.mapa.dameBando(cell) == Human.bandoJugador;
        }

        [Theory]
        [InlineData(Scenario.Tuareg)]
        public void TheBarFollowsTheLoadingAndItsClickStartsTheGameWithAWelcome(Scenario scenario)
        {
            // A fixed frame time of one sixtieth of a second makes loading advance by the same
            // game time each frame.
            Time.captureDeltaTime = 1f / 60;
            Play(scenario, 2);
            var bar = Root.Q<ProgressBar>("ProgressBar");
            Assert.InRange(bar.value, 0.1f, 0.2f);
            // Exact float equality is expected because the bar must end on Gestor's own
            // LoadingProgress value.
            Assert.True(Engine.RunUntil(() => bar.value == Gestor.LoadingProgress, 10));
            Assert.Equal("Haz clic para continuar", bar.title);
            Assert.False(Showing(PopUp));

            Press("ProgressBar");

            // In the order of the names: the loading screen and scenario info are hidden and only
            // the in-game panel is shown.
            Assert.Equal(new[] { false, false, true }, new[] { "LoadingScreen", "ScenarioInfo", "InGamePanel" }.Select(Shown));
            Assert.True(Engine.RunUntil(() => Showing(PopUp), 5));
            Assert.Equal($"Bienvenido a {scenario.ToString().ToUpper()}\n\nEres el jugador {Gestor.miJugador + 1}", PopUp.text);
        }

        [Theory]
        [InlineData(Scenario.Tuareg)]
        [InlineData(Scenario.Hielo)]
        public void TheScreenFollowsPlayAndShowsAndLogsMessagesInThePlayersColour(Scenario scenario)
        {
            Start(scenario);
            string welcome = PopUp.text;
            var colour = GameUtilities.GetColorForPlayer(Human.colorJugador, scenario);
            Assert.Equal(colour, PopUp.style.color.value);
            Assert.True(Showing(Root.Q("PopUpTextClose__label")));
            // While a message is up, a click on a playable cell takes nothing.
            Assert.False(Takes(Playable().First()));
            Assert.True(PointerInput.Click(PopUp));

            ClosePocket();

            Assert.Equal($"Turno 2 · Jugador 1 · Acciones {Gestor.AccionesTurnoActual}", Root.Q<Label>("Turn_Number__label").text);
            Assert.EndsWith($"Jugador: {Human.puntosJugador}</color>", Root.Q<Label>("Player_score__label").text);
            Assert.EndsWith($"Mejor: {Gestor.jugadores.Max(j => j.puntosJugador)}</color>", Root.Q<Label>("Best_score__label").text);
            Assert.Equal($"Para ganar: {Gestor.PuntosParaGanar}", Root.Q<Label>("ToWin_score__label").text);
            Assert.True(PointerInput.Enter(Root.Q("Scores__button")));
            Assert.True(Shown("Score__toolTip"));
            // One tooltip label per player, in the order of Gestor.jugadores, each with that
            // player's side, points and colour.
            Assert.Equal(Gestor.jugadores.Select(j => ($"Jugador {j.bandoJugador}: {j.puntosJugador}", GameUtilities.GetColorForPlayer(j.colorJugador, scenario))),
                Root.Q("Score__toolTip").Children().Cast<Label>().Select(l => (l.text, l.style.color.value)));

            Assert.True(Engine.RunUntil(() => Showing(PopUp) && PopUp.text.Contains(" ha cerrado "), 5));
            string closed = PopUp.text;
            Assert.Equal(colour, PopUp.style.color.value);
            // In Hielo this message stays up past a full wait and keeps blocking cells until it is
            // clicked.
            if (scenario == Scenario.Hielo)
            {
                Engine.RunUntil(() => false, 10);
                Assert.True(Showing(PopUp));
                Assert.False(Takes(Playable().First()));
                Assert.True(PointerInput.Click(PopUp));
            }
            Assert.True(Engine.RunUntil(() => !Showing(PopUp), 3));
            Assert.True(Takes(Playable().First()));

            Press("Log__button");
            Assert.True(Shown("MessagesList__listView"));
            var log = Root.Q("MessagesList__listView").Query<Label>("Message").ToList().Select(l => l.text).ToList();
            // The log keeps the welcome as its first entry and also holds the later message.
            Assert.Equal(welcome, log[0]);
            Assert.Contains(closed, log);
            Press("Log__button");
            Assert.False(Shown("MessagesList__listView"));
        }

        [Theory]
        [InlineData(Scenario.Tuareg, "Mesetas")]
        public void InfoShowsAndHidesTheScenarioDescriptionRulesAndHexCards(Scenario scenario, string impassable)
        {
            Start(scenario);
            var info = Root.Q("ScenarioInfo");

            Press("Info__button");

            Assert.True(Shown("ScenarioInfo"));
            Assert.Equal(LocalizationService.LocalizeUIString(scenario + "Description"), info.Q<Label>("ScenarioDescriptionLabel").text);
            Assert.Equal(LocalizationService.LocalizeUIString(scenario + "Rules"), info.Q<Label>("ScenarioRulesLabel").text);
            var cards = info.Q<ScrollView>().Children().Select(c => new[] { "HexNameLabel", "HexValueLabel", "HexCostLabel" }.Select(l => c.Q<Label>(l).text).ToArray()).ToList();
            Assert.Equal(7, cards.Count);
            // The scenario's impassable terrain shows value 0 and cost Infranqueable.
            Assert.Contains(new[] { impassable, "Valor 0", "Coste Infranqueable" }, cards);
            Press("Info__button");
            Assert.False(Shown("ScenarioInfo"));
        }

        [Theory]
        [InlineData(Scenario.Tuareg)]
        public void PauseWaitsForTheWindowSaveSavesAndQuitGoesBackToTheMainMenuToContinue(Scenario scenario)
        {
            Start(scenario);
            Assert.True(PointerInput.Click(PopUp));
            var window = Root.Q<PopUpWindow>();

            // The cheapest cell leaves the turn on, so no autosave is made before the quit.
            var cell = Playable().OrderBy(c => Gestor.mapa.dameCoste(c)).First();

            Press("Pause__button");
            // With the pause window up, cell clicks do nothing until its confirm button is
            // pressed.
            Assert.False(Takes(cell));
            Assert.True(PointerInput.Click(window.confirmButton));
            Assert.True(Takes(cell));

            Press("Save__button");
            Assert.True(Engine.RunUntil(() => Showing(PopUp), 5));
            Assert.Equal("Partida guardada", PopUp.text);
            // Exactly one file whose name starts with the scenario name and a space is in the save
            // folder.
            Assert.Single(Directory.GetFiles(SettingsManager.Instance.SavePath, scenario + " *"));

            Press("Quit__button");
            Assert.Equal(Visibility.Visible, window.style.visibility.value);
            Assert.Equal(("Aceptar", "Cancelar"), (window.confirmButton.text, window.cancelButton.text));
            // Changing the selected locale relabels the open window's buttons without reopening
            // it.
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("en");
            Assert.Equal(("Confirm", "Cancel"), (window.confirmButton.text, window.cancelButton.text));
            Assert.True(PointerInput.Click(window.confirmButton));
            // The quit only queues the scene load, which runs at the end of a frame, so one Step
            // is needed before the main menu is active.
            Engine.Step();
            Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
            Assert.True(Root.Q("ContinueButton").enabledSelf);
            // The current save is the one named autoSave for this scenario, not the manual save
            // made above.
            Assert.Equal(("autoSave", scenario.ToString()), (SavedGame.current.saveGameName, SavedGame.current.Escenario));
        }

        [Fact]
        public void PopUpsShowOneAtATimeTimedOnesHideThemselvesAndAPersistentOneWaitsForItsClick()
        {
            Play(Scenario.Tuareg, 2);
            var screen = Object.FindObjectOfType<GameScreen>();
            bool clicked = false;
            screen.ShowPopUpText("uno");
            // The middle message is the persistent one; its callback records that its pop-up was
            // clicked.
            screen.ShowPopUpText("dos", null, true, () => clicked = true);
            screen.ShowPopUpText("tres");

            Assert.True(Engine.RunUntil(() => Showing(PopUp), 3));
            Assert.Equal("uno", PopUp.text);
            Assert.True(Engine.RunUntil(() => !Showing(PopUp), 3));
            Assert.True(Engine.RunUntil(() => Showing(PopUp), 3));
            Assert.Equal("dos", PopUp.text);
            // The condition never holds, so this runs the whole limit to show that the persistent
            // pop-up does not time out.
            Engine.RunUntil(() => false, 10);
            Assert.True(Showing(PopUp) && !clicked);
            Assert.True(PointerInput.Click(PopUp));
            Assert.True(clicked);
            Assert.True(Engine.RunUntil(() => Showing(PopUp), 3));
            Assert.Equal("tres", PopUp.text);
            Assert.True(Engine.RunUntil(() => !Showing(PopUp), 3));
        }
    }
}
