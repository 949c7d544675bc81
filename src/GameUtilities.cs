/*
 * Provides color, enum and sequence helpers for the game. GetColorForPlayer maps a player number
 * and a Scenario to a color with full saturation and brightness, and uses a second hue list when
 * IsIn finds the scenario among Tuareg and Nilo. GetHTMLStringColorForPlayer turns that color into
 * hex text. GetEnumValueFromString looks up an enum member by name, ignoring case, and MaxBy and
 * MinBy pick an element by a computed key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A collection of useful extension methods for the game
/// </summary>
public static class GameUtilities
{
	/// <summary>
	/// Gets the color for a given player.
	/// </summary>
	/// <returns>The color.</returns>
	/// <param name="jugador">Jugador.</param>
	public static Color GetColorForPlayer(int jugador, Scenario escenario)
	{
		// Any player number outside the six cases gets black, with saturation and value at zero.
		// Player one keeps hue 0 in every scenario, while players two to six use a separate hue
		// list in the Tuareg and Nilo scenarios.
		switch (jugador)
		{
			case Jugador.JugadorUno:
				return Color.HSVToRGB(0f / 360, 100f / 100, 100f / 100);
			case Jugador.JugadorDos:
                if (escenario.IsIn(Scenario.Tuareg, Scenario.Nilo))
                {
                    return Color.HSVToRGB(0.31f, 1f, 1f);
                }
				return Color.HSVToRGB(0.07f, 1f, 1f);
			case Jugador.JugadorTres:
                if (escenario.IsIn(Scenario.Tuareg, Scenario.Nilo))
                {
                    return Color.HSVToRGB(0.46f, 1f, 1f);
                }
				return Color.HSVToRGB(0.16f, 1f, 1f);
			case Jugador.JugadorCuatro:
                if (escenario.IsIn(Scenario.Tuareg, Scenario.Nilo))
                {
                    return Color.HSVToRGB(0.61f, 1f, 1f);
                }
				return Color.HSVToRGB(0.46f, 1f, 1f);
			case Jugador.JugadorCinco:
                if (escenario.IsIn(Scenario.Tuareg, Scenario.Nilo))
                {
                    return Color.HSVToRGB(0.76f, 1f, 1f);
                }
				return Color.HSVToRGB(0.61f, 1f, 1f);
			case Jugador.JugadorSeis:
                if (escenario.IsIn(Scenario.Tuareg, Scenario.Nilo))
                {
                    return Color.HSVToRGB(0.87f, 1f, 1f);
                }
				return Color.HSVToRGB(0.76f, 1f, 1f);
			default:
				return Color.HSVToRGB(0f / 360, 0f / 100, 0f / 100);
		}
	}
    
	public static string GetHTMLStringColorForPlayer(int jugador, Scenario escenario)
	{
		// ToHtmlStringRGB gives six hex digits with no leading '#' and no alpha, so a '#' has to
		// be added wherever markup needs one.
		return ColorUtility.ToHtmlStringRGB(GetColorForPlayer(jugador, escenario));
	}


	/// <summary>
	/// Text to Enum
	/// </summary>
	/// <returns>The enum value from string.</returns>
	/// <param name="str">String.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T GetEnumValueFromString<T>(string str) where T : System.Enum
	{

		Type enumType = typeof(T);
		// Holds the first declared value, which is returned when str is null, empty or matches no
		// member name.
		object defaultValue = Enum.GetValues(enumType).GetValue(0);

		if (!enumType.UnderlyingSystemType.IsEnum)
		{
			throw new Exception("EnumType must be an Enumeration type.");
		}

		Array enumValArray = Enum.GetValues(enumType);

		if (!String.IsNullOrEmpty(str))
		{
			foreach (T val in enumValArray)
			{
				// Both sides are upper-cased before comparing, so "abc" matches a member named
				// Abc, and the first match wins.
				if (val.ToString().ToUpper().Equals(str.ToUpper()))
				{
					defaultValue = val;
					break;
				}
			}
		}

		return (T)defaultValue;
	}

	public static T MaxBy<T, R>(this IEnumerable<T> en, Func<T, R> evaluate) 
		where R : IComparable<R> 
	{
		// evaluate runs once per element. Aggregate has no seed, so an empty sequence throws
		// InvalidOperationException, and the strict comparison keeps the earliest element among
		// equal keys.
		return en.Select(t => new Tuple<T, R>(t, evaluate(t)))
			.Aggregate((max, next) 
				=> next.Item2.CompareTo(max.Item2) > 0 ? next : max).Item1;
	}

	public static T MinBy<T, R>(this IEnumerable<T> en, Func<T, R> evaluate)
		where R : IComparable<R>
	{
		// Works like MaxBy with the comparison reversed: empty input throws, and ties keep the
		// first element.
		return en.Select(t => new Tuple<T, R>(t, evaluate(t)))
			.Aggregate((max, next)
				=> next.Item2.CompareTo(max.Item2) < 0 ? next : max).Item1;
	}

    public static bool IsIn<TEnum>(this TEnum value, params TEnum[] values) where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        if (!typeof(TEnum).IsEnum)
        {
            throw new ArgumentException("TEnum must be an enum type");
        }

        // Returns true on the first equal entry, and an empty values list gives false.
        var comparer = EqualityComparer<TEnum>.Default;
        foreach (var val in values)
        {
            if (comparer.Equals(value, val))
            {
                return true;
            }
        }
        return false;
    }
}
