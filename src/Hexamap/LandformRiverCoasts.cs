using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>
    /// Rivers from inland sources to the coast, MaxQuantity river mouths (the Quantity of its
    /// settings). Each step of a path costs 0 to 3 more at random, so rivers wind.
    /// </summary>
    public class LandformRiverCoasts : LandformTemplateRiversCoasts
    {
        public LandformRiverCoasts(Biome biome, IEnumerable<Coords> allocatedCoords, int maxQuantity) : base(biome, allocatedCoords, maxQuantity)
        {
            RandomFunction = () => Map.RandomObject.Next(0, 4);
        }
    }
}
