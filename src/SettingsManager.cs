/*
 * Keeps the player's settings in two copies: the current, applied values and a pending copy that
 * the setters edit until ApplyAndSaveChanges commits them. The singleton component loads the
 * values from PlayerPrefs in Awake, applies screen and language in Start, then raises
 * SettingsLoaded and marks itself ready. Save folder, player name and score are written to both
 * copies and persisted at once, while the other setters wait for an apply. It also maps the pair
 * of AI level and start position to a difficulty level and back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Localization;
using IngameDebugConsole;

[System.Serializable]
public struct Settings //Estructura de guardado
{
    /// <summary>
    /// Is the game in full screen?
    /// </summary>
    public bool FullScreen;
    /// <summary>
    /// Heigth of the screen.
    /// </summary>
    public int Height;
    /// <summary>
    /// Width of the screen.
    /// </summary>
    public int Width;
    /// <summary>
    /// Language of the game.
    /// </summary>
    public Locale Language;
    /// <summary>
    /// Savegame folder.
    /// </summary>
    public string SavePath;

    public int IALevel;

    public int StartPosition;
    public string PlayerName;
    public int Score;

    public bool PersistentPopUps;

    /// <summary>
    /// Copies every field, but rebuilds Language from its identifier, so other.Language must not be
    /// null.
    /// </summary>
    public Settings(Settings other)
    {
        this.Height = other.Height;
        this.Width = other.Width;
        this.Language = Locale.CreateLocale(other.Language.Identifier);
        this.FullScreen = other.FullScreen;
        this.SavePath = other.SavePath;
        this.IALevel = other.IALevel;
        this.StartPosition = other.StartPosition;
        this.PlayerName = other.PlayerName;
        this.Score = other.Score;
        this.PersistentPopUps = other.PersistentPopUps;
    }
}

public class SettingsManager : MonoBehaviour
{
    /// <summary>
    /// Two-way lookup between a difficulty and the pair of AI level 1 to 3 and start position 0 or
    /// 1; any other pair has no entry.
    /// </summary>
    private Dictionary<(int ia, int startPosition), NivelDificultad> SettingsDifficulty = new Dictionary<(int ia,
        int startPosition), NivelDificultad>()
    {
        {(1,0),NivelDificultad.MuyFacil },
        {(1,1),NivelDificultad.Facil },
        {(2,0),NivelDificultad.Normal },
        {(2,1),NivelDificultad.Avanzado },
        {(3,0),NivelDificultad.Dificil },
        {(3,1),NivelDificultad.MuyDificil },
    };
    /// <summary>
    /// Becomes true at the end of Start, just before SettingsLoaded fires once; subscribers added
    /// later miss the event and can check this flag instead.
    /// </summary>
    public bool SettingsReady { get; private set; } = false;
    public System.Action<Settings> SettingsLoaded;
    #region Swing
    /// <summary>
    /// Original Settings.
    /// [SerializeField] only for debug purposes.
    /// </summary>
    [SerializeField]
    public Settings _currentSettings;
    [SerializeField]
    public Settings CurrentSettings { get { return _currentSettings; } }
    /// <summary>
    /// New Settings.
    /// </summary>
    private Settings _newSettings;
    /// <summary>
    /// Fallback save folder under the user's Documents folder.
    /// </summary>
    private static readonly string k_myDocumentsPath = System.Environment
    .GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/My Games/FarTrade";
    /// <summary>
    /// A null or empty stored path falls back to the Documents folder, so save code always gets a
    /// non-empty path.
    /// </summary>
    public string SavePath { get { if (string.IsNullOrEmpty(_currentSettings.SavePath))
                return k_myDocumentsPath;
            return _currentSettings.SavePath; } }
    /// <summary>
    /// Reads only the applied values; a pair outside the six keys, such as an IALevel of 0, makes
    /// the indexer throw KeyNotFoundException.
    /// </summary>
    public NivelDificultad DifficultyLevel { get { return SettingsDifficulty[(_currentSettings.IALevel, _currentSettings.StartPosition)]; } }
    public string PlayerName
    {
        get { return _currentSettings.PlayerName; }
    }

    public int Score { get { return _currentSettings.Score; } }
    public int Height { 
        get{
            return _currentSettings.Height;
        }
    }

    public bool PersistentPopUps
    {
        get { return _currentSettings.PersistentPopUps;}
    }
    
    /// <summary>
    /// Last created instance for singleton.
    /// </summary>
    /// 
    public static SettingsManager _instance = null;
    /// <summary>
    /// Singleton access for the instance.
    /// </summary>
    public static SettingsManager Instance
    {
        // Lazily finds or creates the Managers object and its component. AddComponent on an active
        // object runs Awake immediately, so settings are loaded from PlayerPrefs before the
        // instance is returned.
        get
        {
            if (_instance == null)
            {
                var managers = GameObject.Find("Managers");
                if (managers == null)
                    _instance = new GameObject("Managers").AddComponent<SettingsManager>();
                else
                {
                    _instance = managers.GetComponent<SettingsManager>();
                    if (_instance == null)
                        _instance = managers.gameObject.AddComponent<SettingsManager>();
                }
            }
            return _instance;
        }
    }

    #endregion
    void Awake()
    {
        DontDestroyOnLoad(this);
        LoadSettings();
        // The pending copy starts equal to the loaded values, so ApplyChanges in Start applies
        // exactly what was loaded.
        _newSettings = new Settings(_currentSettings);
    }

    void Start()
    {
        // Registers SetScore as a command of the in-game debug console, bound to this instance.
        DebugLogConsole.AddCommandInstance("SetScore", "Sets score", "SetScore", this);
        ApplyChanges();
        this.SettingsReady = true;
        SettingsLoaded?.Invoke(this.CurrentSettings);
    }

    #region Serialization

    /// <summary>
    /// Load the settings from disk.
    /// <para>Theme color, heigth and width resolution, full screen, saved folder.</para>
    /// </summary>
    void LoadSettings()
    {
        _currentSettings = new Settings();
        // Booleans are stored as text and parsed back; bool.Parse accepts the True or False text
        // that SaveSettings writes, ignoring case.
        _currentSettings.FullScreen = bool.Parse(PlayerPrefs.GetString("FullScreen", "true"));
        _currentSettings.Height = PlayerPrefs.GetInt("Height", Screen.currentResolution.height);
        _currentSettings.Width = PlayerPrefs.GetInt("Width", Screen.currentResolution.width);
        var localeName = PlayerPrefs.GetString("Language", "es");
        // The default locale code is es; a stored empty string keeps the currently selected locale
        // instead.
        _currentSettings.Language = (string.IsNullOrEmpty(localeName)) ? UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale : Locale.CreateLocale(localeName);
        // Null by default, so SavePath falls back to the Documents folder until a folder is
        // chosen.
        _currentSettings.SavePath = PlayerPrefs.GetString("SavePath", null);
        // Defaults to 2; a negative stored value becomes 0.
        _currentSettings.IALevel = PlayerPrefs.GetInt("IALevel", 2) >= 0 ? PlayerPrefs.GetInt("IALevel", 2) : 0;
        _currentSettings.StartPosition = PlayerPrefs.GetInt("StartPosition", 0) >= 0 ? PlayerPrefs.GetInt("StartPosition", 0) : 0;
        _currentSettings.PlayerName = PlayerPrefs.GetString("PlayerName", null);
        _currentSettings.Score = PlayerPrefs.GetInt("Score", 0);
        _currentSettings.PersistentPopUps = bool.Parse(PlayerPrefs.GetString("PersistentPopUps", "true"));
    }

    void OnApplicationQuit()
    {
        // Persists the applied copy; pending edits that were never applied are not saved.
        SaveSettings();
    }

    /// <summary>
    /// If the Settings class has been modified, it should call this function.
    /// Should write on disk the new theme color, heigth, width and fullscreen.
    /// </summary>
    public void SaveSettings()
    {
        PlayerPrefs.SetString("FullScreen", _currentSettings.FullScreen.ToString());
        PlayerPrefs.SetString("Language", _currentSettings.Language.Formatter.ToString());
        PlayerPrefs.SetInt("Width", _currentSettings.Width);
        PlayerPrefs.SetInt("Height", _currentSettings.Height);
        // An empty path is not written, so the stored folder is kept as it was.
        if(!string.IsNullOrEmpty(_currentSettings.SavePath))
            PlayerPrefs.SetString("SavePath", _currentSettings.SavePath);
        PlayerPrefs.SetInt("IALevel", _currentSettings.IALevel);
        PlayerPrefs.SetInt("StartPosition", _currentSettings.StartPosition);
        PlayerPrefs.SetString("PlayerName", _currentSettings.PlayerName);
        PlayerPrefs.SetInt("Score", _currentSettings.Score);
        PlayerPrefs.SetString("PersistentPopUps", _currentSettings.PersistentPopUps.ToString());
        PlayerPrefs.Save();
    }

    #endregion
    #region Setters

    /// <summary>
    /// Set the fullscreen option for the new applied settings.
    /// </summary>
    /// <param name="value">Fullscreen option.</param>
    public void SetFullScreen(bool value)
    {
        // Changes only the pending copy; it takes effect and is saved by ApplyAndSaveChanges, or
        // is discarded by ResetChanges.
        _newSettings.FullScreen = value;
    }

    public void SetResolution(int heigth, int width)
    {
        _newSettings.Height = heigth;
        _newSettings.Width = width;
    }

    /// <summary>
    /// Set the language option for the new applied settings.
    /// </summary>
    /// <param name="value">Unity Locale Settings.</param>
    public void SetLanguage(Locale lang)
    {
        _newSettings.Language = lang;
    }

    /// <summary>
    /// Set the saved folder.
    /// </summary>
    /// <param name="path"></param>
    public void SetSaveFolder(string path)
    {
        _newSettings.SavePath = path;
        // Written to both copies and saved at once, so it takes effect without an apply and
        // survives ResetChanges.
        _currentSettings.SavePath = path;
        SaveSettings();
    }

    public void SetIALevel(int level)
    {
        // Shifts a zero-based choice up by one: a selection of 0 is stored as IALevel 1, matching
        // the keys 1 to 3 of SettingsDifficulty.
        _newSettings.IALevel = level + 1;
    }

    public void SetDifficultyLevel(NivelDificultad value)
    {
        // Reverse lookup of the pair; if no entry matches, FirstOrDefault yields a default pair
        // and both values become 0.
        var tupla = SettingsDifficulty.Where(x => x.Value == value).FirstOrDefault().Key;
        _newSettings.IALevel = tupla.ia;
        _newSettings.StartPosition = tupla.startPosition;
    }

    public void SetStartPosition(int position)
    {
        _newSettings.StartPosition = position;
    }
    public void SetPlayerName(string playerName)
    {
        // Like SetSaveFolder, writes both copies and persists at once.
        _currentSettings.PlayerName = _newSettings.PlayerName = playerName;
        SaveSettings();
    }

    public void SetScore(int score)
    {
        _currentSettings.Score = _newSettings.Score = score;
        SaveSettings();
    }

    public void SetPersistentPopUps(bool value)
    {
        // Changes only the pending copy while SaveSettings writes the current one, so the new
        // value reaches PlayerPrefs only after ApplyAndSaveChanges.
        _newSettings.PersistentPopUps = value;
        SaveSettings();
    }

    #endregion

    /// <summary>
    /// Applies the new settings, makes them current and saves them.
    /// </summary>
    public void ApplyAndSaveChanges()
    {
        // Commit order: copy pending into current, apply screen and locale, then persist current.
        _currentSettings = new Settings(_newSettings);
        ApplyChanges();
        SaveSettings();
    }

    private void ApplyChanges()
    {
        // Applies the pending copy, which after ApplyAndSaveChanges equals the current one.
        Screen.SetResolution(_newSettings.Width, _newSettings.Height, _newSettings.FullScreen);
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = _newSettings.Language;
    }
    public Settings ResetChanges()
    {
        // Discards pending edits by copying the applied values again, and returns the applied
        // values.
        _newSettings = new Settings(_currentSettings);
        return _currentSettings;
    }
}
