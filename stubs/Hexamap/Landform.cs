// Stand-in for the Hexamap library's Landform: a kind of terrain placed on part of a biome.
using System.Collections.Generic;
using System.Linq;

namespace Hexamap
{
    /// <summary>
    /// Each subclass takes (Biome, IEnumerable&lt;Coords&gt;, int) in its constructor, as Map builds it
    /// from a SettingsLandform: the biome, the biome's cells still free, and how many to place.
    /// </summary>
    public abstract class Landform
    {
        public Biome Biome { get; }
        public Map Map => Biome.Map;
        /// <summary>The cells the landform may take.</summary>
        public IEnumerable<Coords> AllocatedCoords { get; }
        /// <summary>True when the cells taken are no longer free for the biome's later landforms.</summary>
        public bool Exclusive { get; }

        protected Landform(Biome biome, IEnumerable<Coords> allocatedCoords, bool exclusive = true)
        {
            Biome = biome;
            AllocatedCoords = allocatedCoords.ToList();
            Exclusive = exclusive;
        }

        /// <summary>The cells the landform takes; null takes none.</summary>
        protected abstract IEnumerable<Coords> AllocateLandform();

        /// <summary>What AllocateLandform gave, kept to the allocated cells.</summary>
        public IEnumerable<Coords> Allocate()
        {
            var allowed = AllocatedCoords.ToHashSet();
            return (AllocateLandform() ?? Enumerable.Empty<Coords>()).Where(allowed.Contains).Distinct().ToList();
        }

        /// <summary>
        /// Takes up to count allocated cells in patches of minPatch to maxPatch cells, each grown
        /// from a random free cell: a line goes on from its last cell, a blob from any of its cells.
        /// </summary>
        protected List<Coords> GrowPatches(int count, int minPatch, int maxPatch, bool line)
        {
            var cells = AllocatedCoords.ToList();
            if (count >= cells.Count) return cells;
            var free = cells.ToHashSet();
            var taken = new List<Coords>();
            while (taken.Count < count && free.Count > 0)
            {
                Coords seed;
                do seed = cells[Map.RandomObject.Next(cells.Count)]; while (!free.Contains(seed));
                free.Remove(seed);
                var patch = new List<Coords> { seed };
                int size = System.Math.Min(count - taken.Count, Map.RandomObject.Next(minPatch, maxPatch + 1));
                while (patch.Count < size)
                {
                    var from = line ? patch[patch.Count - 1] : patch[Map.RandomObject.Next(patch.Count)];
                    var next = from.getNeighbours().Where(free.Contains).ToList();
                    if (next.Count == 0)
                        next = patch.SelectMany(c => c.getNeighbours()).Where(free.Contains).Distinct().ToList();
                    if (next.Count == 0) break;
                    var cell = next[Map.RandomObject.Next(next.Count)];
                    free.Remove(cell);
                    patch.Add(cell);
                }
                taken.AddRange(patch);
            }
            return taken;
        }
    }

    /// <summary>A landform that places up to MaxQuantity of something (points, rivers...).</summary>
    public abstract class LandformQuantity : Landform
    {
        public int MaxQuantity { get; }

        protected LandformQuantity(Biome biome, IEnumerable<Coords> allocatedCoords, int maxQuantity, bool exclusive)
            : base(biome, allocatedCoords, exclusive)
        {
            MaxQuantity = maxQuantity;
        }
    }
}
