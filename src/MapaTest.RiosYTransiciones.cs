/*
 * Picks river tiles for hex cells from a six-character pattern of '0' and '1' characters, and
 * decides whether a hex lies on a boundary between landforms or biomes. colocaRio writes one tile
 * asset into tilemapRio per call, picking at random among variants where the pattern has more than
 * one asset. volteaDisposicion mirrors a pattern by reversing each three-character half on its
 * own. The two transition checks look first at the immediate neighbours and then, on a coin flip,
 * at the ring two steps out. Every random choice draws from mapa.RandomObject, so results depend
 * on the order in which these methods are called against that shared generator.
 */
using Unity.Netcode;
using UnityEngine;
using Hexamap;
using System;
using System.Linq;
using UnityEngine.Tilemaps;

public partial class MapaTest : MonoBehaviour
{
    /// <summary>
    /// Reverses characters 0–2 and 3–5 separately, so "110100" becomes "011001". The input needs at
    /// least six characters or indexing throws, and any characters past the sixth are dropped.
    /// </summary>
    private string volteaDisposicion(string disposicion)
    {
        // Starting with ToString makes every following + a string concatenation; char + char alone
        // would add the character codes as integers.
        return disposicion[2].ToString() + disposicion[1] + disposicion[0] + disposicion[5] + disposicion[4] + disposicion[3];
    }

