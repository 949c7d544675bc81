// Stand-in for UnityEngine.Tilemaps: a Tilemap keeps the tile and colour of each cell of its parent Grid; Tile is a named asset.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public enum TileFlags { None = 0, LockColor = 1, LockTransform = 2 }

    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
        public Color color = Color.white;
        public TileFlags flags = TileFlags.LockColor;
    }

    public class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        readonly Dictionary<Vector3Int, Color> colors = new Dictionary<Vector3Int, Color>();
        public Color color { get; set; } = Color.white;
        public GridLayout layoutGrid => GetComponentInParent<Grid>();
        public int Count => tiles.Count;
        public IEnumerable<Vector3Int> Cells => tiles.Keys;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) { tiles.Remove(position); colors.Remove(position); }
            else tiles[position] = tile;
        }
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out var t) ? t : null;
        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;
        public bool HasTile(Vector3Int position) => tiles.ContainsKey(position);
        public void ClearAllTiles() { tiles.Clear(); colors.Clear(); }
        public void SetTileFlags(Vector3Int position, TileFlags flags) { }
        public void SetColor(Vector3Int position, Color color) { if (tiles.ContainsKey(position)) colors[position] = color; }
        public Color GetColor(Vector3Int position) => colors.TryGetValue(position, out var c) ? c : (GetTile(position) as Tile)?.color ?? Color.white;
        public void RefreshAllTiles() { }
        public void RefreshTile(Vector3Int position) { }
        public new Vector3 CellToWorld(Vector3Int cell) => layoutGrid != null ? layoutGrid.CellToWorld(cell) : base.CellToWorld(cell);
        public new Vector3Int WorldToCell(Vector3 world) => layoutGrid != null ? layoutGrid.WorldToCell(world) : base.WorldToCell(world);
    }
}
