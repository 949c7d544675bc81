// Stand-in for the Localization package's settings and string database: string tables read from Resources/Localization,
// the available and selected locales, fallback to the project locale, and TableEntryReference.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    public enum FallbackBehavior { UseProjectSettings, DontUseFallback }

    public class LocalizationSettings
    {
        /// <summary>The project's default locale, selected at start and used as fallback.</summary>
        public const string ProjectLocaleCode = "es";
        static readonly AsyncOperation initialization = new AsyncOperation();
        Locale selected;

        public static LocalizationSettings Instance { get; } = new LocalizationSettings();
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        public static LocalesProvider AvailableLocales => StringDatabase.Locales;

        /// <summary>Done once the string tables are read.</summary>
        public static AsyncOperation InitializationOperation
        {
            get
            {
                if (!initialization.isDone)
                {
                    _ = AvailableLocales;
                    initialization.Complete();
                }
                return initialization;
            }
        }

        /// <summary>Setting a locale of another code raises the change events.</summary>
        public static Locale SelectedLocale
        {
            get => Instance.selected ??= AvailableLocales.GetLocale(ProjectLocaleCode) ?? Locale.CreateLocale(ProjectLocaleCode);
            set
            {
                if (value == null) return;
                bool changed = SelectedLocale.Identifier != value.Identifier;
                Instance.selected = value;
                if (changed) Instance.OnSelectedLocaleChanged?.Invoke(value);
            }
        }

        public event Action<Locale> OnSelectedLocaleChanged;
        internal void Reset() { selected = null; OnSelectedLocaleChanged = null; }
    }

    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
        public Locale GetLocale(LocaleIdentifier id) => Locales.FirstOrDefault(l => l.Identifier == id);
    }

    /// <summary>
    /// Each table is a tab-separated file Resources/Localization/&lt;table name&gt;.tsv: a header "key", then one column
    /// per locale code; a row per entry. In a cell \n stands for a new line and \t for a tab. An empty cell is a missing entry.
    /// </summary>
    public class LocalizedStringDatabase
    {
        static LocalizedStringDatabase() { Resources.FileLoaders[".tsv"] = f => new TextAsset(File.ReadAllText(f)); }
        readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> tables =
            new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
        LocalesProvider locales;

        /// <summary>The locales the tables have columns for, in column order.</summary>
        internal LocalesProvider Locales
        {
            get
            {
                if (locales != null) return locales;
                locales = new LocalesProvider();
                string folder = Path.Combine(Resources.Root, "Localization");
                if (Directory.Exists(folder))
                    foreach (var file in Directory.GetFiles(folder, "*.tsv").OrderBy(f => f))
                        foreach (var code in Table(Path.GetFileNameWithoutExtension(file)).Keys)
                            if (locales.GetLocale(code) == null) locales.Locales.Add(Locale.CreateLocale(code));
                return locales;
            }
        }

        public string GetLocalizedString(string tableReference, TableEntryReference tableEntryReference, IList<object> arguments,
            Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            var table = Table(tableReference);
            string key = tableEntryReference.Key;
            if (!Lookup(table, locale.Identifier.Code, key, out var text)
                && !(fallbackBehavior != FallbackBehavior.DontUseFallback && Lookup(table, LocalizationSettings.ProjectLocaleCode, key, out text)))
                return $"No translation found for '{key}' in {tableReference}";
            return arguments == null || arguments.Count == 0 ? text : string.Format(locale.Formatter, text, arguments.ToArray());
        }

        public string GetLocalizedString(string tableReference, TableEntryReference tableEntryReference, Locale locale = null,
            FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings, params object[] arguments) =>
            GetLocalizedString(tableReference, tableEntryReference, (IList<object>)arguments, locale, fallbackBehavior);

        static bool Lookup(Dictionary<string, Dictionary<string, string>> table, string code, string key, out string text)
        {
            text = null;
            return key != null && table.TryGetValue(code, out var entries) && entries.TryGetValue(key, out text) && text.Length > 0;
        }

        /// <summary>Locale code to key to text; empty if the table has no file.</summary>
        Dictionary<string, Dictionary<string, string>> Table(string name)
        {
            if (tables.TryGetValue(name, out var table)) return table;
            table = tables[name] = new Dictionary<string, Dictionary<string, string>>();
            var asset = Resources.Load<TextAsset>("Localization/" + name);
            if (asset == null) return table;
            var lines = asset.text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            var codes = lines[0].Split('\t');
            for (int c = 1; c < codes.Length; c++) table[codes[c]] = new Dictionary<string, string>();
            foreach (var cells in lines.Skip(1).Select(l => l.Split('\t')))
                for (int c = 1; c < codes.Length && c < cells.Length; c++)
                    table[codes[c]][cells[0]] = cells[c].Replace("\\n", "\n").Replace("\\t", "\t");
            return table;
        }
    }
}

namespace UnityEngine.Localization.Tables
{
    /// <summary>An entry of a table, by its key.</summary>
    public struct TableEntryReference
    {
        public string Key { get; private set; }
        public static implicit operator TableEntryReference(string key) => new TableEntryReference { Key = key };
        public static implicit operator string(TableEntryReference entry) => entry.Key;
        public override string ToString() => Key;
    }
}
