/*
 * Extension methods for TileGrid that test positions, print, copy and trim grids, group connected
 * tiles and mark obstacles. Cells are read as tileGrid[row, col]. IsValidTile builds on InBounds,
 * and the grouping code uses it to skip empty or out-of-range cells. GetConnectedTileGroups seeds
 * FindConnectedTiles with each matching cell not yet grouped, and GetConnectedTileGroupOutlines
 * runs that grouping first and then gathers the cells around each group. MarkObstacles changes
 * tiles in place, while Copy and Trim return new grids.
 */
using Chaos.EnumExtensions;
using System.Collections.Generic;
using System.Linq;

namespace Chaos.TileGridExtensions
{
    public static class TileGridExtension
    {
        /// <summary>
        /// Returns true only when the position is in bounds and holds a non-null tile. The bounds
        /// check runs first, so the indexer is never read outside the grid. Passing -1 for a count
        /// means the grid's own size is used, so callers can test against a smaller area.
        /// </summary>
        public static bool IsValidTile(this TileGrid tileGrid, int row, int col, int rowCount = -1, int colCount = -1)
        {
            if (InBounds(tileGrid, row, col, rowCount, colCount) && tileGrid[row, col] != null) { return true; }
            return false;
        }

        /// <summary>
        /// Rows must fall in 0 to rowCount - 1 and columns in 0 to colCount - 1. For example, on a
        /// 3-by-5 grid with default counts, (2, 4) is in bounds and (3, 0) is not. Any negative
        /// count other than -1 is kept as given, and then every position fails.
        /// </summary>
        public static bool InBounds(this TileGrid tileGrid,int row, int col, int rowCount=-1, int colCount=-1)
        {
            if (rowCount == -1) { rowCount = tileGrid.RowCount; } 
            if (colCount == -1) { colCount = tileGrid.ColCount; }
            if(row < 0 || row >= rowCount) { return false; }
            if(col < 0 || col >= colCount) { return false; }
            return true;
        }

        public static void Print(this TileGrid tileGrid, string layerName = "terrain")
        {
            // Because this is an extension method, it can be called on a null reference, so this
            // check can be reached.
            if (tileGrid == null) { UnityEngine.Debug.Log("Null TileGrid"); return; }
            // The grid is only reported as empty when both counts are zero. A grid with rows but
            // no columns falls through and logs one blank line per row.
            if (tileGrid.RowCount == 0 && tileGrid.ColCount == 0) { UnityEngine.Debug.Log("Empty TileGrid"); return; }

            string output = string.Empty;
            
            for (int i = 0; i < tileGrid.RowCount; i++)
            {
                for(int j = 0; j < tileGrid.ColCount; j++)
                {
                    if(tileGrid[i,j] == null)
                    {
                        // Empty cells print as 0 and skip the layer switch.
                        output += "0";
                        continue;
                    }

                    // layerName is matched without regard to case. Each value is cast to uint and
                    // appended as a decimal number with no separator, so multi-digit values run
                    // into their neighbours. A layer name not listed here appends nothing for
                    // non-null cells, while null cells still print 0.
                    switch (layerName.ToLower())
                    {
                        case "terrain":
                            output += (uint)tileGrid[i, j].terrain;
                            break;
                        case "connection":
                            output += (uint)tileGrid[i, j].connection;
                            break;
                        case "overlay":
                            output += (uint)tileGrid[i, j].overlay;
                            break;
                    }
                }
                output += "\n";
            }

            UnityEngine.Debug.Log(output);
        }

        /// <summary>
        /// Makes a grid of the same size and fills it with a new Tile built from each source tile
        /// through the Tile copy constructor. Null source cells are skipped.
        /// </summary>
        public static TileGrid Copy(this TileGrid tileGrid)
        {
            var rowCount = tileGrid.RowCount;
            var colCount = tileGrid.ColCount;

            TileGrid copiedTileGrid = new TileGrid(rowCount, colCount);

            for (int row = 0; row < rowCount; row++)
            {
                for (int col = 0; col < colCount; col++)
                {
                    if(tileGrid[row,col] == null) { continue; }
                    copiedTileGrid[row, col] = new Tile(tileGrid[row, col]);
                }
            }

            return copiedTileGrid;
        }

