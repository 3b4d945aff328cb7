/*
 * Grid A* over one room at a time. generateArray must run first, as BattleGround does when a fight
 * starts; it records the tilemap's cell bounds and marks a cell walkable where the tilemap holds a
 * tile. findVectorPath searches with cost 10 per straight step and 14 per diagonal and returns
 * world points from the first step to the goal. It returns an empty list when there is no grid,
 * the start is out of bounds, the end cell is unwalkable or no route exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Pathfinding : MonoBehaviour {
    public static Pathfinding Instance;

    private Tilemap tilemap;
    private bool[,] walkable;
    private int xMin, yMin, width, height;

    void Awake() {
        Instance = this;
    }

    // walkable cells are the ones the room's tilemap holds
    public void generateArray(Tilemap map) {
        tilemap = map;
        BoundsInt bounds = map.cellBounds;
        xMin = bounds.xMin;
        yMin = bounds.yMin;
        // For example, xMin -3 and xMax 5 give width 8, covering cells -3 to 4, and array column 0
        // is cell -3.
        width = bounds.xMax - bounds.xMin;
        height = bounds.yMax - bounds.yMin;
        walkable = new bool[width, height];
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                walkable[x, y] = map.HasTile(new Vector3Int(x + xMin, y + yMin, 0));
            }
        }
    }

    // A* over the grid (8 neighbours, no cutting past wall corners); world points after the start cell.
    // endAtPoint: the last point is the end itself rather than the centre of its cell
    public List<Vector2> findVectorPath(Vector3 start, Vector2 end, bool endAtPoint) {
        List<Vector2> path = new List<Vector2>();
        if (walkable == null) {
            return path;
        }
        Vector3Int startCell = tilemap.WorldToCell(start);
        Vector3Int endCell = tilemap.WorldToCell(end);
        int sx = startCell.x - xMin, sy = startCell.y - yMin;
        int ex = endCell.x - xMin, ey = endCell.y - yMin;
        // the start cell is where the body stands, walkable or not
        if (sx < 0 || sy < 0 || sx >= width || sy >= height || !isWalkable(ex, ey)) {
            return path;
        }

        // Cells are flattened as x * height + y, so with height 10 cell (2,3) becomes 23; later
        // lines undo this with / and %.
        int startInd = sx * height + sy, endInd = ex * height + ey;
        int[] cost = new int[width * height];
        int[] parent = new int[width * height];
        bool[] closed = new bool[width * height];
        for (int i = 0; i < cost.Length; i++) {
            cost[i] = int.MaxValue;
        }
        List<int> open = new List<int>();
        cost[startInd] = 0;
        open.Add(startInd);

        while (open.Count > 0) {
            int best = 0;
            for (int i = 1; i < open.Count; i++) {
                if (cost[open[i]] + estimate(open[i], endInd) < cost[open[best]] + estimate(open[best], endInd)) {
                    best = i;
                }
            }
            int curr = open[best];
            open.RemoveAt(best);
            // Stopping when the goal is picked, not when it is first reached, keeps its cost the
            // shortest one.
            if (curr == endInd) {
                break;
            }
            closed[curr] = true;
            int cx = curr / height, cy = curr % height;
            for (int dx = -1; dx <= 1; dx++) {
                for (int dy = -1; dy <= 1; dy++) {
                    int nx = cx + dx, ny = cy + dy;
                    if ((dx == 0 && dy == 0) || !isWalkable(nx, ny) || closed[nx * height + ny]) {
                        continue;
                    }
                    if (dx != 0 && dy != 0 && (!isWalkable(cx + dx, cy) || !isWalkable(cx, cy + dy))) {
                        continue;
                    }
                    int next = nx * height + ny;
                    int newCost = cost[curr] + (dx != 0 && dy != 0 ? 14 : 10);
                    if (newCost < cost[next]) {
                        // MaxValue marks a cell not yet reached, so a cell already in the open
                        // list only gets a lower cost and a new parent, never a second entry.
                        if (cost[next] == int.MaxValue) {
                            open.Add(next);
                        }
                        cost[next] = newCost;
                        parent[next] = curr;
                    }
                }
            }
        }
        if (cost[endInd] == int.MaxValue) {
            return path;
        }

        // Walks parents back from the goal, inserting at the front so the list runs from start to
        // goal; the start cell is left out, so a start and goal in the same cell give an empty
        // list before endAtPoint applies.
        for (int i = endInd; i != startInd; i = parent[i]) {
            path.Insert(0, tilemap.GetCellCenterWorld(new Vector3Int(i / height + xMin, i % height + yMin, 0)));
        }
        if (endAtPoint) {
            if (path.Count > 0) {
                path.RemoveAt(path.Count - 1);
            }
            path.Add(end);
        }
        return path;
    }

    private bool isWalkable(int x, int y) {
        return x >= 0 && y >= 0 && x < width && y < height && walkable[x, y];
    }

    // octile distance between two cells
    private int estimate(int from, int to) {
        int dx = Mathf.Abs(from / height - to / height), dy = Mathf.Abs(from % height - to % height);
        // With step costs of 10 and 14, dx 3 and dy 1 give 34, the cost of two straight steps plus
        // one diagonal.
        return 10 * Mathf.Max(dx, dy) + 4 * Mathf.Min(dx, dy);
    }
}
