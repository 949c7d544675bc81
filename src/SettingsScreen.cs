/*
 * Drives a UI Toolkit settings menu. It looks up its controls by name and fills the language,
 * IA-level and resolution dropdowns and the toggles from engine and SettingsManager state. It then
 * turns user edits into events such as ResolutionChanged or ApplyClicked for other code to act on.
 * Dropdown positions are mapped back to values by index into the same lists used to fill them, so
 * the order built in SetVisualElements must match the change handlers. The folder picker is the
 * exception: it writes straight to SettingsManager. SetValues resets the controls from a Settings
 * object, and a locale change relocalizes the IA-level labels.
 */
using SimpleFileBrowser;
using System;
using System.Collections;
using System.Collections.Generic;
using UIControls;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;

public class SettingsScreen : MenuScreen
{
    // ========================================================================
    //  Constants
    // ========================================================================
    private const string k_CloseButton = "Close__button";
    private const string k_ApplyButton = "Apply__button";
    private const string k_RevertButton = "Revert__button";
    private const string k_SaveLocationButton = "SaveFolder__button";
    private const string k_LanguageDropdownField = "Language__DropdownField";
    private const string k_IALevelDropdownField = "IALevel__DropdownField";
    private const string k_DifficultyLevelEnumField = "DifficultyLevel__EnumField";
    private const string k_ResolutionDropdownField = "Resolution__DropdownField";
    private const string k_FullScreenToggle = "FullScreen__Toggle";
    private const string k_PersistentPopupsToggle = "PersistentPopups__Toggle";
    private const string k_SaveFolderField = "SaveFolder__field";
    // ========================================================================
    //  Fields
    // ========================================================================
    private Button _closeButton;
    private Button _applyButton;
    private Button _revertButton;
    private Button _saveLocationButton;
    private DropdownField _languageDropdownField;
    private DropdownField _resolutionDropdownField;
    private DropdownField _iaLevelDropdownField;
    private EnumField _difficultyLevelEnumField;
    private SlideToggle _fullScreenToggle;
    private SlideToggle _persistentPopupsToggle;
    private TextField _saveFolderField;
    // ========================================================================
    //  Events
    // ========================================================================
    public event Action<Resolution> ResolutionChanged;
    public event Action<bool> FullScreenChanged;
    public event Action<bool> PersistentPopupChanged;
    public event Action<Locale> LanguageChanged;
    public event Action<NivelDificultad> DifficultyChanged;
    public event Action RevertClicked;
    public event Action ApplyClicked;
    protected override void Awake()
    {
        base.Awake();
        // SetValues dereferences the dropdown, toggle and text fields, so they must already be
        // assigned when Awake runs it. The locale subscription lets the IA-level labels be rebuilt
        // later.
        SetValues(SettingsManager.Instance.CurrentSettings);
        LocalizationSettings.Instance.OnSelectedLocaleChanged += OnLocaleChanged;
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the shared LocalizationSettings instance from calling
        // OnLocaleChanged on a destroyed screen.
        LocalizationSettings.Instance.OnSelectedLocaleChanged -= OnLocaleChanged;
    }

