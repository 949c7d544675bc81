using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>
    /// Lava: single cells scattered over the biome, kept apart. MaxQuantity is the Quantity of its settings.
    /// </summary>
    public class LandformLava : LandformTemplateSpreadPoints
    {
        public LandformLava(Biome biome, IEnumerable<Coords> allocatedCoords, int maxQuantity) : base(biome, allocatedCoords, maxQuantity) { }
    }
}
