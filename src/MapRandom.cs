/*
 * Map shape registered under "Random" that grows a blob of hex cells outward from the origin. Each
 * pass picks a random existing cell and adds its missing radius-1 neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hexamap;

[MapShapeName("Random")]
public class MapRandom : Map
{
    public MapRandom(SettingsMap settingsMap) : base(settingsMap) { }

    protected override IEnumerable<Coords> AllocateMap(int size)
    {
        HashSet<Coords> hexMap = new HashSet<Coords>();

        hexMap.Add(new Coords(0, 0));

        // The count can end above size because a whole neighbourhood is added at once. A size of 1
        // or less returns only the origin.
        while (hexMap.Count < size)
        {
            Coords center = hexMap.ElementAt(RandomObject.Next(0, hexMap.Count()));
            IEnumerable<Coords> neighbours = Coords.Expand(center, 1);

            foreach (Coords actualNeighbour in neighbours)
                if (!hexMap.Contains(actualNeighbour))
                    hexMap.Add(actualNeighbour);
        }
        return hexMap;
    }
}
