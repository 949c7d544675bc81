/*
 * Paints a generated hex map onto Unity tilemaps. Dibuja walks every tile of mapa and converts its
 * coordinates to a tilemap cell. It then picks a tile asset from the tile's biome name, its
 * landform type, and the biomes and landforms around it, taking a random variant from
 * mapa.RandomObject. World-limit tiles go to tilemapMar, with coast overlays on tilemapTierra, and
 * the six named land biomes go to tilemapTierra. River-coast landforms also get a river piece on
 * tilemapRio, built from a six-character neighbour pattern passed through volteaDisposicion and
 * colocaRio, and river mouths are drawn on adjacent sea cells. A second pass pairs neighbouring
 * river tiles gathered in the first and redraws both so they run into each other.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Hexamap;
using static Hexamap.WorldMap;
using Tile = Hexamap.Tile;

public partial class MapaTest : MonoBehaviour
{
    /// <summary>
    /// Works in two passes: the foreach paints terrain and a first river piece for each tile, and
    /// the block after it repaints the paired river tiles left in tilesConRio. No tilemap is
    /// cleared here. SetTile replaces only the cells it writes, so a cell not written on this call
    /// keeps whatever tile it held. The order of random draws depends on tile order and on which
    /// branches draw, so adding or removing a draw anywhere shifts every later choice.
    /// </summary>
    public void Dibuja() {
        // Set per tile: Coords.Y becomes the column and Coords.X the row, and odd rows shift one
        // column left. For example, Coords X=3,Y=5 gives (4,3,0) and X=2,Y=5 gives (5,2,0). The
        // paired-river pass repeats this conversion, so the two must change together.
        Vector3Int tilemapPosition;
        // Collects river-coast tiles whose flipped pattern has exactly three river links with two
        // of them side by side. The pass after the loop consumes it, removing tiles two at a time.
        List<Tile> tilesConRio = new List<Tile>();
        // Each tile is painted on its own; the only state that carries between iterations is
        // mapa.RandomObject and tilesConRio.
        foreach (Tile hexTile in mapa.Tiles) {
            // Holds the landform's namespace-qualified type name, which every landform test below
            // compares against.
            string landformType;

            // Convierte coordenadas axiales a las correctas para un tilemap.
            if (hexTile.Coords.X % 2 != 0) tilemapPosition = new Vector3Int(hexTile.Coords.Y - 1, hexTile.Coords.X, 0);
                else tilemapPosition = new Vector3Int(hexTile.Coords.Y, hexTile.Coords.X, 0);

             // GetType().ToString() yields the full name, for example "Hexamap.LandformForest". A
             // landform class with another name or namespace matches no landform branch and falls
             // through to the neighbour checks or the plain fallback of its biome.
             landformType = hexTile.Landform.GetType().ToString();
  
  
            // Biome names are compared as exact, case-sensitive strings. A biome whose name
            // matches none of the branches below paints nothing on tilemapMar or tilemapTierra,
            // although the river step at the end of the loop still runs for it.
            if (hexTile.Biome.Name.Equals("__WORLDLIMITS__")) {
                //Es un borde, pinta mar.
                if (esTransicionBioma(hexTile, "")) {
                    // Stays false unless the FRIO check below sets it, so sea next to other biomes
                    // always gets calm water rather than icebergs.
                    bool poneIceberg = false;        
                        
                    // Only edge sea beside the cold biome can carry icebergs, and the chance rises
                    // with the number of land neighbours counted next.
                    if(esTransicionBioma(hexTile,"FRIO")) {
                        // Counts neighbours whose biome is not __WORLDLIMITS__, which means land
                        // around this sea cell. Compass points with no entry in Neighbours are
                        // skipped by the ContainsKey test.
                        int numVecinosMar = 0;
                        foreach (CompassPoint cp in System.Enum.GetValues(typeof(CompassPoint))) {
                            if(hexTile.Neighbours.ContainsKey(cp) && !"__WORLDLIMITS__".Equals(hexTile.Neighbours[cp].Biome.Name)) {
                                numVecinosMar++;
                            }
                        }
                        // Draws 0, 1 or 2 and is used only for the iceberg decision below.
                        int auxRandom = mapa.RandomObject.Next(0,3);
                        // With 0–2 land neighbours, the inner test gives icebergs only on
                        // auxRandom 0 (1 in 3). With 3 or 4, auxRandom 2 enters this branch and
                        // gets none, while 0 or 1 reach the else and get icebergs (2 in 3). With 5
                        // or more, the else always applies. For example, 4 land neighbours and
                        // auxRandom 1 gives icebergs.
                        if(numVecinosMar <= 4 && (numVecinosMar <= 2 || auxRandom == 2)) {
                            if(auxRandom == 0) {
                                poneIceberg = true;
                            }
                        } else {
                            poneIceberg = true;
                        }
                    }

                    if (poneIceberg) {
                        // Picks one of four iceberg variants with equal odds, 1 in 4 each.
                        switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapMar.SetTile(tilemapPosition, hexOceanIceBergs00); break;
                            case 1: tilemapMar.SetTile(tilemapPosition, hexOceanIceBergs01); break;
                            case 2: tilemapMar.SetTile(tilemapPosition, hexOceanIceBergs02); break;
                            case 3: tilemapMar.SetTile(tilemapPosition, hexOceanIceBergs03); break;
                        } 
                    } else {
                        // Picks one of four calm-water variants with equal odds. Both this draw
                        // and the iceberg draw advance the generator once.
                        switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapMar.SetTile(tilemapPosition, hexOceanCalm00); break;
                            case 1: tilemapMar.SetTile(tilemapPosition, hexOceanCalm01); break;
                            case 2: tilemapMar.SetTile(tilemapPosition, hexOceanCalm02); break;
                            case 3: tilemapMar.SetTile(tilemapPosition, hexOceanCalm03); break;
                        } 
                    }

                    // Builds the coast pattern: one character per compass point that has a
                    // neighbour entry, in enum order. '1' marks a neighbour that is not
                    // __WORLDLIMITS__, and '0' marks another world-limit cell.
                    string disposicionVecinos = string.Empty;
                    // Becomes true as soon as one '1' is written, so an all-'0' pattern never
                    // reaches the lookup and a sea cell with no land around it gets no coast
                    // overlay.
                    bool hayLimitesMundo = false;
                    foreach (CompassPoint cp in System.Enum.GetValues(typeof(CompassPoint))) {
                        if(hexTile.Neighbours.ContainsKey(cp)) {
                            if(!hexTile.Neighbours[cp].Biome.Name.Equals("__WORLDLIMITS__")) {
                                disposicionVecinos += "1";
                                hayLimitesMundo = true;
                            } else  {
                                disposicionVecinos += "0";
                            }
                        }
                    }
                    if(hayLimitesMundo) {
                        // The pattern goes through volteaDisposicion before matching, the same way
                        // the river patterns do, so the hexCoast asset names are keyed on that
                        // method's output rather than on raw enum order.
                        disposicionVecinos = volteaDisposicion(disposicionVecinos);
                        // One draw selects between the _00 and _01 variant. It is taken even when
                        // no pattern below matches, so it always advances the generator.
                        int auxRandom = mapa.RandomObject.Next(0,2);
                        // The chain lists every six-character 0/1 string except "000000", 63 in
                        // all, each mapped to its own pair of hexCoast assets. Any other string
                        // falls through and paints no coast. The coast tile goes on tilemapTierra
                        // above the sea tile already set on tilemapMar, so the cell ends up with
                        // both layers.
                        if(disposicionVecinos.Equals("000001")) {
                            switch(auxRandom) {
                                // Each branch of this chain follows one shape: auxRandom 0 takes
                                // the _00 asset and 1 takes the _01 asset, so each variant has a 1
                                // in 2 chance.
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast000001_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast000001_01); break;
                            }
                        } else if(disposicionVecinos.Equals("000010")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast000010_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast000010_01); break;
                            }
                        } else if(disposicionVecinos.Equals("000011")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast000011_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast000011_01); break;
                            }
                        } else if(disposicionVecinos.Equals("000100")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast000100_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast000100_01); break;
                            }
                        } else if(disposicionVecinos.Equals("000101")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast000101_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast000101_01); break;
                            }
                        } else if(disposicionVecinos.Equals("000110")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast000110_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast000110_01); break;
                            }
                        } else if(disposicionVecinos.Equals("000111")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast000111_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast000111_01); break;
                            }
                        } else if(disposicionVecinos.Equals("001000")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast001000_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast001000_01); break;
                            }
                        } else if(disposicionVecinos.Equals("001001")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast001001_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast001001_01); break;
                            }
                        } else if(disposicionVecinos.Equals("001010")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast001010_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast001010_01); break;
                            }
                        } else if(disposicionVecinos.Equals("001011")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast001011_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast001011_01); break;
                            }
                        } else if(disposicionVecinos.Equals("001100")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast001100_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast001100_01); break;
                            }
                        } else if(disposicionVecinos.Equals("001101")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast001101_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast001101_01); break;
                            }
                        } else if(disposicionVecinos.Equals("001110")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast001110_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast001110_01); break;
                            }
                        } else if(disposicionVecinos.Equals("001111")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast001111_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast001111_01); break;
                            }
                        } else if(disposicionVecinos.Equals("010000")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast010000_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast010000_01); break;
                            }
                        } else if(disposicionVecinos.Equals("010001")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast010001_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast010001_01); break;
                            }
                        } else if(disposicionVecinos.Equals("010010")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast010010_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast010010_01); break;
                            }
                        } else if(disposicionVecinos.Equals("010011")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast010011_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast010011_01); break;
                            }
                        } else if(disposicionVecinos.Equals("010100")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast010100_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast010100_01); break;
                            }
                        } else if(disposicionVecinos.Equals("010101")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast010101_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast010101_01); break;
                            }
                        } else if(disposicionVecinos.Equals("010110")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast010110_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast010110_01); break;
                            }
                        } else if(disposicionVecinos.Equals("010111")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast010111_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast010111_01); break;
                            }
                        } else if(disposicionVecinos.Equals("011000")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast011000_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast011000_01); break;
                            }
                        } else if(disposicionVecinos.Equals("011001")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast011001_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast011001_01); break;
                            }
                        } else if(disposicionVecinos.Equals("011010")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast011010_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast011010_01); break;
                            }
                        } else if(disposicionVecinos.Equals("011011")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast011011_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast011011_01); break;
                            }
                        } else if(disposicionVecinos.Equals("011100")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast011100_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast011100_01); break;
                            }
                        } else if(disposicionVecinos.Equals("011101")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast011101_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast011101_01); break;
                            }
                        } else if(disposicionVecinos.Equals("011110")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast011110_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast011110_01); break;
                            }
                        } else if(disposicionVecinos.Equals("011111")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast011111_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast011111_01); break;
                            }
                        } else if(disposicionVecinos.Equals("100000")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast100000_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast100000_01); break;
                            }
                        } else if(disposicionVecinos.Equals("100001")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast100001_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast100001_01); break;
                            }
                        } else if(disposicionVecinos.Equals("100010")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast100010_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast100010_01); break;
                            }
                        } else if(disposicionVecinos.Equals("100011")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast100011_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast100011_01); break;
                            }
                        } else if(disposicionVecinos.Equals("100100")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast100100_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast100100_01); break;
                            }
                        } else if(disposicionVecinos.Equals("100101")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast100101_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast100101_01); break;
                            }
                        } else if(disposicionVecinos.Equals("100110")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast100110_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast100110_01); break;
                            }
                        } else if(disposicionVecinos.Equals("100111")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast100111_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast100111_01); break;
                            }
                        } else if(disposicionVecinos.Equals("101000")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast101000_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast101000_01); break;
                            }
                        } else if(disposicionVecinos.Equals("101001")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast101001_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast101001_01); break;
                            }
                        } else if(disposicionVecinos.Equals("101010")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast101010_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast101010_01); break;
                            }
                        } else if(disposicionVecinos.Equals("101011")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast101011_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast101011_01); break;
                            }
                        } else if(disposicionVecinos.Equals("101100")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast101100_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast101100_01); break;
                            }
                        } else if(disposicionVecinos.Equals("101101")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast101101_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast101101_01); break;
                            }
                        } else if(disposicionVecinos.Equals("101110")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast101110_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast101110_01); break;
                            }
                        } else if(disposicionVecinos.Equals("101111")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast101111_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast101111_01); break;
                            }
                        } else if(disposicionVecinos.Equals("110000")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast110000_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast110000_01); break;
                            }
                        } else if(disposicionVecinos.Equals("110001")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast110001_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast110001_01); break;
                            }
                        } else if(disposicionVecinos.Equals("110010")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast110010_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast110010_01); break;
                            }
                        } else if(disposicionVecinos.Equals("110011")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast110011_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast110011_01); break;
                            }
                        } else if(disposicionVecinos.Equals("110100")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast110100_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast110100_01); break;
                            }
                        } else if(disposicionVecinos.Equals("110101")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast110101_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast110101_01); break;
                            }
                        } else if(disposicionVecinos.Equals("110110")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast110110_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast110110_01); break;
                            }
                        } else if(disposicionVecinos.Equals("110111")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast110111_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast110111_01); break;
                            }
                        } else if(disposicionVecinos.Equals("111000")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast111000_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast111000_01); break;
                            }
                        } else if(disposicionVecinos.Equals("111001")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast111001_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast111001_01); break;
                            }
                        } else if(disposicionVecinos.Equals("111010")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast111010_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast111010_01); break;
                            }
                        } else if(disposicionVecinos.Equals("111011")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast111011_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast111011_01); break;
                            }
                        } else if(disposicionVecinos.Equals("111100")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast111100_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast111100_01); break;
                            }
                        } else if(disposicionVecinos.Equals("111101")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast111101_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast111101_01); break;
                            }
                        } else if(disposicionVecinos.Equals("111110")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast111110_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast111110_01); break;
                            }
                        } else if(disposicionVecinos.Equals("111111")) {
                            switch(auxRandom) {
                                case 0: tilemapTierra.SetTile(tilemapPosition,hexCoast111111_00); break;
                                case 1: tilemapTierra.SetTile(tilemapPosition,hexCoast111111_01); break;
                            }
                        }
                    }
                } else {
                    // Edge sea that fails the transition check at the head of this branch gets
                    // plain ocean, with no iceberg logic and no coast overlay on tilemapTierra.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        case 0: tilemapMar.SetTile(tilemapPosition, hexOcean00); break;
                        case 1: tilemapMar.SetTile(tilemapPosition, hexOcean01); break;
                        case 2: tilemapMar.SetTile(tilemapPosition, hexOcean02); break;
                        case 3: tilemapMar.SetTile(tilemapPosition, hexOcean03); break;
                    } 
                }
            } else if (hexTile.Biome.Name.Equals("HUMEDO")) {
                //Bioma Húmedo.
                if (landformType.Equals("Hexamap.LandformForest")) {
                    // A humid forest next to the cold biome is drawn as pine, and a humid forest
                    // elsewhere as broadleaf.
                    if(esTransicionBioma(hexTile,"FRIO")) {
                        //Bosque de varios biomas.
                        switch(mapa.RandomObject.Next(0, 9)) {
                            // Next(0, 9) gives nine outcomes and cases are paired, so each of the
                            // four pine variants has a 2 in 9 chance and the clearing has 1 in 9.
                            // For example, a draw of 5 gives hexForestPine02.
                            case 0:
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexForestPine00); break;
                            case 2:
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexForestPine01); break;
                            case 4:
                            case 5: tilemapTierra.SetTile(tilemapPosition,hexForestPine02); break;
                            case 6:
                            case 7: tilemapTierra.SetTile(tilemapPosition,hexForestPine03); break;
                            case 8: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowTransitionClearing00); break;
                        } 

                    } else {
                        //Bosque normal.
                        switch(mapa.RandomObject.Next(0, 4)) {
                            // Each broadleaf variant has a 1 in 4 chance.
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexForestBroadleaf00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexForestBroadleaf01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexForestBroadleaf02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexForestBroadleaf03); break;
                        }
                    }
                } else if (landformType.Equals("Hexamap.LandformMountains")) {
                    // Pinta montaña.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Humid mountains use the plain mountain set. Mountain tiles in other
                        // biomes use their own sets.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexMountain00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexMountain01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexMountain02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexMountain03); break;
                    }
                } else if(landformType.Equals("Hexamap.LandformLake")) {
                    // Pinta zona de pantanos.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // In this biome a lake landform is drawn as marsh, not open water.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexMarsh00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexMarsh01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexMarsh02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexMarsh03); break;
                    }
                } else if(landformType.Equals("Hexamap.LandformFarm")) {
                    // Pinta granja.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // These farm assets are reused below for tiles that only border a farm, so
                        // both cases look alike.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexPlainsFarm00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexPlainsFarm01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexPlainsFarm02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexPlainsFarm03); break;
                    }
                } else if(esTransicionBioma(hexTile,"FRIO")) {
                    //Hexagonos de varios biomas, solo entre frio y humedo
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // The cold-neighbour test comes before the mountain, farm and forest
                        // neighbour tests. A humid tile next to both cold land and mountains
                        // therefore gets cold plains, not hills.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexPlainsCold00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexPlainsCold01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexPlainsCold02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexPlainsCold03); break;
                    }
                } else if(esTransicionLandform(hexTile,"Hexamap.LandformMountains")) {
                    // Near mountains, the tropical neighbour decides between hills and highlands.
                    // This branch is reached only if no landform of the tile itself matched above
                    // and the tile does not border the cold biome.
                    if(esTransicionBioma(hexTile,"TROPICAL")) {
                        switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexHills00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexHills01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexHills02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexHills03); break;
                        }
                    } else {
                        switch(mapa.RandomObject.Next(0, 4)) {
                            // Highlands are the mountain-adjacent case without a tropical
                            // neighbour.
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexHighlands00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexHighlands01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexHighlands02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexHighlands03); break;
                        }
                    }
                } else if(esTransicionLandform(hexTile,"Hexamap.LandformFarm")) {
                    // Hexagonos con granja
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Reached by tiles that border a farm but are not farms themselves and
                        // border neither cold land nor mountains.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexPlainsFarm00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexPlainsFarm01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexPlainsFarm02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexPlainsFarm03); break;
                    }
                } else if(esTransicionLandform(hexTile,"Hexamap.LandformForest")) {
                    // Hexagonos con bosque
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Forest-adjacent tiles become woodlands only after the mountain and farm
                        // neighbour tests have failed.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexWoodlands00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexWoodlands01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexWoodlands02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexWoodlands03); break;
                    }
                } else if(esTransicionBioma(hexTile,"DESIERTO") || esTransicionBioma(hexTile,"ARIDO") || esTransicionBioma(hexTile,"VOLCANICO")) {
                    // Hexagonos con el desierto
                    switch(mapa.RandomObject.Next(0, 4)) {
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexScrublands00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexScrublands01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexScrublands02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexScrublands03); break;
                    }
                } else {
                    // Pinta llano.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // The final fallback also catches landforms with no branch of their own,
                        // such as river coasts or oasis, in this biome.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexPlains00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexPlains01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexPlains02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexPlains03); break;
                    }
                }
            } else if(hexTile.Biome.Name.Equals("FRIO")) {
                // Bioma frío.
                if (landformType.Equals("Hexamap.LandformForest")) {
                    //En el frío loa bosques pueden contener otro bioma.
                    if(esTransicionBioma(hexTile,"")) {
                        // The transition check at the head of this branch picks the transition
                        // pines, and the else uses snow-covered pines. Both use the same nine-way
                        // draw: 2 in 9 for each of four variants and 1 in 9 for the clearing.
                        switch(mapa.RandomObject.Next(0, 9)) {
                            case 0:
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowTransition00); break;
                            case 2:
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowTransition01); break;
                            case 4:
                            case 5: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowTransition02); break;
                            case 6:
                            case 7: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowTransition03); break;
                            case 8: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowTransitionClearing00); break;
                        } 
                    } else {
                        switch(mapa.RandomObject.Next(0, 9)) {
                            case 0:
                            // A draw of 8 gives the snow-covered clearing and 0–7 give the four
                            // pine variants in pairs.
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowCovered00); break;
                            case 2:
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowCovered01); break;
                            case 4:
                            case 5: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowCovered02); break;
                            case 6:
                            case 7: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowCovered03); break;
                            case 8: tilemapTierra.SetTile(tilemapPosition,hexForestPineSnowCoveredClearing00); break;
                        } 
                    }
                } else if (landformType.Equals("Hexamap.LandformMountains")) {
                    // Pinta montaña.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Each snowy mountain variant has a 1 in 4 chance.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexMountainSnow00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexMountainSnow01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexMountainSnow02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexMountainSnow03); break;
                    }
                } else if(landformType.Equals("Hexamap.LandformOasis")) {
                    // Pinta Oasis frío
                    if(esTransicionBioma(hexTile,"HUMEDO") || esTransicionBioma(hexTile,"TROPICAL") || esTransicionBioma(hexTile,"DESIERTO") || esTransicionBioma(hexTile,"ARIDO") || esTransicionBioma(hexTile,"VOLCANICO")) {
                        // Two outcomes with equal odds: a pond on a snow edge or a pond on cold
                        // plains.
                        switch(mapa.RandomObject.Next(0, 2)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexPlainsColdSnowTransitionPond00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexPlainsColdPond00); break;
                        }
                    } else {
                        // With no warmer neighbour there is a single asset and no random draw, so
                        // this path leaves the generator untouched.
                        tilemapTierra.SetTile(tilemapPosition,hexPlainsColdSnowCoveredPond00);
                    }
                } else if(esTransicionLandform(hexTile,"Hexamap.LandformMountains")) {
                    // Near mountains, cold tiles become hills. The same five-biome test chooses
                    // the snow-transition set or the fully snow-covered set.
                    if(esTransicionBioma(hexTile,"HUMEDO") || esTransicionBioma(hexTile,"TROPICAL") || esTransicionBioma(hexTile,"DESIERTO") || esTransicionBioma(hexTile,"ARIDO") || esTransicionBioma(hexTile,"VOLCANICO")) {
                        switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexHillsColdSnowTransition00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexHillsColdSnowTransition01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexHillsColdSnowTransition02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexHillsColdSnowTransition03); break;
                        }
                    } else {
                        switch(mapa.RandomObject.Next(0, 4)) {
                            // Each snow-covered hill variant has a 1 in 4 chance.
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexHillsColdSnowCovered00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexHillsColdSnowCovered01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexHillsColdSnowCovered02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexHillsColdSnowCovered03); break;
                        }
                    }  
                } else {
                    if(esTransicionBioma(hexTile,"HUMEDO") || esTransicionBioma(hexTile,"TROPICAL") || esTransicionBioma(hexTile,"DESIERTO") || esTransicionBioma(hexTile,"ARIDO") || esTransicionBioma(hexTile,"VOLCANICO")) {
                        // Cold plains beside a warmer biome use the snow-transition plains set, 1
                        // in 4 each.
                        switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexPlainsColdSnowTransition00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexPlainsColdSnowTransition01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexPlainsColdSnowTransition02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexPlainsColdSnowTransition03); break;
                        }
                    } else {
                        // Eight outcomes: 0–3 snow-covered plains and 4–7 snow fields, each asset
                        // 1 in 8. For example, a draw of 6 gives hexSnowField02.
                        switch(mapa.RandomObject.Next(0, 8)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexPlainsColdSnowCovered00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexPlainsColdSnowCovered01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexPlainsColdSnowCovered02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexPlainsColdSnowCovered03); break;
                            case 4: tilemapTierra.SetTile(tilemapPosition,hexSnowField00); break;
                            case 5: tilemapTierra.SetTile(tilemapPosition,hexSnowField01); break;
                            case 6: tilemapTierra.SetTile(tilemapPosition,hexSnowField02); break;
                            case 7: tilemapTierra.SetTile(tilemapPosition,hexSnowField03); break;
                        }
                    }
                }
                
            }  else if(hexTile.Biome.Name.Equals("TROPICAL")) {
                //Bioma Tropical.
                if (landformType.Equals("Hexamap.LandformForest")) {
                    // Pinta selva Tropical
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Tropical forest is drawn as jungle, 1 in 4 per variant.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexJungle00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexJungle01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexJungle02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexJungle03); break;
                    }
                } else if(landformType.Equals("Hexamap.LandformMountains")) {
                    // Pinta montaña tropical.
                    switch(mapa.RandomObject.Next(0, 9)) {
                        case 0: 
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexDesertRedMountains00); break;
                        case 2: 
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexDesertRedMountains01); break;
                        case 4: 
                        case 5: tilemapTierra.SetTile(tilemapPosition,hexDesertRedMountains02); break;
                        case 6: 
                        case 7: tilemapTierra.SetTile(tilemapPosition,hexDesertRedMountains03); break;
                        case 8: tilemapTierra.SetTile(tilemapPosition,hexDesertRedMesaLarge00); break;
                    }
                } else if(landformType.Equals("Hexamap.LandformLake")) {
                    // Pinta ciénaga.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // In this biome a lake landform is drawn as bog.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexBog00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexBog01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexBog02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexBog03); break;
                    }
                } else if(esTransicionLandform(hexTile,"Hexamap.LandformMountains")) {
                    // A humid neighbour makes these hills use the same hexHills set as humid
                    // tiles. Otherwise they are red desert hills.
                    if(esTransicionBioma(hexTile,"HUMEDO")) {
                        // Colinas humedas.
                         switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexHills00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexHills01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexHills02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexHills03); break;
                         }
                    } else {
                        // Colinas Tropicales.
                         switch(mapa.RandomObject.Next(0, 4)) {
                            // Red hills are the mountain-adjacent case without a humid neighbour,
                            // 1 in 4 each.
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexDesertRedHills00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexDesertRedHills01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexDesertRedHills02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexDesertRedHills03); break;
                         }
                    }
                } else if(esTransicionLandform(hexTile,"Hexamap.LandformLake")) {
                    // Hexagonos cercanos a Ciénaga.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // The lake-neighbour test runs after the mountain-neighbour test, so a
                        // tile next to both gets hills, not wetlands.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexWetlands00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexWetlands01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexWetlands02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexWetlands03); break;
                    }
                } else {
                    // Llano tropical.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // The fallback for this biome. It also covers landforms such as oasis or
                        // farm, which have no tropical branch.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexTropicalPlains00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexTropicalPlains01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexTropicalPlains02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexTropicalPlains03); break;
                    }
                }
            } else if(hexTile.Biome.Name.Equals("DESIERTO")) {
                // Bioma desierto.
                if(landformType.Equals("Hexamap.LandformForest")) {
                    // Bosques desierto, palmeras.
                    if(esTransicionBioma(hexTile,"")) {
                        switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexGrassySandPalms00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexGrassySandPalms01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexGrassySandPalms02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexGrassySandPalms03); break;
                        }
                    } else {
                        // Each bare-sand palm variant has a 1 in 4 chance.
                        switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexSandPalms00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexSandPalms01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexSandPalms02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexSandPalms03); break;
                        }
                    }
                } else if(landformType.Equals("Hexamap.LandformOasis")) {
                    // Pinta Oasis.
                    switch(mapa.RandomObject.Next(0, 2)) {
                        // The desert oasis has two variants with equal odds and no neighbour
                        // checks.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexDesertDunesOasis00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexDesertDunesOasis01); break;
                    }
                } else if(esTransicionBioma(hexTile,"HUMEDO") || esTransicionBioma(hexTile,"TROPICAL") || esTransicionBioma(hexTile,"FRIO")) {
                    // Hexagonos cercanos a humedo, tropico y frio.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Grassy sand marks desert tiles that border humid, tropical or cold land.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexGrassySand00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexGrassySand01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexGrassySand02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexGrassySand03); break;
                    }
                } else {
                    //Pinta Llano desertico.
                    switch(mapa.RandomObject.Next(0, 8)) {
                        // Eight outcomes: 0–3 plain sand and 4–7 dunes, each asset 1 in 8.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexSand00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexSand01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexSand02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexSand03); break;
                        case 4: tilemapTierra.SetTile(tilemapPosition,hexDesertDunes00); break;
                        case 5: tilemapTierra.SetTile(tilemapPosition,hexDesertDunes01); break;
                        case 6: tilemapTierra.SetTile(tilemapPosition,hexDesertDunes02); break;
                        case 7: tilemapTierra.SetTile(tilemapPosition,hexDesertDunes03); break;
                    }
                }
            } else if(hexTile.Biome.Name.Equals("ARIDO")) {
                //Bioma árido.
                if(landformType.Equals("Hexamap.LandformForest")) {
                    // Bosque de rojo.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Arid forest is drawn as red-desert forest, 1 in 4 per variant.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexDesertRedForest00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexDesertRedForest01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexDesertRedForest02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexDesertRedForest03); break;
                    }
                } else if(landformType.Equals("Hexamap.LandformMountains")) {
                    // Montañas de amarillo.
                    switch(mapa.RandomObject.Next(0, 10)) {
                        // Next(0, 10) has ten outcomes. Pairs 0–7 give each mesa variant a 1 in 5
                        // chance, and 8 and 9 give each large mesa 1 in 10. For example, a draw of
                        // 9 gives hexDesertYellowMesaLarge01.
                        case 0: 
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowMesas00); break;
                        case 2:
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowMesas01); break;
                        case 4: 
                        case 5: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowMesas02); break;
                        case 6:
                        case 7: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowMesas03); break;
                        case 8: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowMesaLarge00); break;
                        case 9: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowMesaLarge01); break;
                    }
                } else if(landformType.Equals("Hexamap.LandformOasis")) {
                    // Hexagono de Oasis.
                    if(esTransicionLandform(hexTile,"Hexamap.LandformForest")) {
                        switch(mapa.RandomObject.Next(0, 2)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexDesertRedForestOasis00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexDesertRedForestOasis01); break;
                        }  
                    } else if(esTransicionLandform(hexTile,"Hexamap.LandformMountains")) {
                        // Each yellow-hills oasis variant has a 1 in 4 chance.
                        switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowHillsOasis00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowHillsOasis01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowHillsOasis02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowHillsOasis03); break;
                        }
                    } else {
                        // The fallback oasis has two variants with equal odds.
                        switch(mapa.RandomObject.Next(0, 2)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexDesertRedGrassOasis00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexDesertRedGrassOasis01); break;
                        }
                    }
                    
                    
                } else if(landformType.Equals("Hexamap.LandformSalt")) {
                    // Hexagono de planicie salada.
                    tilemapTierra.SetTile(tilemapPosition,hexDesertYellowSaltFlat00);
                } else if(esTransicionLandform(hexTile,"Hexamap.LandformMountains")) {
                    // Hexagonos de montaña.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Arid tiles next to mountains become yellow hills before any
                        // biome-neighbour test is made.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowHills00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowHills01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowHills02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowHills03); break;
                    }
                } else if(esTransicionBioma(hexTile,"DESIERTO") || esTransicionBioma(hexTile,"VOLCANICO")) {
                    // Hexagonos del desierto o del volcán.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Bordering the desert or volcanic biome gives dirt, and this test runs
                        // before the test for tree-growing neighbours.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexDirt00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexDirt01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexDirt02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexDirt03); break;
                    }
                } else if(esTransicionBioma(hexTile,"HUMEDO") || esTransicionBioma(hexTile,"FRIO") || esTransicionBioma(hexTile,"TROPICAL")) {
                    // Hexagonos cercanos a biomas donde crecen arboles.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Scrublands mark arid tiles next to humid, cold or tropical land. The
                        // same assets are used for humid tiles next to dry biomes.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexScrublands00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexScrublands01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexScrublands02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexScrublands03); break;
                    }
                } else {
                    //Hexagonos de llanura en el árido.
                    switch(mapa.RandomObject.Next(0, 20)) {
                        // Twenty outcomes in five families of four (yellow base, yellow dirt,
                        // cacti forest, dirt dunes, red grass), each asset 1 in 20 and each family
                        // 1 in 5. For example, a draw of 13 gives hexDesertYellowDirtDunes01.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowBase00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowBase01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowBase02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowBase03); break;
                        case 4: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowDirt00); break;
                        case 5: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowDirt01); break;
                        case 6: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowDirt02); break;
                        case 7: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowDirt03); break;
                        case 8: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowCactiForest00); break;
                        case 9: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowCactiForest01); break;
                        case 10: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowCactiForest02); break;
                        case 11: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowCactiForest03); break;
                        case 12: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowDirtDunes00); break;
                        case 13: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowDirtDunes01); break;
                        case 14: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowDirtDunes02); break;
                        case 15: tilemapTierra.SetTile(tilemapPosition,hexDesertYellowDirtDunes03); break;
                        case 16: tilemapTierra.SetTile(tilemapPosition,hexDesertRedGrass00); break;
                        case 17: tilemapTierra.SetTile(tilemapPosition,hexDesertRedGrass01); break;
                        case 18: tilemapTierra.SetTile(tilemapPosition,hexDesertRedGrass02); break;
                        case 19: tilemapTierra.SetTile(tilemapPosition,hexDesertRedGrass03); break;
                    }
                }
            } else if(hexTile.Biome.Name.Equals("VOLCANICO")) {
                //Bioma Volcánico.
                if(landformType.Equals("Hexamap.LandformForest")) {
                    // Volcanico bosque quemado.
                    if(esTransicionBioma(hexTile,"DESIERTO") || esTransicionBioma(hexTile,"ARIDO")) {
                        switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexForestBurnedDirt00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexForestBurnedDirt01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexForestBurnedDirt02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexForestBurnedDirt03); break;
                        }
                    } else {
                        // Each ash-burned forest variant has a 1 in 4 chance.
                        switch(mapa.RandomObject.Next(0, 4)) {
                            case 0: tilemapTierra.SetTile(tilemapPosition,hexForestBurnedAsh00); break;
                            case 1: tilemapTierra.SetTile(tilemapPosition,hexForestBurnedAsh01); break;
                            case 2: tilemapTierra.SetTile(tilemapPosition,hexForestBurnedAsh02); break;
                            case 3: tilemapTierra.SetTile(tilemapPosition,hexForestBurnedAsh03); break;
                        }
                    }       
                } else if(landformType.Equals("Hexamap.LandformMountains")) {
                    // Pinta montañas volcánicas.
                    switch(mapa.RandomObject.Next(0, 8)) {
                        // Eight outcomes: 0–3 active volcanoes and 4–7 dormant ones, so each state
                        // has a 1 in 2 chance.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexVolcanoActive00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexVolcanoActive01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexVolcanoActive02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexVolcanoActive03); break;
                        case 4: tilemapTierra.SetTile(tilemapPosition,hexVolcanoDormant00); break;
                        case 5: tilemapTierra.SetTile(tilemapPosition,hexVolcanoDormant01); break;
                        case 6: tilemapTierra.SetTile(tilemapPosition,hexVolcanoDormant02); break;
                        case 7: tilemapTierra.SetTile(tilemapPosition,hexVolcanoDormant03); break;
                    }
                } else if(landformType.Equals("Hexamap.LandformLava")) {
                    // Pinta mar de lava.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // The lava landform is drawn on tilemapTierra like other land, not on
                        // tilemapMar.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexLavaSea00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexLavaSea01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexLavaSea02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexLavaSea03); break;
                    }
                } else if(esTransicionLandform(hexTile,"Hexamap.LandformLava")) {
                    // pinta zona volcánica que no triunfó
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Lava adjacency is tested before mountain adjacency, so a tile next to
                        // both always gets only active lava fields.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexLavaFieldActive00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexLavaFieldActive01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexLavaFieldActive02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexLavaFieldActive03); break;
                    }
                } else if(esTransicionLandform(hexTile,"Hexamap.LandformMountains")) {
                    // Pinta zona volcánica que no triunfó
                    switch(mapa.RandomObject.Next(0, 8)) {
                        // Mountain-adjacent volcanic tiles mix plain and active lava fields, each
                        // asset 1 in 8.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexLavaField00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexLavaField01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexLavaField02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexLavaField03); break;
                        case 4: tilemapTierra.SetTile(tilemapPosition,hexLavaFieldActive00); break;
                        case 5: tilemapTierra.SetTile(tilemapPosition,hexLavaFieldActive01); break;
                        case 6: tilemapTierra.SetTile(tilemapPosition,hexLavaFieldActive02); break;
                        case 7: tilemapTierra.SetTile(tilemapPosition,hexLavaFieldActive03); break;
                    }
                } else if(esTransicionBioma(hexTile,"DESIERTO") || esTransicionBioma(hexTile,"ARIDO")) {
                    // Pinta hexagonos dentro del desierto o árido.
                    switch(mapa.RandomObject.Next(0, 4)) {
                        // Volcanic tiles bordering the desert or arid biome use the cold-dirt set.
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexDirtCold00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexDirtCold01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexDirtCold02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexDirtCold03); break;
                    }
                } else {
                    // The volcanic fallback splits evenly between ash plains (0–3) and fumarole
                    // plains (4–7).
                    switch(mapa.RandomObject.Next(0, 8)) {
                        case 0: tilemapTierra.SetTile(tilemapPosition,hexAshPlains00); break;
                        case 1: tilemapTierra.SetTile(tilemapPosition,hexAshPlains01); break;
                        case 2: tilemapTierra.SetTile(tilemapPosition,hexAshPlains02); break;
                        case 3: tilemapTierra.SetTile(tilemapPosition,hexAshPlains03); break;
                        case 4: tilemapTierra.SetTile(tilemapPosition,hexFumarolePlains00); break;
                        case 5: tilemapTierra.SetTile(tilemapPosition,hexFumarolePlains01); break;
                        case 6: tilemapTierra.SetTile(tilemapPosition,hexFumarolePlains02); break;
                        case 7: tilemapTierra.SetTile(tilemapPosition,hexFumarolePlains03); break;
                    }
                }
            }
            
            // Colocación e Inicialización de rios
            if(landformType.Equals("Hexamap.LandformRiverCoasts")) {
                // Colocación de rios en hexágonos tipo LandformRiverCoasts.
                string disposicionVecinos = string.Empty;
                // Runs after the biome chain for every river-coast tile whatever its biome, so the
                // river piece on tilemapRio sits over the terrain already painted on
                // tilemapTierra.
                bool tieneVecinoMar = false;
                // Unlike the coast loop above, this indexes Neighbours[cp] without ContainsKey, so
                // each compass point needs an entry or the lookup throws.
                foreach (CompassPoint cp in System.Enum.GetValues(typeof(CompassPoint))) {
                    // Records any world-limit neighbour. It does not add to the pattern in this
                    // first scan.
                    if(hexTile.Neighbours[cp].Biome.Name.Equals("__WORLDLIMITS__")) {
                        tieneVecinoMar = true;
                    }
                    // In this first scan only river-coast neighbours count as '1'.
                    if(((hexTile.Neighbours[cp].Landform.GetType()).ToString().Equals("Hexamap.LandformRiverCoasts"))) {
                            disposicionVecinos += "1";
                        } else {
                            disposicionVecinos += "0";
                    }
                }

                // Counts the '1' characters. The mouth handling runs only when the tile touches
                // sea and has exactly one river neighbour, which makes it the end of a river on
                // the coast.
                if(tieneVecinoMar && disposicionVecinos.Where(x => x == '1').Count() == 1) {
                    // The pattern is rebuilt so that world-limit neighbours are also '1', linking
                    // the piece out to each mouth. For example, one river neighbour and two sea
                    // neighbours give three '1's.
                    disposicionVecinos = string.Empty;
                    foreach (CompassPoint cp in System.Enum.GetValues(typeof(CompassPoint))) {
                        if(hexTile.Neighbours[cp].Biome.Name.Equals("__WORLDLIMITS__")) {
                            disposicionVecinos += "1";
                            // aux is the tilemap cell of the sea neighbour, and the mouth tile is
                            // drawn there on tilemapRio. The offsets depend on row parity because
                            // odd rows were shifted left. For Coords X=3,Y=5, which is cell
                            // (4,3,0) in an odd row, NE gives (5,4,0), SE (4,4,0), SW (4,2,0), NW
                            // (5,2,0), N (5,3,0) and S (3,3,0).
                            Vector3Int aux = tilemapPosition;
                            switch(cp) {
                                // Each direction has a fixed mouth asset named by its own
                                // single-'1' pattern, unaffected by volteaDisposicion. Both random
                                // cases set the same asset, but the draw still advances
                                // mapa.RandomObject, so later choices depend on it.
                                case CompassPoint.N: aux = tilemapPosition + Vector3Int.right; switch(mapa.RandomObject.Next(0, 2)) {case 0: tilemapRio.SetTile(aux,hexRiverMouth000001_00); break;case 1: tilemapRio.SetTile(aux,hexRiverMouth000001_00); break;} break;
                                // For an even row such as cell (5,2,0), NE is (5,3,0). For an odd
                                // row the column also moves one to the right.
                                case CompassPoint.NE: if(tilemapPosition.y % 2 == 0) {aux = tilemapPosition + Vector3Int.up;} else {aux = tilemapPosition + new Vector3Int(1, 1, 0);} switch(mapa.RandomObject.Next(0, 2)) {case 0: tilemapRio.SetTile(aux,hexRiverMouth000010_00); break;case 1: tilemapRio.SetTile(aux,hexRiverMouth000010_00); break;} break;
                                // For even rows SE is one column left and one row up. For odd rows
                                // it is straight up one row.
                                case CompassPoint.SE: if(tilemapPosition.y % 2 == 0) {aux = tilemapPosition + new Vector3Int(-1,1,0);} else {aux = tilemapPosition + Vector3Int.up;} switch(mapa.RandomObject.Next(0, 2)) {case 0: tilemapRio.SetTile(aux,hexRiverMouth000100_00); break;case 1: tilemapRio.SetTile(aux,hexRiverMouth000100_00); break;} break;
                                case CompassPoint.S: aux = tilemapPosition + Vector3Int.left; switch(mapa.RandomObject.Next(0, 2)) {case 0: tilemapRio.SetTile(aux,hexRiverMouth001000_00); break;case 1: tilemapRio.SetTile(aux,hexRiverMouth001000_00); break;} break;
                                // For even rows SW is one column left and one row down. For odd
                                // rows it is straight down one row.
                                case CompassPoint.SW: if(tilemapPosition.y % 2 == 0) {aux = tilemapPosition + new Vector3Int(-1,-1,0);} else {aux = tilemapPosition + Vector3Int.down;} switch(mapa.RandomObject.Next(0, 2)) {case 0: tilemapRio.SetTile(aux,hexRiverMouth010000_00); break;case 1: tilemapRio.SetTile(aux,hexRiverMouth010000_00); break;} break;
                                // For even rows NW is straight down one row. For odd rows it is
                                // one column right and one row down.
                                case CompassPoint.NW: if(tilemapPosition.y % 2 == 0) {aux = tilemapPosition + Vector3Int.down;} else {aux = tilemapPosition + new Vector3Int(1,-1,0);} switch(mapa.RandomObject.Next(0, 2)) {case 0: tilemapRio.SetTile(aux,hexRiverMouth100000_00); break;case 1: tilemapRio.SetTile(aux,hexRiverMouth100000_00); break;} break;
                            }
                        } else if(((hexTile.Neighbours[cp].Landform.GetType()).ToString().Equals("Hexamap.LandformRiverCoasts"))) {
                            // River neighbours keep their '1' in the rebuilt pattern, alongside
                            // the sea ones.
                            disposicionVecinos += "1";
                        } else {
                            disposicionVecinos += "0";
                        }
                    }
                }

                // Both the plain river pattern and the mouth pattern go through volteaDisposicion
                // before being tested and drawn.
                disposicionVecinos = volteaDisposicion(disposicionVecinos);
                
                // The tile is queued when its pattern has exactly three '1's with at least one
                // adjacent pair and no run of three. "110100" qualifies, but "101010" and "111000"
                // do not. Adjacency is checked only within the string, so "100101" fails even
                // though its first and last characters are neighbours around the hex.
                if((disposicionVecinos.Where(x => x == '1').Count() == 3) && disposicionVecinos.Contains("11") && !disposicionVecinos.Contains("111")) {
                        tilesConRio.Add(hexTile);
                } 
                
                // Every river-coast tile is drawn here, whether or not it was queued. Queued tiles
                // are drawn again in the pass below with a different pattern, and that later call
                // is the one that sets the final cell.
                colocaRio(tilemapPosition,disposicionVecinos);
            }

        }

        // Inicialización de rios desembocando entre ellos.
        if(tilesConRio.Count > 1) {
            // Serves as both the stop condition and the signal to rescan: a found pair shrinks the
            // list, and scanning restarts from the start instead of continuing with shifted
            // indices.
            bool seEncontroPieza = true;
            while (seEncontroPieza) {
                seEncontroPieza = false;
                // Both loop conditions also test the flag, so the scan stops at the first
                // neighbouring pair (i, j) with i < j.
                for(int i = 0; i < tilesConRio.Count-1 && !seEncontroPieza; i++) {
                    for(int j = i + 1; j < tilesConRio.Count && !seEncontroPieza; j++) {
                        //Busca en la lista de hexagonos con rio, las fichas que son vecinos.
                        if(tilesConRio[i].Coords.IsNeighbourOf(tilesConRio[j].Coords)) {
                            // Conseguir posiciones en el tilemap.
                            Vector3Int posTilemap;
                            // Each of the two cells is worked out with the same parity conversion
                            // used at the top of the loop.
                            Vector3Int posTilemap2;
                            // For example, a tile with Coords X=3,Y=5 again maps to (4,3,0), the
                            // cell drawn in the first pass, so this call replaces that piece.
                            if (tilesConRio[i].Coords.X % 2 != 0) posTilemap = new Vector3Int(tilesConRio[i].Coords.Y - 1, tilesConRio[i].Coords.X, 0);
                                else posTilemap = new Vector3Int(tilesConRio[i].Coords.Y, tilesConRio[i].Coords.X, 0);

                            if (tilesConRio[j].Coords.X % 2 != 0) posTilemap2 = new Vector3Int(tilesConRio[j].Coords.Y - 1, tilesConRio[j].Coords.X, 0);
                                else posTilemap2 = new Vector3Int(tilesConRio[j].Coords.Y, tilesConRio[j].Coords.X, 0);
                            
                            //Crear disposición de vecinos de esta pieza con j
                            string disposicionVecinos = string.Empty;
                            // This pattern does not mark sea neighbours. It marks every
                            // river-coast neighbour of i except j, and Neighbours[cp] is again
                            // indexed directly.
                            foreach (CompassPoint cp in System.Enum.GetValues(typeof(CompassPoint))) {
                                if(tilesConRio[i].Neighbours[cp].Landform.GetType().ToString().Equals("Hexamap.LandformRiverCoasts") && !tilesConRio[i].Neighbours[cp].Coords.Equals(tilesConRio[j].Coords)) {
                                        disposicionVecinos += "1";
                                } else {
                                    disposicionVecinos += "0";
                                }
                            }
                            // Pintar pieza de río yendo a j
                            disposicionVecinos = volteaDisposicion(disposicionVecinos);
                            // Repaints i's cell on whatever tilemap colocaRio targets, using the
                            // pattern without j.
                            colocaRio(posTilemap,disposicionVecinos);
                            //Crear disposición de vecinos de esta pieza con i
                            disposicionVecinos = string.Empty;
                            // Mirrors the loop above for j, leaving i out of j's pattern.
                            foreach (CompassPoint cp in System.Enum.GetValues(typeof(CompassPoint))) {
                                if(tilesConRio[j].Neighbours[cp].Landform.GetType().ToString().Equals("Hexamap.LandformRiverCoasts") && !tilesConRio[j].Neighbours[cp].Coords.Equals(tilesConRio[i].Coords)) {
                                        disposicionVecinos += "1";
                                } else {
                                    disposicionVecinos += "0";
                                }
                            }
                            // Pintar pieza de río yendo a i
                            disposicionVecinos = volteaDisposicion(disposicionVecinos);
                            // Repaints j's cell, so both members of the pair are redrawn with
                            // matching patterns.
                            colocaRio(posTilemap2,disposicionVecinos);

                            //Sacar de la lista
                            tilesConRio.RemoveAt(j);
                            // Each tile joins at most one pair. The list shrinks by two per pair
                            // found, so the while loop ends once a full scan finds no neighbours
                            // or fewer than two tiles remain.
                            tilesConRio.RemoveAt(i);
                            //Marcar encuentro y salida de bucles.
                            seEncontroPieza = true;
                        }
                    }
                }
            }
        }
    }
}
