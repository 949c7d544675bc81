// Stand-in for the Hexamap library's Biome: a named region of a generated map.
using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>Compared by reference: a map's biomes are new objects even when the UUID repeats.</summary>
    public class Biome
    {
        public Map Map { get; }
        public string UUID { get; }
        public string Name { get; }
        /// <summary>The biome's cells, in the order it took them.</summary>
        public List<Coords> OccupedCoords { get; }

        public Biome(Map map, string uuid, string name, List<Coords> occupedCoords)
        {
            Map = map;
            UUID = uuid;
            Name = name;
            OccupedCoords = occupedCoords;
        }
    }
}
