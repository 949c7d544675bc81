// Stand-in for the Hexamap library's LandformPlain.
using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>Flat land: the cells it is given, grown as one patch from a random cell (more where it is walled in).</summary>
    public class LandformPlain : Landform
    {
        readonly int _count;

        public LandformPlain(Biome biome, IEnumerable<Coords> allocatedCoords, int count) : base(biome, allocatedCoords)
        {
            _count = count;
        }

        protected override IEnumerable<Coords> AllocateLandform() => GrowPatches(_count, _count, _count, false);
    }
}