    protected override void SetVisualElements()
    {
        base.SetVisualElements();
        _closeButton = m_Screen.Q<Button>(k_CloseButton);

        _applyButton = m_Screen.Q<Button>(k_ApplyButton);
        _revertButton = m_Screen.Q<Button>(k_RevertButton);
        _saveLocationButton = m_Screen.Q<Button>(k_SaveLocationButton);

        _languageDropdownField = m_Screen.Q<DropdownField>(k_LanguageDropdownField);
        List<string> choices = new();
        int index = 0;
        for(int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
        {
            Locale locale = LocalizationSettings.AvailableLocales.Locales[i];
            // index stays 0, the first locale, if no entry equals the selected locale.
            if (LocalizationSettings.SelectedLocale == locale) index = i;
            choices.Add(locale.LocaleName);
        }
        _languageDropdownField.choices = choices;
        _languageDropdownField.index = index;


        _iaLevelDropdownField = m_Screen.Q<DropdownField>(k_IALevelDropdownField);
        var levels = new List<string>();
        // Labels follow enum declaration order, and the index is set from the enum's integer
        // value. This mapping holds only while the values count up from 0 in that order, and
        // OnIALevelChanged casts the index back the same way.
        foreach (NivelDificultad level in Enum.GetValues(typeof(NivelDificultad)))
        {
            levels.Add(LocalizationService.LocalizeUIString(level.ToString()));
        }
        _iaLevelDropdownField.choices = levels;
        _iaLevelDropdownField.index = (int)SettingsManager.Instance.DifficultyLevel;

        _resolutionDropdownField = m_Screen.Q<DropdownField>(k_ResolutionDropdownField);
        List<string> resolutions = new List<string>();
        int currentResolutionIndex = 0;
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            Resolution resolution = Screen.resolutions[i];
            // Equals compares the whole Resolution struct, refresh rate included, so a current
            // mode with no exact entry leaves the first entry selected. Labels show only width x
            // height, for example 1920 x 1080, so modes that differ only in refresh rate get
            // identical labels.
            if (Screen.currentResolution.Equals(resolution))
                currentResolutionIndex = i;
            resolutions.Add($"{resolution.width} x {resolution.height}");
        }
        _resolutionDropdownField.choices = resolutions;
        _resolutionDropdownField.index = currentResolutionIndex;

        _fullScreenToggle = m_Screen.Q<SlideToggle>(k_FullScreenToggle);
        _fullScreenToggle.value = Screen.fullScreen;

        _persistentPopupsToggle = m_Screen.Q<SlideToggle>(k_PersistentPopupsToggle);
        _persistentPopupsToggle.value = SettingsManager.Instance.PersistentPopUps;
        
        _saveFolderField = m_Screen.Q<TextField>(k_SaveFolderField);
        _saveFolderField.value = SettingsManager.Instance.SavePath;
    }

    protected override void RegisterButtonCallbacks()
    {
        // The null-conditional calls skip any control the query did not find, so a missing element
        // gets no handler instead of throwing.
        _closeButton?.RegisterCallback<ClickEvent>(OnCloseButton);
        _languageDropdownField?.RegisterValueChangedCallback(OnLanguageChanged);
        _resolutionDropdownField?.RegisterValueChangedCallback(OnResolutionChanged);
        _iaLevelDropdownField?.RegisterValueChangedCallback(OnIALevelChanged);
        _difficultyLevelEnumField?.RegisterValueChangedCallback(OnDifficultyLevelChanged);
        _fullScreenToggle?.RegisterValueChangedCallback(OnFullScreenChanged);
        _persistentPopupsToggle?.RegisterValueChangedCallback(OnPersistentPopupsChanged);

        _applyButton?.RegisterCallback<ClickEvent>(OnApplyClicked);
        _revertButton?.RegisterCallback<ClickEvent>(OnRevertClicked);
        _saveLocationButton?.RegisterCallback<ClickEvent>(OnSaveLocationClicked);
    }

    private void OnSaveLocationClicked(ClickEvent evt)
    {
        StartCoroutine(ShowLoadDialogCoroutine());
    }

    IEnumerator ShowLoadDialogCoroutine()
    {
        // Show a folder selection dialog and wait for a response from user
        yield return FileBrowser.WaitForLoadDialog(FileBrowser.PickMode.Folders, false, null, null, "Load", "Select");

        // Dialog is closed
        if (FileBrowser.Success)
        {
            // Success is false when the dialog is cancelled. Only one folder can be picked,
            // because the second argument is false, so Result[0] is the chosen path.
            string directory = FileBrowser.Result[0];
            Debug.Log(directory);
            if (!string.IsNullOrEmpty(directory))
            {
                // The folder is stored in SettingsManager at once rather than raised as an event
                // like the other settings.
                SettingsManager.Instance.SetSaveFolder(directory);
                _saveFolderField.value = directory;
            }
        }
    }

