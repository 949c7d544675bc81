// Stand-in for the Hexamap library's LandformForest.
using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>Forests: blobs of 4 to 12 cells.</summary>
    public class LandformForest : Landform
    {
        readonly int _count;

        public LandformForest(Biome biome, IEnumerable<Coords> allocatedCoords, int count) : base(biome, allocatedCoords)
        {
            _count = count;
        }

        protected override IEnumerable<Coords> AllocateLandform() => GrowPatches(_count, 4, 12, false);
    }
}