        /// <summary>
        /// Finds the bounding box of Floor and Pit tiles and moves that box to the top-left of a
        /// new grid. When trimNullOnly is true, the box covers every non-null tile instead.
        /// </summary>
        public static TileGrid Trim(this TileGrid tileGrid,bool trimNullOnly=false)
        {
            // These start values are replaced by any real index, so the first matching cell sets
            // all four bounds at once.
            var minCol = 9999;
            var minRow = 9999;
            var maxCol = -1;
            var maxRow = -1;

            for (int i = 0; i < tileGrid.RowCount; i++)
            {
                for(int j = 0; j < tileGrid.ColCount; j++)
                {
                    if(tileGrid[i,j] != null)
                    {
                        // With trimNullOnly false, tiles of other terrain types only reach the
                        // result when they lie inside the box spanned by Floor and Pit tiles.
                        if(trimNullOnly || tileGrid[i,j].terrain == Tile.TerrainType.Floor || tileGrid[i, j].terrain == Tile.TerrainType.Pit)
                        {
                            if(j < minCol)
                            {
                                minCol = j;
                            }
                            if(j > maxCol)
                            {
                                maxCol = j;
                            }
                            if(i < minRow)
                            {
                                minRow = i;
                            }
                            if(i > maxRow)
                            {
                                maxRow = i;
                            }
                        }
                    }
                }
            }

            if(minCol == 9999) { minCol = 0; }
            if(minRow == 9999) { minCol = 0; }
            if(maxCol == -1) { minCol = tileGrid.ColCount; }
            if(maxRow == -1) { minRow = tileGrid.RowCount; }

            // The new grid is the size of the box, and the copy fills it from 0,0. For example,
            // a box over rows 2 to 4 fills rows 0 to 2 of a 3-row grid.
            TileGrid trimmedTileGrid = new TileGrid(System.Math.Max(0, maxRow - minRow + 1), System.Math.Max(0, maxCol - minCol + 1));

            // k and l are the destination row and column. They start at 0 and step with i and j,
            // so source (minRow, minCol) lands at (0, 0). For example, with minRow 2 and minCol 1,
            // source (3, 4) goes to (1, 3).
            var k = 0;
            for(int i = minRow; i <= maxRow; i++)
            {
                var l = 0;
                for(int j = minCol; j <= maxCol; j++)
                {
                    // The source tile object itself is placed in the new grid, not a new Tile as
                    // in Copy, so a change to a tile shows in both grids.
                    if(tileGrid[i,j] != null)
                    { trimmedTileGrid[k, l] = tileGrid[i, j]; }
                    l++;
                }
                k++;
            }

            return trimmedTileGrid;
        }

        /// <summary>
        /// Scans row by row. Each valid cell that passes groupTest and is not yet grouped seeds a
        /// new group. The result holds one array per group, in the order their seeds were found.
        /// </summary>
        public static Vec2WithDir[][] GetConnectedTileGroups(this TileGrid tileGrid,System.Func<Tile,bool> groupTest)
        {
            var colCount = tileGrid.ColCount;
            var rowCount = tileGrid.RowCount;

            // allVecs holds the positions already placed in a group, so later seeds inside a group
            // are skipped. The queue is shared across seeds, and each FindConnectedTiles call
            // leaves it empty.
            List<UnityEngine.Vector2> allVecs = new List<UnityEngine.Vector2>();
            List<Vec2WithDir[]> groups = new List<Vec2WithDir[]>();
            Queue<UnityEngine.Vector2> tileQueue = new Queue<UnityEngine.Vector2>();

            for(int i = 0; i < rowCount; i++)
            {
                for(int j = 0; j < colCount; j++)
                {
                    // List.Contains is a linear search, so this check gets slower as more cells
                    // are grouped, and the whole scan grows roughly quadratically on large grids.
                    if (allVecs.Contains(new UnityEngine.Vector2(i, j))) { continue; }
                    if (!tileGrid.IsValidTile(i, j)) { continue; }
                    if (!groupTest(tileGrid[i, j])) { continue; }

                    List<Vec2WithDir> newGroup = new List<Vec2WithDir>();
                    List<UnityEngine.Vector2> newGroupVecs = new List<UnityEngine.Vector2>();

                    tileQueue.Enqueue(new UnityEngine.Vector2(i, j));

                    FindConnectedTiles(tileGrid, tileQueue, newGroup, newGroupVecs, groupTest);

                    allVecs.AddRange(newGroup.Select(g => g.position).ToList());
                    groups.Add(newGroup.ToArray());
                }
            }
            return groups.ToArray();
        }