    /// <summary>
    /// Matches the pattern exactly, with an ordinal comparison, against all 64 combinations of six
    /// '0'/'1' characters. Any other string, such as a wrong length or other characters, only logs
    /// a message and leaves the cell unchanged.
    /// </summary>
    private void colocaRio(Vector3Int coordenadasHex, string disposicion)
    {
        // An all-zero pattern still places a tile, hexRiver000000_00, rather than clearing the
        // cell.
        if (disposicion.Equals("000000")) tilemapRio.SetTile(coordenadasHex, hexRiver000000_00);
        else if (disposicion.Equals("000001")) tilemapRio.SetTile(coordenadasHex, hexRiver000001_00);
        else if (disposicion.Equals("000010")) tilemapRio.SetTile(coordenadasHex, hexRiver000010_00);
        else if (disposicion.Equals("000011")) {
            // Next(0, 3) excludes its upper bound, so it returns 0, 1 or 2 and each of the three
            // variants is equally likely. Only patterns with variants consume a random draw, and
            // fixed patterns consume none.
            switch (mapa.RandomObject.Next(0, 3)){
                case 0: tilemapRio.SetTile(coordenadasHex, hexRiver000011_00); break;
                case 1: tilemapRio.SetTile(coordenadasHex, hexRiver000011_01); break;
                case 2: tilemapRio.SetTile(coordenadasHex, hexRiver000011_02); break;
            }
        }
        else if (disposicion.Equals("000100")) tilemapRio.SetTile(coordenadasHex, hexRiver000100_00);
        else if (disposicion.Equals("000101")) {
            // Next(0, 2) returns 0 or 1, which picks between the two variants.
            switch (mapa.RandomObject.Next(0, 2)){
                case 0: tilemapRio.SetTile(coordenadasHex, hexRiver000101_00); break;
                case 1: tilemapRio.SetTile(coordenadasHex, hexRiver000101_01); break;
            }
        }
        else if (disposicion.Equals("000110")) {
            switch (mapa.RandomObject.Next(0, 2)){
                case 0: tilemapRio.SetTile(coordenadasHex, hexRiver000110_00); break;
                case 1: tilemapRio.SetTile(coordenadasHex, hexRiver000110_01); break;
            }
        }
        else if (disposicion.Equals("000111")) tilemapRio.SetTile(coordenadasHex, hexRiver000111_00);
        else if (disposicion.Equals("001000")) tilemapRio.SetTile(coordenadasHex, hexRiver001000_00);
        else if (disposicion.Equals("001001")) {
            // Three variants again, chosen with equal chance.
            switch (mapa.RandomObject.Next(0, 3)){
                case 0: tilemapRio.SetTile(coordenadasHex, hexRiver001001_00); break;
                case 1: tilemapRio.SetTile(coordenadasHex, hexRiver001001_01); break;
                case 2: tilemapRio.SetTile(coordenadasHex, hexRiver001001_02); break;
            }
        }
        else if (disposicion.Equals("001010")) {
            switch (mapa.RandomObject.Next(0, 2)){
                case 0: tilemapRio.SetTile(coordenadasHex, hexRiver001010_00); break;
                case 1: tilemapRio.SetTile(coordenadasHex, hexRiver001010_01); break;
            }
        }
        else if (disposicion.Equals("001011")) tilemapRio.SetTile(coordenadasHex, hexRiver001011_00);
        else if (disposicion.Equals("001100")) tilemapRio.SetTile(coordenadasHex, hexRiver001100_00);
        else if (disposicion.Equals("001101")) tilemapRio.SetTile(coordenadasHex, hexRiver001101_00);
        else if (disposicion.Equals("001110")) tilemapRio.SetTile(coordenadasHex, hexRiver001110_00);
        else if (disposicion.Equals("001111")) tilemapRio.SetTile(coordenadasHex, hexRiver001111_00);
        else if (disposicion.Equals("010000")) tilemapRio.SetTile(coordenadasHex, hexRiver010000_00);
        else if (disposicion.Equals("010001")) tilemapRio.SetTile(coordenadasHex, hexRiver010001_00);
        else if (disposicion.Equals("010010")) {
            switch (mapa.RandomObject.Next(0, 2)){
                case 0: tilemapRio.SetTile(coordenadasHex, hexRiver010010_00); break;
                case 1: tilemapRio.SetTile(coordenadasHex, hexRiver010010_01); break;
            }
        }
        else if (disposicion.Equals("010011")) tilemapRio.SetTile(coordenadasHex, hexRiver010011_00);
        else if (disposicion.Equals("010100")) {
            switch (mapa.RandomObject.Next(0, 2)){
                case 0: tilemapRio.SetTile(coordenadasHex, hexRiver010100_00); break;
                case 1: tilemapRio.SetTile(coordenadasHex, hexRiver010100_01); break;
            }
        }
        else if (disposicion.Equals("010101")) tilemapRio.SetTile(coordenadasHex, hexRiver010101_00);
        else if (disposicion.Equals("010110")) tilemapRio.SetTile(coordenadasHex, hexRiver010110_00);
        else if (disposicion.Equals("010111")) tilemapRio.SetTile(coordenadasHex, hexRiver010111_00);
        else if (disposicion.Equals("011000")) {
            switch (mapa.RandomObject.Next(0, 2)){
                case 0: tilemapRio.SetTile(coordenadasHex, hexRiver011000_00); break;
                case 1: tilemapRio.SetTile(coordenadasHex, hexRiver011000_01); break;
            }
        }
        else if (disposicion.Equals("011001")) tilemapRio.SetTile(coordenadasHex, hexRiver011001_00);
        else if (disposicion.Equals("011010")) tilemapRio.SetTile(coordenadasHex, hexRiver011010_00);
        else if (disposicion.Equals("011011")) tilemapRio.SetTile(coordenadasHex, hexRiver011011_00);
        else if (disposicion.Equals("011100")) tilemapRio.SetTile(coordenadasHex, hexRiver011100_00);
        else if (disposicion.Equals("011101")) tilemapRio.SetTile(coordenadasHex, hexRiver011101_00);
        else if (disposicion.Equals("011110")) tilemapRio.SetTile(coordenadasHex, hexRiver011110_00);
        else if (disposicion.Equals("011111")) tilemapRio.SetTile(coordenadasHex, hexRiver011111_00);
        else if (disposicion.Equals("100000")) tilemapRio.SetTile(coordenadasHex, hexRiver100000_00);
        else if (disposicion.Equals("100001")) tilemapRio.SetTile(coordenadasHex, hexRiver100001_00);
        else if (disposicion.Equals("100010")) tilemapRio.SetTile(coordenadasHex, hexRiver100010_00);
        else if (disposicion.Equals("100011")) tilemapRio.SetTile(coordenadasHex, hexRiver100011_00);
        else if (disposicion.Equals("100100")) {
            // This pattern also has three variants, so the draw range is 0–2.
            switch (mapa.RandomObject.Next(0, 3)){
                case 0: tilemapRio.SetTile(coordenadasHex, hexRiver100100_00); break;
                case 1: tilemapRio.SetTile(coordenadasHex, hexRiver100100_01); break;
                case 2: tilemapRio.SetTile(coordenadasHex, hexRiver100100_02); break;
            }
        }
        else if (disposicion.Equals("100101")) tilemapRio.SetTile(coordenadasHex, hexRiver100101_00);
        else if (disposicion.Equals("100110")) tilemapRio.SetTile(coordenadasHex, hexRiver100110_00);
        else if (disposicion.Equals("100111")) tilemapRio.SetTile(coordenadasHex, hexRiver100111_00);
        else if (disposicion.Equals("101000")) tilemapRio.SetTile(coordenadasHex, hexRiver101000_00);
        else if (disposicion.Equals("101001")) tilemapRio.SetTile(coordenadasHex, hexRiver101001_00);
        else if (disposicion.Equals("101010")) tilemapRio.SetTile(coordenadasHex, hexRiver101010_00);
        else if (disposicion.Equals("101011")) tilemapRio.SetTile(coordenadasHex, hexRiver101011_00);
        else if (disposicion.Equals("101100")) tilemapRio.SetTile(coordenadasHex, hexRiver101100_00);
        else if (disposicion.Equals("101101")) tilemapRio.SetTile(coordenadasHex, hexRiver101101_00);
        else if (disposicion.Equals("101110")) tilemapRio.SetTile(coordenadasHex, hexRiver101110_00);
        else if (disposicion.Equals("101111")) tilemapRio.SetTile(coordenadasHex, hexRiver101111_00);
        else if (disposicion.Equals("110000")) {
            // Two variants. Only the _01 assets and the three _02 assets listed here are ever
            // chosen at random.
            switch (mapa.RandomObject.Next(0, 2)){
                case 0: tilemapRio.SetTile(coordenadasHex, hexRiver110000_00); break;
                case 1: tilemapRio.SetTile(coordenadasHex, hexRiver110000_01); break;
            }
        }
        else if (disposicion.Equals("110001")) tilemapRio.SetTile(coordenadasHex, hexRiver110001_00);
        else if (disposicion.Equals("110010")) tilemapRio.SetTile(coordenadasHex, hexRiver110010_00);
        else if (disposicion.Equals("110011")) tilemapRio.SetTile(coordenadasHex, hexRiver110011_00);
        else if (disposicion.Equals("110100")) tilemapRio.SetTile(coordenadasHex, hexRiver110100_00);
        else if (disposicion.Equals("110101")) tilemapRio.SetTile(coordenadasHex, hexRiver110101_00);
        else if (disposicion.Equals("110110")) tilemapRio.SetTile(coordenadasHex, hexRiver110110_00);
        else if (disposicion.Equals("110111")) tilemapRio.SetTile(coordenadasHex, hexRiver110111_00);
        else if (disposicion.Equals("111000")) tilemapRio.SetTile(coordenadasHex, hexRiver111000_00);
        else if (disposicion.Equals("111001")) tilemapRio.SetTile(coordenadasHex, hexRiver111001_00);
        else if (disposicion.Equals("111010")) tilemapRio.SetTile(coordenadasHex, hexRiver111010_00);
        else if (disposicion.Equals("111011")) tilemapRio.SetTile(coordenadasHex, hexRiver111011_00);
        else if (disposicion.Equals("111100")) tilemapRio.SetTile(coordenadasHex, hexRiver111100_00);
        else if (disposicion.Equals("111101")) tilemapRio.SetTile(coordenadasHex, hexRiver111101_00);
        else if (disposicion.Equals("111110")) tilemapRio.SetTile(coordenadasHex, hexRiver111110_00);
        else if (disposicion.Equals("111111")) tilemapRio.SetTile(coordenadasHex, hexRiver111111_00);
        else Debug.Log("DISPOSICION RARUNA: "+disposicion);
    }

