/*
 * Exercises Hexamap map generation: each test builds a SettingsMap, creates the map class named by
 * its shape through reflection, calls Generate and then inspects the Tiles for biome names,
 * landform types, neighbour counts and coordinates. Biomes and Rivers supply the biome lists,
 * Generate wraps the build steps, and Layout turns a whole map into one string so two generations
 * from the same seed can be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hexamap;
using Xunit;

namespace Game.Tests
{
    public class HexamapTests
    {
        /// <summary>
        /// Two land biomes with 450 and 250 in the third constructor slot; the landform test below
        /// reads the second SettingsLandform number as a percentage and the third as a fixed count
        /// of cells.
        /// </summary>
        static List<SettingsBiome> Biomes() => new List<SettingsBiome>
        {
            new SettingsBiome("a", "HUMEDO", 450, new List<SettingsLandform>
            {
                new SettingsLandform(typeof(LandformForest), 15, 0, 5),
                new SettingsLandform(typeof(LandformMountains), 10, 0, 10),
                new SettingsLandform(typeof(LandformPlain)),
                new SettingsLandform(typeof(LandformRiverCoasts), 0, 2, 1),
                new SettingsLandform(typeof(LandformFarm), 0, 6, 20),
            }),
            new SettingsBiome("b", "DESIERTO", 250, new List<SettingsLandform>
            {
                new SettingsLandform(typeof(LandformMountains), 7, 0, 5),
                new SettingsLandform(typeof(LandformPlain)),
                new SettingsLandform(typeof(LandformOasis), 0, 12, 10),
                new SettingsLandform(typeof(LandformSalt), 0, 3, 15),
            }),
        };

        /// <summary>
        /// The map constructor receives the settings object itself, and the map class comes from
        /// settings.Shape rather than from the shape argument.
        /// </summary>
        static Map Generate(Type shape, int seed, List<SettingsBiome> biomes)
        {
            var settings = new SettingsMap(seed, shape, 2, biomes);
            var map = (Map)Activator.CreateInstance(settings.Shape, settings);
            map.Generate();
            return map;
        }

        /// <summary>
        /// A single biome whose only landform is river coasts with a zero share and a count of one;
        /// size fills the slot that holds 450 and 250 in Biomes.
        /// </summary>
        static List<SettingsBiome> Rivers(int size) => new List<SettingsBiome>
        {
            new SettingsBiome("a", "HUMEDO", size, new List<SettingsLandform> { new SettingsLandform(typeof(LandformRiverCoasts), 0, 1, 1) }),
        };

        /// <summary>
        /// Tiles are joined in their enumeration order, so equal strings mean the same coordinates,
        /// biome names and landform types in the same order.
        /// </summary>
        static string Layout(Map map) =>
            string.Join(";", map.Tiles.Select(t => t.Coords + t.Biome.Name + t.Landform.GetType().Name));

        [Theory]
        [InlineData(typeof(MapRectangular))]
        [InlineData(typeof(MapHexagonal))]
        [InlineData(typeof(MapRandom))]
        [InlineData(typeof(MapNilo))]
        [InlineData(typeof(MapCuadradoCosta))]
        [InlineData(typeof(MapCuadradoCostaOld))]
        public void EveryShapeGivesEveryTileABiomeAndLandformAndRepeatsFromItsSeed(Type shape)
        {
            // Seed 0 goes in; the test then requires a non-zero seed in settings and uses that
            // seed to rebuild the map and compare layouts.
            var settings = new SettingsMap(0, shape, 2, Biomes());
            var map = (Map)Activator.CreateInstance(shape, settings);
            map.Generate();

            Assert.NotEqual(0, settings.Seed);
            Assert.All(map.Tiles, t => Assert.NotNull(t.Landform));
            Assert.Contains(map.Tiles, t => t.Biome.Name == "__WORLDLIMITS__");
            Assert.Contains(map.Tiles, t => t.Biome.Name == "HUMEDO");
            Assert.Contains(map.Tiles, t => t.Biome.Name == "DESIERTO");
            // Land is wrapped in world limits, so its tiles have all six neighbours.
            Assert.All(map.Tiles.Where(t => t.Biome.Name != "__WORLDLIMITS__"), t => Assert.Equal(6, t.Neighbours.Count));
            Assert.Equal(Layout(map), Layout(Generate(shape, settings.Seed, Biomes())));
        }

        [Fact]
        public void ASquareCoastMapOfFewerThan600CellsIsGenerated()
        {
            var map = Generate(typeof(MapCuadradoCosta), 1, new List<SettingsBiome> { new SettingsBiome("a", "HUMEDO", 300, new List<SettingsLandform>()) });

            Assert.NotEqual(0, map.Tiles.Count(t => t.Biome.Name == "HUMEDO"));
        }

        [Fact]
        public void ABiomeWhoseCellsAllTouchTheSeaGetsNoRiver()
        {
            var map = Generate(typeof(MapRectangular), 1, Rivers(6));

            // With only river coasts on offer and six cells, every one of them is expected to stay
            // plain.
            Assert.Equal(6, map.Tiles.Count(t => t.Landform is LandformPlain && t.Biome.Name == "HUMEDO"));
        }

        [Fact]
        public void ARiverSystemWhoseLastTributaryFindsNoPathIsKept()
        {
            // Seed 1 gives one mouth, two sources and three rivers; the second source cannot be reached.
            var map = Generate(typeof(MapRectangular), 1, Rivers(60));

            Assert.NotEqual(0, map.Tiles.Count(t => t.Landform is LandformRiverCoasts));
        }

        [Fact]
        public void LandformsTakeTheirShareOrQuantityAndTheRestIsPlain()
        {
            var map = Generate(typeof(MapRectangular), 1234, Biomes());
            var desert = map.Tiles.Where(t => t.Biome.Name == "DESIERTO").ToList();
            int Count(Type type) => desert.Count(t => t.Landform.GetType() == type);

            // Mountains take 7 percent of the desert cells, rounded with Math.Round, which rounds
            // halves to even: 250 cells would give 17.5 and so 18.
            Assert.Equal((int)Math.Round(desert.Count * 0.07), Count(typeof(LandformMountains)));
            Assert.Equal(12, Count(typeof(LandformOasis)));
            Assert.Equal(3, Count(typeof(LandformSalt)));
            // Oases and salt take their exact counts, 12 and 3, and everything else is plain,
            // hence the 15 subtracted.
            Assert.Equal(desert.Count - Count(typeof(LandformMountains)) - 15, Count(typeof(LandformPlain)));
            // Spread points keep 1% of the free cells apart.
            var oases = desert.Where(t => t.Landform is LandformOasis).Select(t => t.Coords).ToList();
            // Free cells are the desert minus its mountains: 250 cells with 18 mountains leave
            // 232, and 2.32 rounds up to a spacing of 3.
            int spacing = (int)Math.Ceiling((desert.Count - Count(typeof(LandformMountains))) * 0.01f);
            Assert.All(oases, a => Assert.All(oases.Where(b => !b.Equals(a)), b => Assert.True(a.GetDistanceFromCoords(b) >= spacing)));
        }
    }
}