        /// <summary>
        /// Breadth-first fill. The same position can be queued more than once. The check below
        /// makes sure each position is added to the group only once. A tile with no matching
        /// neighbour is added with no direction flags, so an isolated seed yields a one-tile group.
        /// </summary>
        public static void FindConnectedTiles(TileGrid tileMap, Queue<UnityEngine.Vector2> tileQueue, List<Vec2WithDir> newGroup, List<UnityEngine.Vector2> newGroupVecs, System.Func<Tile, bool> groupTest)
        {
            while (tileQueue.Count > 0)
            {
                var currTileVec = tileQueue.Dequeue();
                // A position can be queued several times before it is handled, because the
                // Contains checks below only cover positions already dequeued. This check drops
                // the repeats.
                if (newGroupVecs.Contains(currTileVec)) { continue; }

                int currCol = (int)currTileVec.x;
                int currRow = (int)currTileVec.y;

                // The returned flags decide which neighbours are queued. Each flag maps to one
                // offset below.
                var validDirs = TileSet.CheckAdjacentTiles(currCol, currRow, tileMap, groupTest);

                if (validDirs == MapOrdinalDirections.None) { newGroup.Add(new Vec2WithDir(currCol, currRow, validDirs)); newGroupVecs.Add(currTileVec); continue; }

                var vectorDir = new Vec2WithDir(currCol, currRow, validDirs);
                newGroup.Add(vectorDir);
                newGroupVecs.Add(currTileVec);

                // The offsets treat x as the row axis and y as the column axis. East adds 1 to y,
                // North subtracts 1 from x, South adds 1 to x and West subtracts 1 from y. The
                // diagonals combine these, so SouthEast is (x + 1, y + 1).
                if (validDirs.HasFlag(MapOrdinalDirections.East))
                {
                    UnityEngine.Vector2 newVec = new UnityEngine.Vector2(vectorDir.position.x, vectorDir.position.y + 1);
                    // Skipping positions already in the group stops two neighbouring tiles from
                    // queueing each other again and again.
                    if (!newGroupVecs.Contains(newVec)) { tileQueue.Enqueue(newVec); }
                }
                if (validDirs.HasFlag(MapOrdinalDirections.North))
                {
                    UnityEngine.Vector2 newVec = new UnityEngine.Vector2(vectorDir.position.x - 1, vectorDir.position.y);
                    if (!newGroupVecs.Contains(newVec)) { tileQueue.Enqueue(newVec); }
                }
                if (validDirs.HasFlag(MapOrdinalDirections.South))
                {
                    UnityEngine.Vector2 newVec = new UnityEngine.Vector2(vectorDir.position.x + 1, vectorDir.position.y);
                    if (!newGroupVecs.Contains(newVec)) { tileQueue.Enqueue(newVec); }
                }
                if (validDirs.HasFlag(MapOrdinalDirections.West))
                {
                    UnityEngine.Vector2 newVec = new UnityEngine.Vector2(vectorDir.position.x, vectorDir.position.y - 1);
                    if (!newGroupVecs.Contains(newVec)) { tileQueue.Enqueue(newVec); }
                }
                if (validDirs.HasFlag(MapOrdinalDirections.NorthEast))
                {
                    UnityEngine.Vector2 newVec = new UnityEngine.Vector2(vectorDir.position.x - 1, vectorDir.position.y + 1);
                    if (!newGroupVecs.Contains(newVec)) { tileQueue.Enqueue(newVec); }
                }
                if (validDirs.HasFlag(MapOrdinalDirections.SouthEast))
                {
                    UnityEngine.Vector2 newVec = new UnityEngine.Vector2(vectorDir.position.x + 1, vectorDir.position.y + 1);
                    if (!newGroupVecs.Contains(newVec)) { tileQueue.Enqueue(newVec); }
                }
                if (validDirs.HasFlag(MapOrdinalDirections.SouthWest))
                {
                    UnityEngine.Vector2 newVec = new UnityEngine.Vector2(vectorDir.position.x + 1, vectorDir.position.y - 1);
                    if (!newGroupVecs.Contains(newVec)) { tileQueue.Enqueue(newVec); }
                }
                if (validDirs.HasFlag(MapOrdinalDirections.NorthWest))
                {
                    UnityEngine.Vector2 newVec = new UnityEngine.Vector2(vectorDir.position.x - 1, vectorDir.position.y - 1);
                    if (!newGroupVecs.Contains(newVec)) { tileQueue.Enqueue(newVec); }
                }
            }
        }