    /// <summary>
    /// Returns true if a neighbour has a different landform type. With otroLandform empty, any
    /// different type counts; otherwise only a neighbour whose type name equals otroLandform
    /// counts. When no neighbour qualifies, a second check of the outer ring may run.
    /// </summary>
    private bool esTransicionLandform(Hexamap.Tile t, string otroLandform = "")
    {
        // Type.ToString gives the namespace-qualified type name, so otroLandform must be passed in
        // that same full form to match.
        var name = t.Landform.GetType().ToString();

        bool esTransicion = false;
        foreach (CompassPoint cp in Enum.GetValues(typeof(CompassPoint)))
        {
            // Tiles at the map edge lack some compass directions, and ContainsKey avoids a
            // missing-key exception on the indexer.
            if (t.Neighbours.ContainsKey(cp))
            {
                var otherName = t.Neighbours[cp].Landform.GetType().ToString();
                // A neighbour with the same type as t never counts, even when it equals
                // otroLandform.
                if (!name.Equals(otherName) && (otroLandform == "" || otroLandform.Equals(otherName)))
                {
                    // One qualifying neighbour is enough, so the loop stops here.
                    esTransicion = true;
                    break;
                }
            }
        }

        // The outer ring is examined only when no neighbour qualified, and then on half the calls
        // (Next(0,2) returns 0 or 1). A tile whose only differing landform is two steps away is
        // therefore a transition with 50% probability. The draw is consumed only when the first
        // loop found nothing.
        if (!esTransicion && mapa.RandomObject.Next(0,2) == 0)
        {
            // Buscar landforms secundarios
            var coordenadas = Coords.Expand(t.Coords, 2).Except(Coords.Expand(t.Coords, 1));

            // This loop does not break on a match. Since esTransicion only ever changes to true,
            // the result is the same; the loop just visits every ring cell.
            foreach (Coords c in coordenadas)
            {
                var tile = mapa.GetTileFromCoords(c);
                // Coordinates outside the map return null here and are skipped.
                if (tile != null)
                {
                    var otherName = tile.Landform.GetType().ToString();
                    if (!name.Equals(otherName) && (otroLandform == "" || otroLandform.Equals(otherName))) esTransicion = true;
                }
            }
        }

        return esTransicion;
    }

