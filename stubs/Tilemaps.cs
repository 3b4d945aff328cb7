// Stand-in for the Unity engine (not Unity): tiles on a grid of unit cells.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }
    public class Tile : TileBase { public Sprite sprite; }

    public class Tilemap : Behaviour
    {
        [System.NonSerialized] Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position); else tiles[position] = tile;
        }
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase t) ? t : null;
        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;
        public bool HasTile(Vector3Int position) => tiles.ContainsKey(position);
        public Vector3Int WorldToCell(Vector3 world)
        {
            Vector3 p = world - transform.position;
            return new Vector3Int(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y), 0);
        }
        public Vector3 GetCellCenterWorld(Vector3Int cell) => transform.position + new Vector3(cell.x + 0.5f, cell.y + 0.5f, 0);
        /// <summary>
        /// Recomputed from the tiles on each read, so it shrinks after removals, unlike Unity,
        /// which keeps the old bounds until CompressBounds.
        /// </summary>
        public BoundsInt cellBounds
        {
            get
            {
                if (tiles.Count == 0) return new BoundsInt();
                BoundsInt b = new BoundsInt(int.MaxValue, int.MaxValue, int.MinValue, int.MinValue);
                foreach (Vector3Int c in tiles.Keys)
                {
                    b.xMin = Mathf.Min(b.xMin, c.x); b.yMin = Mathf.Min(b.yMin, c.y);
                    b.xMax = Mathf.Max(b.xMax, c.x + 1); b.yMax = Mathf.Max(b.yMax, c.y + 1);
                }
                return b;
            }
        }
    }
}
