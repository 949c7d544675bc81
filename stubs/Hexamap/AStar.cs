// Stand-in for the Hexamap library's AStar: path search over hex cells.
using System;
using System.Collections.Generic;

namespace Hexamap
{
    public static class AStar
    {
        /// <summary>
        /// Cheapest path from start to goal, both included, through walkable cells and never through
        /// limits (start and goal aside). A step onto a cell of cost costs 1, elsewhere 3, plus what
        /// randomFunction gives when there is one. Null when goal cannot be reached.
        /// </summary>
        public static IEnumerable<Coords> FindPath(Coords start, Coords goal, HashSet<Coords> walkable,
            HashSet<Coords> cost, HashSet<Coords> limits, Func<int> randomFunction)
        {
            var open = new PriorityQueue<Coords, int>();
            var spent = new Dictionary<Coords, int> { [start] = 0 };
            var cameFrom = new Dictionary<Coords, Coords>();
            var closed = new HashSet<Coords>();
            open.Enqueue(start, start.GetDistanceFromCoords(goal));

            while (open.TryDequeue(out var current, out _))
            {
                if (current.Equals(goal))
                {
                    var path = new List<Coords> { goal };
                    while (cameFrom.TryGetValue(path[path.Count - 1], out var previous))
                        path.Add(previous);
                    path.Reverse();
                    return path;
                }
                if (!closed.Add(current)) continue;

                foreach (var next in current.getNeighbours())
                {
                    if (closed.Contains(next)) continue;
                    if (!next.Equals(goal) && (!walkable.Contains(next) || limits.Contains(next))) continue;
                    int total = spent[current] + (cost.Contains(next) ? 1 : 3) + (randomFunction?.Invoke() ?? 0);
                    if (spent.TryGetValue(next, out var known) && known <= total) continue;
                    spent[next] = total;
                    cameFrom[next] = current;
                    open.Enqueue(next, total + next.GetDistanceFromCoords(goal));
                }
            }
            return null;
        }
    }
}