    /// <summary>
    /// Same procedure as esTransicionLandform, but compares Biome.Name strings. An empty otroBioma
    /// accepts any different biome, and otherwise only that name counts.
    /// </summary>
    private bool esTransicionBioma(Hexamap.Tile t, string otroBioma = "")
    {
        var name = t.Biome.Name;

        bool esTransicion = false;
        foreach (CompassPoint cp in Enum.GetValues(typeof(CompassPoint)))
        {
            // Edge tiles are missing some directions, which this check skips.
            if (t.Neighbours.ContainsKey(cp))
            {
                var otherName = t.Neighbours[cp].Biome.Name;
                // The comparison is case-sensitive. A neighbour sharing t's biome is ignored
                // whatever otroBioma is.
                if (!name.Equals(otherName) && (otroBioma == "" || otroBioma.Equals(otherName)))
                {
                    esTransicion = true;
                    break;
                }
            }
        }

        // This runs only on half the calls where no neighbour qualified, and it consumes a draw
        // from the shared generator only in that case.
        if (!esTransicion && mapa.RandomObject.Next(0,2) == 0)
        {
            // Buscar biomas secundarios
            var coordenadas = Coords.Expand(t.Coords, 2).Except(Coords.Expand(t.Coords, 1));

            foreach (Coords c in coordenadas)
            {
                // A null result means the coordinate is off the map, and that cell is skipped.
                var tile = mapa.GetTileFromCoords(c);
                if (tile != null)
                {
                    var otherName = tile.Biome.Name;
                    // There is no break, but once esTransicion is true later cells cannot change
                    // it back.
                    if (!name.Equals(otherName) && (otroBioma == "" || otroBioma.Equals(otherName))) esTransicion = true;
                }
            }
        }

        return esTransicion;
    }

    /// <summary>
    /// Unity calls Update every frame on an enabled component. The body is empty, so nothing runs
    /// per frame.
    /// </summary>
    void Update()
    {
    }
}
