/*
 * Drives a new-game menu screen where the player clicks one of six scenario panels, picks a player
 * count and an AI difficulty, and then generates a map. SetVisualElements looks up the elements
 * and fills both dropdowns, RegisterButtonCallbacks wires the clicks, and OnShow resets the form
 * each time the screen appears. Choosing a scenario is what reveals the options column and enables
 * the generate button, and GenerateMap only raises GenerateClicked once _selectedScenario holds a
 * real scenario. Difficulty changes and locale changes both rely on the dropdown's index matching
 * the level's position in the NivelDificultad enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Localization.Settings;
using Game.UI;

public class NewGameScreen : MenuScreen
{
    /// <summary>
    /// Units of scroll offset per unit of wheel delta in the scenario selector, and it can be
    /// changed at runtime.
    /// </summary>
    public float ScrollFactor { get; set; } = 500;

    // UI REFERENCES
    private VisualElement _tuaregPanel = null;
    private VisualElement _niloPanel = null;
    private VisualElement _feudalPanel = null;
    private VisualElement _mayaPanel = null;
    private VisualElement _vikingoPanel = null;
    private VisualElement _hieloPanel = null;
    private VisualElement _optionsPanelOne = null;
    private DropdownField _playersDropdownField = null;
    private Button _generateButton = null;
    private Button _closeButton = null;
    private Label _scenarioLabel = null;
    private ToolTip _toolTip = null;
    private ScrollView _escenarioSelector = null;
    private DropdownField _iaLevelDropdownField = null;

    // UI ELEMENT NAMES
    private const string k_PlayersDropDown = "Players__dropDown";
    private const string k_GenerateButton = "Generate__button";
    private const string k_CloseButton = "Close__button";
    private const string k_ScenarioLabel = "Scenario__label";
    private const string k_OptionsPanelColumnOne = "OptionsPanelColumnOne";
    private const string k_TuaregPanel = "TuaregPanel";
    private const string k_NiloPanel = "NiloPanel";
    private const string k_FeudalPanel = "FeudalPanel";
    private const string k_MayaPanel = "MayaPanel";
    private const string k_VikingoPanel = "VikingoPanel";
    private const string k_HieloPanel = "HieloPanel";
    private const string k_IALevelDropdownField = "IALevel__DropdownField";

    // EVENTS
    public event Action<MapCreationInfo> GenerateClicked;
    /// <summary>
    /// Raised with the difficulty taken from the dropdown's index rather than from its localized
    /// text.
    /// </summary>
    public event Action<NivelDificultad> DifficultyChanged;

    // DATA
    private Scenario _selectedScenario = Scenario.None;

    protected override void Awake()
    {
        base.Awake();

        // LocalizationSettings outlives this screen, so OnDestroy removes the handler again.
        LocalizationSettings.Instance.OnSelectedLocaleChanged += OnLocaleChanged;
    }

    private void OnDestroy()
    {
        LocalizationSettings.Instance.OnSelectedLocaleChanged -= OnLocaleChanged;
    }

    protected override void SetVisualElements()
    {
        base.SetVisualElements();

        _tuaregPanel = m_Screen.Q<VisualElement>(k_TuaregPanel);
        _niloPanel = m_Screen.Q<VisualElement>(k_NiloPanel);
        _feudalPanel = m_Screen.Q<VisualElement>(k_FeudalPanel);
        _mayaPanel = m_Screen.Q<VisualElement>(k_MayaPanel);
        _vikingoPanel = m_Screen.Q<VisualElement>(k_VikingoPanel);
        _hieloPanel = m_Screen.Q<VisualElement>(k_HieloPanel);

        _optionsPanelOne = m_Screen.Q<VisualElement>(k_OptionsPanelColumnOne);
        _playersDropdownField = _optionsPanelOne.Q<DropdownField>(k_PlayersDropDown);
        _generateButton = m_Screen.Q<Button>(k_GenerateButton);
        _closeButton = m_Screen.Q<Button>(k_CloseButton);
        _scenarioLabel = _optionsPanelOne.Q<Label>(k_ScenarioLabel);
        _toolTip = m_Root.Q<ToolTip>("ToolTip");
        // This is the first ScrollView under the screen, found by type alone, and it gets the
        // custom wheel handling below.
        _escenarioSelector = m_Screen.Q<ScrollView>();

        // Fixed counts from 2 to 6, and GenerateMap parses the chosen string back into an int.
        _playersDropdownField.choices = new List<string> { "2", "3", "4", "5", "6" };

        _iaLevelDropdownField = m_Screen.Q<DropdownField>(k_IALevelDropdownField);

        // DROPDOWN NIVELES DE IA (LOCALIZADO)
        List<string> enumList = new List<string>();
        // Choices follow Enum.GetValues order, with each level name passed through the UI
        // localization, so position i stands for the enum value at that position.
        foreach (var level in Enum.GetValues(typeof(NivelDificultad)))
        {
            enumList.Add(
                LocalizationService.LocalizeUIString(
                    level.ToString(),
                    null
                )
            );
        }

        _iaLevelDropdownField.choices = enumList;
        // The saved level's numeric value is used directly as the list position.
        _iaLevelDropdownField.index = (int)SettingsManager.Instance.DifficultyLevel;

        _escenarioSelector.RegisterCallback<WheelEvent>(evt =>
        {
            // This replaces the default wheel scroll. The horizontal offset is pinned to 0 and the
            // vertical one moves by ScrollFactor times the delta, so 500 × 1 adds 500 to y.
            // Stopping propagation keeps outer elements from also reacting to the wheel.
            _escenarioSelector.scrollOffset = new Vector2(
                0,
                _escenarioSelector.scrollOffset.y + ScrollFactor * evt.delta.y
            );
            evt.StopPropagation();
        });
    }

    protected override void OnShow()
    {
        // Each showing starts from three players, with generate disabled and the options column
        // hidden until a scenario panel is clicked.
        _playersDropdownField.value = "3";
        _generateButton.SetEnabled(false);
        _optionsPanelOne.style.visibility = Visibility.Hidden;
    }

    protected override void RegisterButtonCallbacks()
    {
        // All six panels share one handler, which works out the scenario from the clicked panel
        // itself.
        _tuaregPanel?.RegisterCallback<ClickEvent>(SelectScenario);
        _niloPanel?.RegisterCallback<ClickEvent>(SelectScenario);
        _feudalPanel?.RegisterCallback<ClickEvent>(SelectScenario);
        _mayaPanel?.RegisterCallback<ClickEvent>(SelectScenario);
        _vikingoPanel?.RegisterCallback<ClickEvent>(SelectScenario);
        _hieloPanel?.RegisterCallback<ClickEvent>(SelectScenario);

        _generateButton?.RegisterCallback<ClickEvent>(GenerateMap);
        _closeButton?.RegisterCallback<ClickEvent>(OnCloseButton);

        // DIRIGIBLE AL CONTROLADOR
        _iaLevelDropdownField
            ?.RegisterValueChangedCallback(OnIALevelChanged);
    }

    private void GenerateMap(ClickEvent evt)
    {
        // Clicks made before any scenario is chosen do nothing.
        if (_selectedScenario == Scenario.None) return;

        GenerateClicked?.Invoke(new MapCreationInfo
        {
            Players = int.Parse(_playersDropdownField.value),
            Scenario = _selectedScenario
        });
    }

    private void SelectScenario(ClickEvent evt)
    {
        // The clicked panel's first Label carries the scenario; its name minus the last six
        // characters must match a Scenario value, e.g. a label named "Maya_label" gives "Maya".
        var actualScenario = (evt.currentTarget as VisualElement)?.Q<Label>();

        if (actualScenario != null)
        {
            // Shows the label's own text and unlocks generation only when a label was found, and
            // otherwise the previous selection is left as it was.
            _scenarioLabel.text = actualScenario.text;
            _selectedScenario = GameUtilities
                .GetEnumValueFromString<Scenario>(
                    actualScenario.name[..^6]
                );

            _generateButton.SetEnabled(true);
            _optionsPanelOne.style.visibility = Visibility.Visible;
        }
        else
        {
            Debug.LogError("NewGameScreen::SelectScenario::ScenarioName is null");
        }
    }

    // HANDLER DE CAMBIO DE NIVEL DE IA
    private void OnIALevelChanged(ChangeEvent<string> evt)
    {
        // Uses the index, not evt.newValue, because the text is localized and changes with the
        // locale.
        DifficultyChanged?.Invoke((NivelDificultad)_iaLevelDropdownField.index);
    }

    private void OnLocaleChanged(UnityEngine.Localization.Locale obj)
    {
        // Rebuilds the difficulty names in the new language. The value is set from the rebuilt
        // list so the field shows the translated text for the saved level.
        List<string> enumList = new List<string>();
        foreach (var level in Enum.GetValues(typeof(NivelDificultad)))
        {
            enumList.Add(
                LocalizationService.LocalizeUIString(
                    level.ToString(),
                    null
                )
            );
        }

        _iaLevelDropdownField.choices = enumList;
        _iaLevelDropdownField.value = enumList[(int)SettingsManager.Instance.DifficultyLevel];
        _iaLevelDropdownField.index = (int)SettingsManager.Instance.DifficultyLevel;
    }
}
