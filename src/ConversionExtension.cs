/*
 * Converts Hexamap Coords to a Vector2, mapping X and Y directly.
 */
using UnityEngine;

public static class ConversionExtension {
    public static Vector2 ToVector(this Hexamap.Coords coords) {
        return new Vector2(coords.X, coords.Y);
    }
}
