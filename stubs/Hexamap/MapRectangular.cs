// Stand-in for the Hexamap library's MapRectangular: a rectangle of land.
using System;
using System.Collections.Generic;

namespace Hexamap
{
    [MapShapeName("Rectangular")]
    public class MapRectangular : Map
    {
        public MapRectangular(SettingsMap settingsMap) : base(settingsMap)
        {
        }

        /// <summary>About sqrt(size) columns of enough cells to reach size, centred on the origin.</summary>
        protected override IEnumerable<Coords> AllocateMap(int size)
        {
            int width = Math.Max(1, (int)Math.Round(Math.Sqrt(size)));
            int height = Math.Max(1, (size + width - 1) / width);
            var coords = new List<Coords>();
            for (int x = -width / 2; x < width - width / 2; x++)
                for (int y = -height / 2; y < height - height / 2; y++)
                    coords.Add(new Coords(x, y));
            return coords;
        }
    }
}
