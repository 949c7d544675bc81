// Stand-in for the Hexamap library's Coords: a cell of the hex grid.
using System;
using System.Collections.Generic;

namespace Hexamap
{
    /// <summary>
    /// Offset coordinates: X is the column, Y the place in it, even columns half a cell ahead in Y
    /// (the game draws X as the row and Y as the column, odd rows shifted half a cell right). So an
    /// even X touches Y and Y+1 of the columns beside it, an odd X touches Y-1 and Y.
    /// </summary>
    public readonly struct Coords : IEquatable<Coords>
    {
        public int X { get; }
        public int Y { get; }

        public Coords(int x, int y)
        {
            X = x;
            Y = y;
        }

        // Axial coordinates of the same cell: Q = X, R = Y - ceil(X / 2).
        int Q => X;
        int R => Y - ((X + 1) >> 1);

        /// <summary>Cell one step toward the compass point.</summary>
        public Coords GetNeighbour(CompassPoint direction)
        {
            int up = X % 2 == 0 ? Y + 1 : Y;
            switch (direction)
            {
                case CompassPoint.N: return new Coords(X, Y + 1);
                case CompassPoint.NE: return new Coords(X + 1, up);
                case CompassPoint.SE: return new Coords(X + 1, up - 1);
                case CompassPoint.S: return new Coords(X, Y - 1);
                case CompassPoint.SW: return new Coords(X - 1, up - 1);
                default: return new Coords(X - 1, up);
            }
        }

        /// <summary>The six neighbours in CompassPoint order.</summary>
        public IEnumerable<Coords> getNeighbours()
        {
            var neighbours = new Coords[6];
            for (int i = 0; i < 6; i++)
                neighbours[i] = GetNeighbour((CompassPoint)i);
            return neighbours;
        }

        public bool IsNeighbourOf(Coords other) => GetDistanceFromCoords(other) == 1;

        /// <summary>Steps between the two cells on the grid.</summary>
        public int GetDistanceFromCoords(Coords other)
        {
            int dq = Q - other.Q, dr = R - other.R;
            return (Math.Abs(dq) + Math.Abs(dr) + Math.Abs(dq + dr)) / 2;
        }

        /// <summary>The same distance, as the largest of the three cube differences.</summary>
        public int GetDistanceFromCoordsOld(Coords other)
        {
            int dq = Q - other.Q, dr = R - other.R;
            return Math.Max(Math.Abs(dq), Math.Max(Math.Abs(dr), Math.Abs(dq + dr)));
        }

        /// <summary>The cell and every cell within radius of it.</summary>
        public static IEnumerable<Coords> Expand(Coords center, int radius) => Expand(new[] { center }, radius);

        /// <summary>The cells and every cell within radius of any of them, in the order reached.</summary>
        public static IEnumerable<Coords> Expand(IEnumerable<Coords> coords, int radius)
        {
            var result = new List<Coords>();
            var seen = new HashSet<Coords>();
            foreach (var c in coords)
                if (seen.Add(c)) result.Add(c);
            int ringStart = 0;
            for (int r = 0; r < radius; r++)
            {
                int ringEnd = result.Count;
                for (int i = ringStart; i < ringEnd; i++)
                    foreach (var n in result[i].getNeighbours())
                        if (seen.Add(n)) result.Add(n);
                ringStart = ringEnd;
            }
            return result;
        }

        /// <summary>Splits the cells into groups joined through neighbours.</summary>
        public static List<List<Coords>> FindClusters(IEnumerable<Coords> coords)
        {
            var left = new HashSet<Coords>(coords);
            var clusters = new List<List<Coords>>();
            foreach (var start in coords)
            {
                if (!left.Remove(start)) continue;
                var cluster = new List<Coords> { start };
                for (int i = 0; i < cluster.Count; i++)
                    foreach (var n in cluster[i].getNeighbours())
                        if (left.Remove(n)) cluster.Add(n);
                clusters.Add(cluster);
            }
            return clusters;
        }

        public bool Equals(Coords other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Coords other && Equals(other);
        public override int GetHashCode() => unchecked(X * 73856093 ^ Y * 19349663);
        public override string ToString() => "(" + X + ", " + Y + ")";
    }
}
