/*
 * Looks up strings in the "UI Texts" table through Unity Localization's string database. When the
 * returned text contains the table name, it is treated as a missing-entry result and the key
 * itself is returned instead. The two overloads differ only in how format arguments are passed: as
 * a list, or as a params array after the locale and fallback options.
 */
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

public static class LocalizationService
{
    public static string LocalizeUIString(TableEntryReference key, System.Collections.Generic.IList<object> arguments,
        Locale locale = null,  FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
    {
        string localizedString = LocalizationSettings.StringDatabase.GetLocalizedString(k_tableReference, key, 
            arguments, locale, fallbackBehavior);

        // A real translation that contains "UI Texts" would also be swapped for the key.
        return localizedString.Contains(k_tableReference) ? (string)key : localizedString;
    }

    public static string LocalizeUIString(TableEntryReference key, Locale locale = null, 
        FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings, params object[] arguments)
    {
        string localizedString = 
            LocalizationSettings.StringDatabase.GetLocalizedString(k_tableReference, key, locale, fallbackBehavior, arguments);
        
        return localizedString.Contains(k_tableReference) ? (string)key : localizedString;
    }

    private const string k_tableReference = "UI Texts";
    public const bool DebugMode = false;
}
