using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>
    /// Farmland: single cells scattered over the biome, kept apart. MaxQuantity is the Quantity of its settings.
    /// </summary>
    public class LandformFarm : LandformTemplateSpreadPoints
    {
        public LandformFarm(Biome biome, IEnumerable<Coords> allocatedCoords, int maxQuantity) : base(biome, allocatedCoords, maxQuantity) { }
    }
}
