using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>
    /// Oasis cells scattered over the biome, kept apart. MaxQuantity is the Quantity of its settings.
    /// </summary>
    public class LandformOasis : LandformTemplateSpreadPoints
    {
        public LandformOasis(Biome biome, IEnumerable<Coords> allocatedCoords, int maxQuantity) : base(biome, allocatedCoords, maxQuantity) { }
    }
}
