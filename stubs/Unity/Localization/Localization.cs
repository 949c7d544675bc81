// Stand-in for the Localization package: locales by code, the selected locale and its initialization operation.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        public string Code { get; }
        public CultureInfo CultureInfo => new CultureInfo(Code);
        public LocaleIdentifier(string code) { Code = code; }
        public override string ToString() => Code;
    }

    public class Locale : ScriptableObject
    {
        public LocaleIdentifier Identifier { get; private set; }
        public string LocaleName => Identifier.CultureInfo.NativeName;
        /// <summary>The formatter culture: its ToString is the locale code.</summary>
        public IFormatProvider Formatter => Identifier.CultureInfo;
        public static Locale CreateLocale(string code) => new Locale { Identifier = new LocaleIdentifier(code), name = code };
        public static Locale CreateLocale(LocaleIdentifier identifier) => CreateLocale(identifier.Code);
        public override string ToString() => LocaleName + " (" + Identifier.Code + ")";
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        static Locale selected;
        static readonly AsyncOperation initialization = new AsyncOperation();
        static LocalizationSettings() { initialization.Complete(); }

        public static AsyncOperation InitializationOperation => initialization;
        public static Locale SelectedLocale
        {
            get => selected ??= Locale.CreateLocale("es");
            set
            {
                if (value == null || (selected != null && selected.Identifier.Code == value.Identifier.Code)) { selected = value ?? selected; return; }
                selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }
        public static event Action<Locale> SelectedLocaleChanged;
    }
}
