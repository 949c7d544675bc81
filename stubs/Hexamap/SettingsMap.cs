// Stand-in for the Hexamap library's SettingsMap: what a map is generated from.
using System;
using System.Collections.Generic;

namespace Hexamap
{
    public class SettingsMap
    {
        /// <summary>Seed of the map's random generator; 0 makes Generate draw one and keep it here.</summary>
        public int Seed { get; set; }
        /// <summary>Map subclass to create, constructed with these settings.</summary>
        public Type Shape { get; }
        /// <summary>Width of the world-limits band around the land.</summary>
        public int WorldLimitSize { get; }
        public List<SettingsBiome> SettingsBiome { get; }

        public SettingsMap(int seed, Type shape, int worldLimitSize, List<SettingsBiome> biomes)
        {
            Seed = seed;
            Shape = shape;
            WorldLimitSize = worldLimitSize;
            SettingsBiome = biomes;
        }
    }

    public class SettingsBiome
    {
        public string UUID { get; }
        public string Name { get; }
        /// <summary>Cells asked for the biome; the map size is their sum and land is shared by them.</summary>
        public int MinimumTilesCount { get; }
        public List<SettingsLandform> Landforms { get; }

        public SettingsBiome(string uuid, string name, int minimumTilesCount, List<SettingsLandform> landforms)
        {
            UUID = uuid;
            Name = name;
            MinimumTilesCount = minimumTilesCount;
            Landforms = landforms;
        }
    }

    public class SettingsLandform
    {
        /// <summary>Landform subclass, constructed with (Biome, IEnumerable&lt;Coords&gt;, int).</summary>
        public Type Type { get; }
        /// <summary>Percent of the biome's cells, used when Quantity is 0.</summary>
        public int Distribution { get; }
        /// <summary>How many the landform places (its own unit: points, rivers...); 0 uses Distribution.</summary>
        public int Quantity { get; }
        /// <summary>Landforms of a biome are placed by ascending Order, each on the cells still free.</summary>
        public int Order { get; }

        /// <summary>The defaults make a landform that takes every cell still free, after all others.</summary>
        public SettingsLandform(Type type, int distribution = 100, int quantity = 0, int order = int.MaxValue)
        {
            Type = type;
            Distribution = distribution;
            Quantity = quantity;
            Order = order;
        }
    }
}
