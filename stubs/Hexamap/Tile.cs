// Stand-in for the Hexamap library's Tile: one generated cell.
using System.Collections.Generic;

namespace Hexamap
{
    public class Tile
    {
        public Coords Coords { get; }
        public Biome Biome { get; }
        public Landform Landform { get; }
        /// <summary>The neighbouring tiles that exist, by direction.</summary>
        public Dictionary<CompassPoint, Tile> Neighbours { get; } = new Dictionary<CompassPoint, Tile>();

        public Tile(Coords coords, Biome biome, Landform landform)
        {
            Coords = coords;
            Biome = biome;
            Landform = landform;
        }
    }
}
