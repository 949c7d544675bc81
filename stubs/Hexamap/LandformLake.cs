// Stand-in for the Hexamap library's LandformLake.
using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>Lakes: blobs of 3 to 7 cells.</summary>
    public class LandformLake : Landform
    {
        readonly int _count;

        public LandformLake(Biome biome, IEnumerable<Coords> allocatedCoords, int count) : base(biome, allocatedCoords)
        {
            _count = count;
        }

        protected override IEnumerable<Coords> AllocateLandform() => GrowPatches(_count, 3, 7, false);
    }
}
