// Stand-in for the Hexamap library's WorldMap: names shared by every generated map.
namespace Hexamap
{
    public static class WorldMap
    {
        /// <summary>The biome of the band around the land; landforms look for the coast by its UUID.</summary>
        public const string WorldLimitsName = "__WORLDLIMITS__";
        public const string WorldLimitsUUID = "0";
    }
}
