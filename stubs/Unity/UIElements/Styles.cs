// Stand-in for UI Toolkit's inline style values (IStyle, the StyleX value types, keywords and enums) and Experimental.Easing.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    /// <summary>Null is an unset inline value: the stylesheets decide.</summary>
    public enum StyleKeyword { Undefined, Null, Auto }
    public enum DisplayStyle { Flex, None }
    public enum Visibility { Visible, Hidden }
    /// <summary>
    /// Only Column and Row exist here; Unity's FlexDirection also has ColumnReverse and RowReverse.
    /// </summary>
    public enum FlexDirection { Column, Row }
    /// <summary>
    /// Only Wrap exists here, so it is also default(Wrap); Unity's Wrap also has NoWrap and
    /// WrapReverse.
    /// </summary>
    public enum Wrap { Wrap }
    /// <summary>
    /// Only Hidden exists here, so default(Overflow) is Hidden; Unity's Overflow also has Visible,
    /// its first value.
    /// </summary>
    public enum Overflow { Hidden }
    public enum LengthUnit { Pixel, Percent }

    public struct Length : IEquatable<Length>
    {
        public float value;
        public LengthUnit unit;
        public Length(float value, LengthUnit unit = LengthUnit.Pixel) { this.value = value; this.unit = unit; }
        public static bool operator ==(Length a, Length b) => a.Equals(b);
        public static bool operator !=(Length a, Length b) => !a.Equals(b);
        public bool Equals(Length o) => value == o.value && unit == o.unit;
        public override bool Equals(object o) => o is Length l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(value, unit);
        public override string ToString() => unit == LengthUnit.Percent ? value + "%" : value + "px";
    }

    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        public T value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleEnum(T v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleEnum(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static implicit operator StyleEnum<T>(StyleKeyword k) => new StyleEnum<T>(k);
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.Equals(b);
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !a.Equals(b);
        public bool Equals(StyleEnum<T> o) => keyword == o.keyword && EqualityComparer<T>.Default.Equals(value, o.value);
        public override bool Equals(object o) => o is StyleEnum<T> s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct StyleColor : IEquatable<StyleColor>
    {
        public Color value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleColor(Color v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleColor(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleColor(Color v) => new StyleColor(v);
        public static implicit operator StyleColor(StyleKeyword k) => new StyleColor(k);
        public static bool operator ==(StyleColor a, StyleColor b) => a.Equals(b);
        public static bool operator !=(StyleColor a, StyleColor b) => !a.Equals(b);
        public bool Equals(StyleColor o) => keyword == o.keyword && value.Equals(o.value);
        public override bool Equals(object o) => o is StyleColor s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    /// <summary>
    /// Unlike Unity's StyleFloat, this stub declares no == or != operator, so comparisons must go
    /// through Equals.
    /// </summary>
    public struct StyleFloat : IEquatable<StyleFloat>
    {
        public float value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleFloat(float v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleFloat(StyleKeyword k) { value = 0; keyword = k; }
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
        public static implicit operator StyleFloat(StyleKeyword k) => new StyleFloat(k);
        public bool Equals(StyleFloat o) => keyword == o.keyword && value == o.value;
        public override bool Equals(object o) => o is StyleFloat s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    /// <summary>
    /// As with StyleFloat, this stub declares no == or != operator, unlike Unity's StyleLength.
    /// </summary>
    public struct StyleLength : IEquatable<StyleLength>
    {
        public Length value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleLength(Length v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleLength(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
        public static implicit operator StyleLength(StyleKeyword k) => new StyleLength(k);
        public bool Equals(StyleLength o) => keyword == o.keyword && value == o.value;
        public override bool Equals(object o) => o is StyleLength s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct Background
    {
        public Sprite sprite;
        public static Background FromSprite(Sprite s) => new Background { sprite = s };
    }

    public struct StyleBackground
    {
        public Background value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleBackground(Background v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleBackground(Sprite v) : this(Background.FromSprite(v)) { }
        public StyleBackground(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleBackground(StyleKeyword k) => new StyleBackground(k);
    }

    /// <summary>An element's inline style. Every value starts as StyleKeyword.Null (unset).</summary>
    public interface IStyle
    {
        /// <summary>
        /// This IStyle has only these thirteen properties; Unity's has many more, such as margins,
        /// borders and font settings.
        /// </summary>
        StyleEnum<DisplayStyle> display { get; set; }
        StyleEnum<Visibility> visibility { get; set; }
        StyleFloat opacity { get; set; }
        StyleColor color { get; set; }
        StyleBackground backgroundImage { get; set; }
        StyleLength width { get; set; }
        StyleLength height { get; set; }
        StyleLength left { get; set; }
        StyleLength top { get; set; }
        StyleEnum<FlexDirection> flexDirection { get; set; }
        StyleEnum<Wrap> flexWrap { get; set; }
        StyleFloat flexGrow { get; set; }
        StyleEnum<Overflow> overflow { get; set; }
    }

    sealed class InlineStyle : IStyle
    {
        public StyleEnum<DisplayStyle> display { get; set; } = StyleKeyword.Null;
        public StyleEnum<Visibility> visibility { get; set; } = StyleKeyword.Null;
        public StyleFloat opacity { get; set; } = StyleKeyword.Null;
        public StyleColor color { get; set; } = StyleKeyword.Null;
        public StyleBackground backgroundImage { get; set; } = StyleKeyword.Null;
        public StyleLength width { get; set; } = StyleKeyword.Null;
        public StyleLength height { get; set; } = StyleKeyword.Null;
        public StyleLength left { get; set; } = StyleKeyword.Null;
        public StyleLength top { get; set; } = StyleKeyword.Null;
        public StyleEnum<FlexDirection> flexDirection { get; set; } = StyleKeyword.Null;
        public StyleEnum<Wrap> flexWrap { get; set; } = StyleKeyword.Null;
        public StyleFloat flexGrow { get; set; } = StyleKeyword.Null;
        public StyleEnum<Overflow> overflow { get; set; } = StyleKeyword.Null;

        /// <summary>Sets the properties a UXML style attribute names ("display: none; width: 50%"); others are left to the stylesheets.</summary>
        internal void Parse(string css)
        {
            // Only the nine properties in the switch are read, so a declaration such as color,
            // overflow or flex-wrap leaves its value StyleKeyword.Null.
            foreach (var decl in css.Split(';'))
            {
                var kv = decl.Split(':', 2);
                if (kv.Length < 2) continue;
                string v = kv[1].Trim();
                switch (kv[0].Trim())
                {
                    // Any display value other than none gives Flex, and any visibility value other
                    // than hidden gives Visible.
                    case "display": display = v == "none" ? DisplayStyle.None : DisplayStyle.Flex; break;
                    case "visibility": visibility = v == "hidden" ? Visibility.Hidden : Visibility.Visible; break;
                    case "opacity": opacity = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); break;
                    case "flex-grow": flexGrow = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); break;
                    // Because the enum has no reverse values, row-reverse reads as Row and
                    // column-reverse as Column.
                    case "flex-direction": flexDirection = v.StartsWith("row") ? FlexDirection.Row : FlexDirection.Column; break;
                    case "width": width = ParseLength(v); break;
                    case "height": height = ParseLength(v); break;
                    case "left": left = ParseLength(v); break;
                    case "top": top = ParseLength(v); break;
                }
            }
        }

        static StyleLength ParseLength(string v)
        {
            if (v == "auto") return StyleKeyword.Auto;
            bool percent = v.EndsWith("%");
            float f = float.Parse(v.TrimEnd('%', 'p', 'x'), System.Globalization.CultureInfo.InvariantCulture);
            return new Length(f, percent ? LengthUnit.Percent : LengthUnit.Pixel);
        }
    }
}

namespace UnityEngine.UIElements.Experimental
{
    /// <summary>Stand-in for the experimental animation easings (GameScreen names the namespace).</summary>
    public static class Easing { }
}
