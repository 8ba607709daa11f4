// Stand-in for Unity's tilemaps (Tile, Tilemap, TilemapRenderer, TilemapCollider2D): cells relative to
// the tilemap's transform, each holding a named tile asset or nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public class Tile : Object
    {
        public Tile(string name) { this.name = name; }
    }

    public class Tilemap : Behaviour
    {
        [SerializeField] Dictionary<Vector3Int, Tile> tiles = new Dictionary<Vector3Int, Tile>();

        public void SetTile(Vector3Int position, Tile tile)
        {
            if (tile == null) tiles.Remove(position);
            else tiles[position] = tile;
        }
        public Tile GetTile(Vector3Int position) => tiles.TryGetValue(position, out Tile tile) ? tile : null;
        public IEnumerable<Vector3Int> cells => tiles.Keys;
    }

    public class TilemapRenderer : Behaviour
    {
        /// <summary>The world box around the filled cells.</summary>
        public Bounds bounds
        {
            get
            {
                List<Vector3Int> cells = GetComponent<Tilemap>().cells.ToList();
                if (cells.Count == 0) return new Bounds(transform.position, Vector3.zero);
                Vector3 min = new Vector3(cells.Min(c => c.x), cells.Min(c => c.y), 0), max = new Vector3(cells.Max(c => c.x) + 1, cells.Max(c => c.y) + 1, 0);
                return new Bounds(transform.position + (min + max) * 0.5f, max - min);
            }
        }
    }

    public class TilemapCollider2D : Collider2D { }
}
