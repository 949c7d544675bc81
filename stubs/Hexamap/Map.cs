// Stand-in for the Hexamap library's Map: generates the cells, biomes and landforms of a map.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hexamap
{
    /// <summary>
    /// Base of the map shapes. Generate asks the shape for the land (AllocateMap) and the band
    /// around it (AllocateWorldLimits), shares the land among the biomes, places each biome's
    /// landforms and builds the tiles.
    /// </summary>
    public abstract class Map
    {
        public SettingsMap _settings;

        public Random RandomObject { get; private set; }
        public int Seed => _settings.Seed;
        /// <summary>Cells asked for: the sum of the biomes' minimum tile counts.</summary>
        public int Size { get; private set; }
        public int WorldLimitSize => _settings.WorldLimitSize;
        public List<Biome> Biomes { get; } = new List<Biome>();
        public List<Tile> Tiles { get; } = new List<Tile>();
        /// <summary>Land cells, as AllocateMap gave them.</summary>
        protected HashSet<Coords> AllocatedCoords { get; private set; } = new HashSet<Coords>();
        /// <summary>Edge cells biomes do not start from.</summary>
        protected HashSet<Coords> Limits { get; private set; } = new HashSet<Coords>();

        readonly Dictionary<Coords, Tile> _tiles = new Dictionary<Coords, Tile>();

        protected Map(SettingsMap settingsMap)
        {
            _settings = settingsMap;
        }

        /// <summary>The land cells of the shape for about size cells.</summary>
        protected abstract IEnumerable<Coords> AllocateMap(int size);

        /// <summary>The non-land cells of the world-limits biome: by default a band WorldLimitSize wide.</summary>
        protected virtual IEnumerable<Coords> AllocateWorldLimits() =>
            Coords.Expand(AllocatedCoords, WorldLimitSize).Where(c => !AllocatedCoords.Contains(c));

        /// <summary>By default the land cells that touch a non-land cell.</summary>
        protected virtual IEnumerable<Coords> FindLimits() =>
            AllocatedCoords.Where(c => c.getNeighbours().Any(n => !AllocatedCoords.Contains(n)));

        public Tile GetTileFromCoords(Coords coords) => _tiles.TryGetValue(coords, out var tile) ? tile : null;

        public void Generate()
        {
            if (_settings.Seed == 0)
                _settings.Seed = new Random().Next(1, int.MaxValue);
            RandomObject = new Random(_settings.Seed);
            Biomes.Clear();
            Tiles.Clear();
            _tiles.Clear();

            Size = _settings.SettingsBiome.Sum(b => b.MinimumTilesCount);
            AllocatedCoords = new HashSet<Coords>(AllocateMap(Size));
            var worldLimits = new HashSet<Coords>(AllocateWorldLimits());
            // Every land cell keeps its six neighbours, whatever band the shape gives.
            worldLimits.UnionWith(Coords.Expand(AllocatedCoords, 1));
            worldLimits.ExceptWith(AllocatedCoords);
            Limits = new HashSet<Coords>(FindLimits());

            var limitsBiome = new Biome(this, WorldMap.WorldLimitsUUID, WorldMap.WorldLimitsName, worldLimits.ToList());
            Biomes.Add(limitsBiome);
            var biomes = _settings.SettingsBiome.Select(s => new Biome(this, s.UUID, s.Name, new List<Coords>())).ToList();
            Biomes.AddRange(biomes);
            ShareLand(biomes);

            var cells = new Dictionary<Coords, (Biome, Landform)>();
            PlaceLandforms(limitsBiome, new List<SettingsLandform>(), cells);
            for (int i = 0; i < biomes.Count; i++)
                PlaceLandforms(biomes[i], _settings.SettingsBiome[i].Landforms, cells);

            foreach (var kv in cells.OrderBy(kv => kv.Key.X).ThenBy(kv => kv.Key.Y))
            {
                var tile = new Tile(kv.Key, kv.Value.Item1, kv.Value.Item2);
                Tiles.Add(tile);
                _tiles.Add(kv.Key, tile);
            }
            foreach (var tile in Tiles)
                foreach (CompassPoint direction in Enum.GetValues(typeof(CompassPoint)))
                    if (_tiles.TryGetValue(tile.Coords.GetNeighbour(direction), out var neighbour))
                        tile.Neighbours[direction] = neighbour;
        }

        /// <summary>
        /// Grows the biomes from seeds kept apart until each has its share of the land, in
        /// proportion to its minimum tile count.
        /// </summary>
        void ShareLand(List<Biome> biomes)
        {
            var land = AllocatedCoords.ToList();
            long asked = Math.Max(1, _settings.SettingsBiome.Sum(b => (long)b.MinimumTilesCount));
            var quota = _settings.SettingsBiome.Select(b => (int)(b.MinimumTilesCount * (long)land.Count / asked)).ToArray();
            if (quota.Length > 0) quota[Array.IndexOf(quota, quota.Max())] += land.Count - quota.Sum();

            var owner = new Dictionary<Coords, int>();
            var frontiers = biomes.Select(b => new List<Coords>()).ToArray();
            var starts = land.Where(c => !Limits.Contains(c)).ToList();

            void Take(int b, Coords c)
            {
                owner[c] = b;
                biomes[b].OccupedCoords.Add(c);
                foreach (var n in c.getNeighbours())
                    if (AllocatedCoords.Contains(n) && !owner.ContainsKey(n)) frontiers[b].Add(n);
            }
            Coords Free(List<Coords> from)
            {
                Coords c;
                do c = from[RandomObject.Next(from.Count)]; while (owner.ContainsKey(c));
                return c;
            }

            for (int b = 0; b < biomes.Count && owner.Count < land.Count; b++)
            {
                // Of a few random candidates off the edge, the one farthest from the seeds placed.
                var from = starts.Any(c => !owner.ContainsKey(c)) ? starts : land;
                var seeds = owner.Keys.ToList();
                Coords best = Free(from);
                int bestDistance = -1;
                for (int i = 0; i < 8 && seeds.Count > 0; i++)
                {
                    var candidate = i == 0 ? best : Free(from);
                    int distance = seeds.Min(s => s.GetDistanceFromCoords(candidate));
                    if (distance > bestDistance) { best = candidate; bestDistance = distance; }
                }
                Take(b, best);
            }

            // Every biome grows at the pace of its share, so all reach it together; the pockets left
            // by one walled in go to the biomes around them. Land no biome reaches is started by the
            // biome furthest below its share.
            int longest = Math.Max(1, quota.DefaultIfEmpty(1).Max());
            bool full = false;
            for (int round = 1; owner.Count < land.Count; round++)
            {
                bool grown = false;
                for (int b = 0; b < biomes.Count; b++)
                {
                    int target = full ? biomes[b].OccupedCoords.Count + 1 : Math.Min(quota[b], (int)Math.Ceiling(round * (double)quota[b] / longest));
                    var frontier = frontiers[b];
                    while (biomes[b].OccupedCoords.Count < target && frontier.Count > 0)
                    {
                        int i = RandomObject.Next(frontier.Count);
                        var c = frontier[i];
                        frontier[i] = frontier[frontier.Count - 1];
                        frontier.RemoveAt(frontier.Count - 1);
                        if (owner.ContainsKey(c)) continue;
                        Take(b, c);
                        grown = true;
                    }
                }
                if (grown || round < longest) continue;
                if (!full)
                    full = true;
                else
                    Take(Enumerable.Range(0, biomes.Count).OrderBy(b => biomes[b].OccupedCoords.Count - quota[b]).First(), Free(land));
            }

            // A biome left short takes a border cell of a neighbour, one whose cells of that neighbour
            // around it are all in one run, so both stay in one piece. The neighbour may take one in its
            // turn from the next, along the shortest chain of biomes that ends at one above its share.
            bool OneRun(Coords cell, int o)
            {
                var ring = cell.getNeighbours().Select(n => owner.TryGetValue(n, out var x) && x == o).ToArray();
                return Enumerable.Range(0, 6).Count(i => ring[i] != ring[(i + 1) % 6]) <= 2;
            }
            IEnumerable<Coords> Border(int b) => biomes[b].OccupedCoords.SelectMany(c => c.getNeighbours()).Distinct()
                .Where(n => owner.TryGetValue(n, out var o) && o != b && OneRun(n, o));
            for (int b = 0; b < biomes.Count; b++)
                while (biomes[b].OccupedCoords.Count < quota[b])
                {
                    var from = new Dictionary<int, int> { [b] = b };
                    var queue = new Queue<int>(from.Keys);
                    int end = -1;
                    while (queue.Count > 0 && end < 0)
                    {
                        int x = queue.Dequeue();
                        foreach (int o in Border(x).Select(n => owner[n]).Distinct().Where(o => !from.ContainsKey(o)).ToList())
                        {
                            from[o] = x;
                            queue.Enqueue(o);
                            if (biomes[o].OccupedCoords.Count > quota[o]) end = o;
                        }
                    }
                    if (end < 0) break;
                    // From the far end, so no biome of the chain is left with less than it had.
                    int had = biomes[b].OccupedCoords.Count;
                    for (int o = end; o != b; o = from[o])
                    {
                        var border = Border(from[o]).Where(n => owner[n] == o).ToList();
                        if (border.Count == 0) break;
                        var cell = border[RandomObject.Next(border.Count)];
                        biomes[o].OccupedCoords.Remove(cell);
                        owner[cell] = from[o];
                        biomes[from[o]].OccupedCoords.Add(cell);
                    }
                    if (biomes[b].OccupedCoords.Count == had) break;
                }
        }

        /// <summary>
        /// Places the biome's landforms by ascending Order on the cells still free, then gives
        /// whatever is left to a LandformPlain.
        /// </summary>
        void PlaceLandforms(Biome biome, List<SettingsLandform> settings, Dictionary<Coords, (Biome, Landform)> cells)
        {
            var free = new List<Coords>(biome.OccupedCoords);
            foreach (var s in settings.OrderBy(s => s.Order))
            {
                int count = s.Quantity > 0 ? s.Quantity : (int)Math.Round(biome.OccupedCoords.Count * s.Distribution / 100.0);
                var landform = (Landform)Activator.CreateInstance(s.Type, biome, free.ToList(), count);
                var taken = new HashSet<Coords>(landform.Allocate());
                foreach (var c in taken)
                    cells[c] = (biome, landform);
                if (landform.Exclusive)
                    free.RemoveAll(taken.Contains);
            }
            var rest = biome.OccupedCoords.Where(c => !cells.ContainsKey(c)).ToList();
            if (rest.Count > 0)
            {
                var plain = new LandformPlain(biome, rest, rest.Count);
                foreach (var c in plain.Allocate())
                    cells[c] = (biome, plain);
            }
        }
    }
}
