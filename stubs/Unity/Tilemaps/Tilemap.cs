// Stand-in for UnityEngine.Tilemaps: a Tilemap keeps the tile of each cell; Tile is a named asset.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase { }

    public class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// Count and Cells exist only in this stub, not on Unity's Tilemap.
        /// </summary>
        public int Count => tiles.Count;
        public IEnumerable<Vector3Int> Cells => tiles.Keys;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) { tiles.Remove(position); }
            else tiles[position] = tile;
        }
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out var t) ? t : null;
        public void ClearAllTiles() { tiles.Clear(); }
    }
}
