// Stand-in for the Hexamap library's LandformMountains.
using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>Mountain ranges: lines of 3 to 8 cells.</summary>
    public class LandformMountains : Landform
    {
        readonly int _count;

        public LandformMountains(Biome biome, IEnumerable<Coords> allocatedCoords, int count) : base(biome, allocatedCoords)
        {
            _count = count;
        }

        protected override IEnumerable<Coords> AllocateLandform() => GrowPatches(_count, 3, 8, true);
    }
}