    private void OnRevertClicked(ClickEvent evt)
    {
        RevertClicked?.Invoke();
    }

    private void OnApplyClicked(ClickEvent evt)
    {
        ApplyClicked?.Invoke();
    }

    private void OnFullScreenChanged(ChangeEvent<bool> evt)
    {
        // Handlers read the control's own value or index rather than evt, which at this point
        // holds the same new value.
        FullScreenChanged?.Invoke(_fullScreenToggle.value);
    }
    private void OnPersistentPopupsChanged(ChangeEvent<bool> evt)
    {
        PersistentPopupChanged?.Invoke(_persistentPopupsToggle.value);
    }
    private void OnResolutionChanged(ChangeEvent<string> evt)
    {
        // The dropdown index maps straight into Screen.resolutions because the choices were built
        // from that array in the same order. For example, index 3 yields the fourth mode, refresh
        // rate included.
        Resolution res = Screen.resolutions[_resolutionDropdownField.index];
        ResolutionChanged?.Invoke(res);
    }
    private void OnLanguageChanged(ChangeEvent<string> evt)
    {
        Locale locale = LocalizationSettings.AvailableLocales.Locales[_languageDropdownField.index];
        LanguageChanged?.Invoke(locale);
    }
    private void OnIALevelChanged(ChangeEvent<string> evt)
    {
        NivelDificultad level = (NivelDificultad)_iaLevelDropdownField.index;
        DifficultyChanged?.Invoke(level);
    }
    private void OnDifficultyLevelChanged(ChangeEvent<Enum> evt)
    {
        var difficulty = (NivelDificultad)evt.newValue;
        DifficultyChanged?.Invoke(difficulty);
    }

    private void OnLocaleChanged(Locale obj)
    {
        List<string> levels = new List<string>();
        foreach (NivelDificultad level in Enum.GetValues(typeof(NivelDificultad)))
        {
            levels.Add(LocalizationService.LocalizeUIString(level.ToString()));
        }
        _iaLevelDropdownField.choices = levels;
        // Labels change with the locale, so the choices are rebuilt and the selection is reapplied
        // from the stored difficulty. Setting value to the new label can raise a change event,
        // which runs OnIALevelChanged and reports the same stored level again.
        _iaLevelDropdownField.value = levels[(int)SettingsManager.Instance.DifficultyLevel];
        _iaLevelDropdownField.index = (int)SettingsManager.Instance.DifficultyLevel;
    }

    public void SetValues(Settings oldSettings)
    {
        // Only width and height are set, so the loop picks the first mode of that size whatever
        // its refresh rate. If no mode matches, the dropdown keeps its previous index.
        var oldResolution = new Resolution()
        {
            height = oldSettings.Height,
            width = oldSettings.Width
        };
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            var resolution = Screen.resolutions[i];
            if (oldResolution.width == resolution.width &&
                oldResolution.height == resolution.height)
            {
                _resolutionDropdownField.index = i;
                break;
            }
        }

        _fullScreenToggle.value = oldSettings.FullScreen;
        _persistentPopupsToggle.value = oldSettings.PersistentPopUps;

        for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
        {
            Locale o = LocalizationSettings.AvailableLocales.Locales[i];
            // Locales are matched by comparing their Formatter with ==, and with no match the
            // language dropdown keeps its current index.
            if (oldSettings.Language.Formatter == o.Formatter)
            {
                _languageDropdownField.index = i;
                break;
            }
        }
        // The save folder and IA level come from SettingsManager, not from oldSettings, so they
        // show the stored values even when a different Settings object is passed in.
        _saveFolderField.value = SettingsManager.Instance.SavePath;
        _iaLevelDropdownField.index = (int)SettingsManager.Instance.DifficultyLevel;
    }
}
