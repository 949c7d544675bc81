// Stand-in for the Localization package's Locale and LocaleIdentifier: a language by its code, with its culture as formatter.
using System;
using System.Globalization;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        public LocaleIdentifier(string code) { Code = code; }
        public string Code { get; }
        /// <summary>The culture of the code; the same instance for the same code.</summary>
        public CultureInfo CultureInfo => CultureInfo.GetCultureInfo(Code);
        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);
        public static bool operator ==(LocaleIdentifier a, LocaleIdentifier b) => a.Equals(b);
        public static bool operator !=(LocaleIdentifier a, LocaleIdentifier b) => !a.Equals(b);
        public bool Equals(LocaleIdentifier other) => Code == other.Code;
        public override bool Equals(object obj) => obj is LocaleIdentifier other && Equals(other);
        public override int GetHashCode() => Code?.GetHashCode() ?? 0;
        public override string ToString() => Code;
    }

    public class Locale : ScriptableObject
    {
        public LocaleIdentifier Identifier { get; private set; }
        /// <summary>The language's own name, as the language menu shows it.</summary>
        public string LocaleName { get; set; }
        /// <summary>Formats arguments of this locale's strings; its ToString is the locale code.</summary>
        public IFormatProvider Formatter { get; set; }

        public static Locale CreateLocale(string code) => CreateLocale(new LocaleIdentifier(code));
        public static Locale CreateLocale(LocaleIdentifier identifier) => new Locale
        {
            Identifier = identifier, name = identifier.Code, LocaleName = identifier.CultureInfo.NativeName, Formatter = identifier.CultureInfo
        };

        public override string ToString() => LocaleName + " (" + Identifier.Code + ")";
    }
}