        /// <summary>
        /// Item1 holds the groups from GetConnectedTileGroups. Item2 holds, at the same index, that
        /// group's outline: cells collected around the group, each tagged with the directions that
        /// lead back into that group.
        /// </summary>
        public static Tuple<Vec2WithDir[][],Vec2WithDir[][]> GetConnectedTileGroupOutlines(this TileGrid tileGrid,System.Func<Tile,bool> groupTest)
        {
            Vec2WithDir[][] tileGrouped = tileGrid.GetConnectedTileGroups(groupTest);
            List<Vec2WithDir[]> outlineGroups = new List<Vec2WithDir[]>();

            foreach(var g in tileGrouped)
            {
                // notGroupTest returns the opposite of groupTest. It is passed to
                // CheckAdjacentTiles to pick the neighbours around each group tile.
                System.Func<Tile, bool> notGroupTest = t =>
                {
                    if (groupTest(t)) { return false; }
                    return true;
                };

                // groupVectors is used in the second pass to test which directions of an outline
                // cell land on this group.
                var groupVectors = g.Select(t => t.position).ToArray();
                List<UnityEngine.Vector2> newGroupVectors = new List<UnityEngine.Vector2>();
                foreach(var t in g)
                {
                    // newGroupVectors only gains neighbour positions, so this skips a group tile
                    // whose position was already collected as another tile's neighbour.
                    if (newGroupVectors.Contains(t.position)) { continue; }

                    int col = (int)t.position.x;
                    int row = (int)t.position.y;

                    var validDirs = TileSet.CheckAdjacentTiles(col, row, tileGrid, notGroupTest);

                    // A tile with no flagged neighbour adds nothing to the outline.
                    if (validDirs == MapOrdinalDirections.None) { continue; }

                    // These are the same offsets as in FindConnectedTiles. Each position is added
                    // once. A position may lie outside the grid, and the IsValidTile check in the
                    // second pass drops it.
                    if (validDirs.HasFlag(MapOrdinalDirections.East))
                    {
                        UnityEngine.Vector2 newVec = new UnityEngine.Vector2(t.position.x, t.position.y + 1);
                        if (!newGroupVectors.Contains(newVec)) { newGroupVectors.Add(newVec); }
                    }
                    if (validDirs.HasFlag(MapOrdinalDirections.North))
                    {
                        UnityEngine.Vector2 newVec = new UnityEngine.Vector2(t.position.x - 1, t.position.y);
                        if (!newGroupVectors.Contains(newVec)) { newGroupVectors.Add(newVec); }
                    }
                    if (validDirs.HasFlag(MapOrdinalDirections.South))
                    {
                        UnityEngine.Vector2 newVec = new UnityEngine.Vector2(t.position.x + 1, t.position.y);
                        if (!newGroupVectors.Contains(newVec)) { newGroupVectors.Add(newVec); }
                    }
                    if (validDirs.HasFlag(MapOrdinalDirections.West))
                    {
                        UnityEngine.Vector2 newVec = new UnityEngine.Vector2(t.position.x, t.position.y - 1);
                        if (!newGroupVectors.Contains(newVec)) { newGroupVectors.Add(newVec); }
                    }
                    if (validDirs.HasFlag(MapOrdinalDirections.NorthEast))
                    {
                        UnityEngine.Vector2 newVec = new UnityEngine.Vector2(t.position.x - 1, t.position.y + 1);
                        if (!newGroupVectors.Contains(newVec)) { newGroupVectors.Add(newVec); }
                    }
                    if (validDirs.HasFlag(MapOrdinalDirections.SouthEast))
                    {
                        UnityEngine.Vector2 newVec = new UnityEngine.Vector2(t.position.x + 1, t.position.y + 1);
                        if (!newGroupVectors.Contains(newVec)) { newGroupVectors.Add(newVec); }
                    }
                    if (validDirs.HasFlag(MapOrdinalDirections.SouthWest))
                    {
                        UnityEngine.Vector2 newVec = new UnityEngine.Vector2(t.position.x + 1, t.position.y - 1);
                        if (!newGroupVectors.Contains(newVec)) { newGroupVectors.Add(newVec); }
                    }
                    if (validDirs.HasFlag(MapOrdinalDirections.NorthWest))
                    {
                        UnityEngine.Vector2 newVec = new UnityEngine.Vector2(t.position.x - 1, t.position.y - 1);
                        if (!newGroupVectors.Contains(newVec)) { newGroupVectors.Add(newVec); }
                    }
                }

                // Second pass: a collected position is kept only if it holds a tile and at least
                // one of its flagged directions lands on this group.
                List<Vec2WithDir> newGroup = new List<Vec2WithDir>();

                foreach (var v in newGroupVectors)
                {
                    int col = (int)v.x;
                    int row = (int)v.y;

                    if (!tileGrid.IsValidTile(col, row)) { continue; }

                    var validDirs = TileSet.CheckAdjacentTiles(col, row, tileGrid, groupTest);
                    if (validDirs == MapOrdinalDirections.None) { continue; }

                    var connDir = MapOrdinalDirections.None;
                    foreach (var dir in validDirs.GetActiveFlags<MapOrdinalDirections>())
                    {
                        // None and Everything are not single directions, so they are skipped
                        // before an offset is looked up.
                        if(dir == MapOrdinalDirections.None || dir == MapOrdinalDirections.Everything) { continue; }
                        var vec = new UnityEngine.Vector2(col, row) + Globals.GetDirectionalOffset(dir);
                        // Only directions that land on a tile of this group are kept, so a cell
                        // that also borders another group is tagged only with its links to this
                        // one.
                        if (groupVectors.Contains(vec)) { connDir |= dir; }
                    }

                    // Cells with no direction into this group are dropped, so an outline array can
                    // be empty.
                    if(connDir != MapOrdinalDirections.None) { newGroup.Add(new Vec2WithDir(col, row, connDir)); }
                }

                outlineGroups.Add(newGroup.ToArray());
            }

            return new Tuple<Vec2WithDir[][],Vec2WithDir[][]>(tileGrouped, outlineGroups.ToArray());
        }

