/*
 * Builds a hexagon-shaped map by growing rings around (0, 0) with Coords.Expand until at least
 * size cells are held, so the map can exceed size; the last ring added is kept as the limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hexamap
{
    [MapShapeName("Hexagonal")]
    public class MapHexagonal : Map
    {
        private HashSet<Coords> _limits = new HashSet<Coords>();

        public MapHexagonal(SettingsMap settingsMap) : base(settingsMap)
        {
        }

        protected override IEnumerable<Coords> AllocateMap(int size)
        {
            List<Coords> allocatedCoords = new List<Coords>{new Coords(0,0)};

            while (allocatedCoords.Count < size)
            { 
                var expand = Coords.Expand(allocatedCoords, 1);

                // Only the expansion that reaches size sets _limits, to the cells that are new in
                // it. If one expansion gives 7 cells and the next 19, size 10 returns 19 cells
                // with the outer 12 as limits. With size 1 or less the loop never runs and _limits
                // stays empty.
                if(expand.Count()>=size)
                    _limits = expand.Except(allocatedCoords).ToHashSet();

                allocatedCoords = expand.ToList();
            }

            return allocatedCoords;
        }

   

        protected override IEnumerable<Coords> FindLimits()
        {
            return _limits;
        }
    }
}
