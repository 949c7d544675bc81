using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>
    /// Salt flats: single cells scattered over the biome, kept apart. MaxQuantity is the Quantity of its settings.
    /// </summary>
    public class LandformSalt : LandformTemplateSpreadPoints
    {
        public LandformSalt(Biome biome, IEnumerable<Coords> allocatedCoords, int maxQuantity) : base(biome, allocatedCoords, maxQuantity) { }
    }
}