        /// <summary>
        /// Sets obstacle on each tile under a scene object tagged Obstacle. Nothing is reset to
        /// false, so tiles marked by an earlier call stay marked.
        /// </summary>
        public static void MarkObstacles(this TileGrid tileGrid,UnityEngine.GameObject parentObject=null)
        {
            // As an extension method, this can be called on a null grid, which simply returns.
            if(tileGrid == null) { return; }

            var colCount = tileGrid.ColCount;
            var rowCount = tileGrid.RowCount;

            var obstacles = UnityEngine.GameObject.FindGameObjectsWithTag("Obstacle");

            // Positions are measured from parentObject when one is given, otherwise from the world
            // origin.
            var gameLayout = UnityEngine.Vector3.zero;
            if(parentObject != null) { gameLayout = parentObject.transform.position; }

            foreach(var obstacle in obstacles)
            {
                // Each cell is one world unit, and rows grow downward in world y, so y is negated.
                // For example, with the parent at (10, 5), an obstacle at (12.5, 3.2) gives col =
                // floor(2.5) = 2 and row = floor(1.8) = 1.
                int col = UnityEngine.Mathf.FloorToInt(obstacle.transform.position.x - gameLayout.x);
                int row = UnityEngine.Mathf.FloorToInt(-(obstacle.transform.position.y - gameLayout.y));

                // Objects outside the grid or over an empty cell are ignored rather than causing
                // an index error.
                if(col < 0 || col >= colCount || row < 0 || row >= rowCount || tileGrid[row,col] == null) { continue; }
                tileGrid[row, col].obstacle = true;
            }
        }
    }
}
