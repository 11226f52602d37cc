/*
 * Extension methods for Tile grids indexed [row, col]: bounds and null checks, debug printing,
 * padding, copying, trimming, finding connected groups of tiles and their outlines, and flagging
 * tiles that sit under tagged obstacles. GetConnectedTileGroups starts a breadth-first fill
 * through FindConnectedTiles from each unvisited tile that passes a caller test.
 * GetConnectedTileGroupOutlines reruns that grouping and then checks the ring of neighbouring
 * tiles that fail the test. Positions travel as Vector2 with x holding the row and y the column,
 * and North means row - 1. Padd and Trim place the source Tile references into new arrays, while
 * Copy builds new Tile objects.
 */
using Chaos;
using Chaos.EnumExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Chaos.TileMapExtensions
{
    public static class TileMapExtension
    {
        /// <summary>
        /// True only when the cell is inside the bounds and holds a tile. The &amp;&amp;
        /// short-circuits, so the indexer is never reached with an out-of-range index that InBounds
        /// has rejected.
        /// </summary>
        public static bool IsValidTile(this Tile[,] tileGrid, int row, int col, int rowCount = -1, int colCount = -1)
        {
            if (tileGrid.InBounds(row, col, rowCount, colCount) && tileGrid[row, col] != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A count of -1 means the array's own length for that dimension. A smaller count limits
        /// the check to a top-left sub-region: with a 10x10 grid and rowCount 5, row 7 is rejected.
        /// </summary>
        public static bool InBounds(this Tile[,] tileGrid, int row, int col, int rowCount = -1, int colCount = -1)
        {
            if (rowCount == -1) rowCount = tileGrid.GetLength(0);
            if (colCount == -1) colCount = tileGrid.GetLength(1);

            if (row < 0 || row >= rowCount)
            {
                return false;
            }
            if (col < 0 || col >= colCount)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one text line per row and sends the whole grid to the log in a single Debug.Log
        /// call.
        /// </summary>
        public static void Print(this Tile[,] tileGrid, string layerName = "terrain")
        {
            var str = string.Empty;
            for (int row = 0; row < tileGrid.GetLength(0); row++)
            {
                for (int col = 0; col < tileGrid.GetLength(1); col++)
                {
                    // An empty cell prints as "0". Values are joined with no separator, so a layer
                    // value of 12 reads as two digits in the row.
                    if (tileGrid[row, col] == null) str += "0";
                    else
                    {
                        // The layer name is matched case-insensitively. An unknown name adds
                        // nothing for non-null tiles, so those rows come out shorter.
                        switch (layerName.ToLower())
                        {
                            case "terrain":
                                str += (int)tileGrid[row, col].terrain;
                                break;
                            case "connection":
                                str += (int)tileGrid[row, col].connection;
                                break;
                            case "overlay":
                                str += (int)tileGrid[row, col].overlay;
                                break;
                            default:
                                break;
                        }
                    }
                }

                str += "\n";
            }
            Debug.Log(str);
        }

        /// <summary>
        /// Adds addRows empty rows above and below and addCols empty columns on each side. For
        /// example, a 3x4 grid with addRows 1 and addCols 2 becomes 5x8, and source [0,0] lands at
        /// [1,2]. The new cells are null, and the moved cells hold the same Tile objects as the
        /// source, so changing a tile through either grid shows in both.
        /// </summary>
        public static Tile[,] Padd(this Tile[,] tileGrid, int addRows, int addCols)
        {
            var gridRowCount = tileGrid.GetLength(0);
            var gridColCount = tileGrid.GetLength(1);

            var newRowCount = gridRowCount + (addRows * 2);
            var newColCount = gridColCount + (addCols * 2);

            var returnTiles = new Tile[newRowCount, newColCount];

            for (int g_row = 0; g_row < gridRowCount; g_row++)
            {
                for (int g_col = 0; g_col < gridColCount; g_col++)
                {
                    returnTiles[g_row + addRows, g_col + addCols] = tileGrid[g_row, g_col];
                }
            }

            return returnTiles;
        }

        /// <summary>
        /// Null cells stay null. Every other cell gets a new Tile built with the Tile(Tile)
        /// constructor, so assigning cells in the copy leaves the source grid alone.
        /// </summary>
        public static Tile[,] Copy(this Tile[,] tileGrid)
        {
            var rows = tileGrid.GetLength(0);
            var cols = tileGrid.GetLength(1);

            var newTiles = new Tile[rows, cols];

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (tileGrid[i, j] == null)
                    {
                        continue;
                    }
                    newTiles[i, j] = new Tile(tileGrid[i, j]);
                }
            }

            return newTiles;
        }

        /// <summary>
        /// Cuts the grid down to the bounding box of the tiles that qualify. For example, Floor
        /// tiles at [1,2] and [3,4] give a 3x3 result in which [1,2] becomes [0,0]. The kept cells
        /// hold the same Tile references as the source.
        /// </summary>
        public static Tile[,] Trim(this Tile[,] tileGrid, bool trimNullOnly = false)
        {
            // 9999 and -1 are starting values that any real index replaces, so a bound still
            // holding one of them means no tile qualified along that axis.
            int minX = 9999, minY = 9999, maxX = -1, maxY = -1;

            var rows = tileGrid.GetLength(0);
            var cols = tileGrid.GetLength(1);

            for (int y = 0; y < rows; ++y)
            {
                for (int x = 0; x < cols; ++x)
                {
                    // Only Floor and Pit tiles set the bounds. With trimNullOnly set to true, any
                    // non-null tile sets them.
                    if (tileGrid[y, x] != null)
                    {
                        if (trimNullOnly || tileGrid[y, x].terrain == Tile.TerrainType.Floor
                            || tileGrid[y, x].terrain == Tile.TerrainType.Pit)
                        {
                            if (x < minX) minX = x;
                            if (x > maxX) maxX = x;
                            if (y < minY) minY = y;
                            if (y > maxY) maxY = y;
                        }
                    }
                }
            }
            if (minX == 9999)
            {
                minX = 0;
            }
            if (minY == 9999)
            {
                minX = 0;
            }
            if (maxX == -1)
            {
                minX = tileGrid.GetLength(1);
            }
            if (maxY == -1)
            {
                minY = tileGrid.GetLength(0);
            }
            // The result is sized from the span between the lowest and highest row and column.
            // The copy fills it starting at [0,0].
            var trimmed = new Tile[Math.Max(0, maxY - minY + 1), Math.Max(0, maxX - minX + 1)];

            // trimRow and trimCol count up from 0 while g_row and g_col walk the source box, which
            // shifts the box to the origin.
            int trimRow = 0;
            for (int g_row = minY; g_row <= maxY; g_row++)
            {
                int trimCol = 0;
                for (int g_col = minX; g_col <= maxX; g_col++)
                {
                    if (tileGrid[g_row, g_col] != null)
                    {
                        trimmed[trimRow, trimCol] = tileGrid[g_row, g_col];
                    }
                    trimCol++;
                }
                trimRow++;
            }
            return trimmed;
        }

        /// <returns>Returns an array of Vec2WithDir arrays, one for each group</returns>
        public static Vec2WithDir[][] GetConnectedTileGroups(this Tile[,] tileGrid, Func<Tile, bool> groupTest)
        {
            // checkedTiles and tileQueue last for the whole scan. The queue is always drained by
            // FindConnectedTiles before the next seed is pushed, so no position carries over into
            // another group.
            var columnCount = tileGrid.GetLength(1);
            var rowCount = tileGrid.GetLength(0);
            var checkedTiles = new List<Vector2>();
            var returnList = new List<Vec2WithDir[]>();
            var tileQueue = new Queue<Vector2>();

            for (int row = 0; row < rowCount; row++)
            {
                for (int col = 0; col < columnCount; col++)
                {
                    // has this tile has already been checked before?
                    if (checkedTiles.Contains(new Vector2(row, col)))
                    {
                        continue;
                    }

                    if (!tileGrid.IsValidTile(row, col))
                    {
                        continue;
                    }

                    // Do the requirements for a group check called "groupTest" test pass for this tile?
                    if (!groupTest(tileGrid[row, col]))
                    {
                        continue;
                    }

                    var newGroup = new List<Vec2WithDir>();
                    var newGroupVecs = new List<Vector2>();
                    // Only the seed is queued. FindConnectedTiles grows the group from it and
                    // fills newGroup in visiting order.
                    tileQueue.Enqueue(new Vector2(row, col));
                    FindConnectedTiles(tileGrid, tileQueue, newGroup, newGroupVecs, groupTest);
                    // Only tiles that were actually added to a group are marked as checked. A seed
                    // tile that passed groupTest but has no matching neighbour forms a one-tile group.
                    checkedTiles.AddRange(newGroup.Select(g => g.position).ToList());

                    returnList.Add(newGroup.ToArray());

                }
            }

            // Groups come out in the row-major order of their first tile. Each group is an array
            // of positions with the neighbour directions found for that position.
            return returnList.ToArray();
        }

        /// <summary>
        /// Breadth-first fill over all eight neighbours. A lone matching tile forms a one-tile
        /// group. Each tile in the group carries the directions of its matching neighbours.
        /// </summary>
        public static void FindConnectedTiles(Tile[,] tileMap, Queue<Vector2> tileQueue, List<Vec2WithDir> newGroup, List<Vector2> newGroupVecs, Func<Tile, bool> groupTest)
        {
            // A position can be queued more than once before it is visited, so the check just
            // after Dequeue skips one that is already in the group.
            while (tileQueue.Count > 0)
            {
                var nextTile = tileQueue.Dequeue();
                if (newGroupVecs.Contains(nextTile))
                {
                    continue;
                }

                int row = (int)nextTile.x;
                int col = (int)nextTile.y;
                // The returned flags record which of the eight neighbours match groupTest. They
                // are stored with the tile and also decide which neighbours are queued.
                var tileAdjacency = TileSet.CheckAdjacentTiles(row, col, tileMap: tileMap, comparisonFunc: groupTest, cardinalOnly: false);
                var tileWithDir = new Vec2WithDir(row, col, tileAdjacency);
                newGroup.Add(tileWithDir);
                newGroupVecs.Add(nextTile);

                // Each flag maps to an offset in (row, col): East is col + 1, North is row - 1,
                // South is row + 1, West is col - 1, and the diagonals combine two of these.
                if (tileAdjacency.HasFlag(MapOrdinalDirections.East))
                {
                    var pos = new Vector2(tileWithDir.position.x, tileWithDir.position.y + 1);
                    if (!(newGroupVecs.Contains(pos)))
                    {
                        tileQueue.Enqueue(pos);
                    }

                }
                if (tileAdjacency.HasFlag(MapOrdinalDirections.North))
                {
                    var pos = new Vector2(tileWithDir.position.x - 1, tileWithDir.position.y);
                    if (!(newGroupVecs.Contains(pos)))
                    {
                        tileQueue.Enqueue(pos);
                    }
                }
                if (tileAdjacency.HasFlag(MapOrdinalDirections.South))
                {
                    var pos = new Vector2(tileWithDir.position.x + 1, tileWithDir.position.y);
                    if (!(newGroupVecs.Contains(pos)))
                    {
                        tileQueue.Enqueue(pos);
                    }
                }
                if (tileAdjacency.HasFlag(MapOrdinalDirections.West))
                {
                    var pos = new Vector2(tileWithDir.position.x, tileWithDir.position.y - 1);
                    if (!(newGroupVecs.Contains(pos)))
                    {
                        tileQueue.Enqueue(pos);
                    }
                }

                if (tileAdjacency.HasFlag(MapOrdinalDirections.NorthEast))
                {
                    var pos = new Vector2(tileWithDir.position.x - 1, tileWithDir.position.y + 1);
                    if (!(newGroupVecs.Contains(pos)))
                    {
                        tileQueue.Enqueue(pos);
                    }

                }
                if (tileAdjacency.HasFlag(MapOrdinalDirections.SouthEast))
                {
                    var pos = new Vector2(tileWithDir.position.x + 1, tileWithDir.position.y + 1);
                    if (!(newGroupVecs.Contains(pos)))
                    {
                        tileQueue.Enqueue(pos);
                    }
                }
                if (tileAdjacency.HasFlag(MapOrdinalDirections.SouthWest))
                {
                    var pos = new Vector2(tileWithDir.position.x + 1, tileWithDir.position.y - 1);
                    if (!(newGroupVecs.Contains(pos)))
                    {
                        tileQueue.Enqueue(pos);
                    }
                }
                if (tileAdjacency.HasFlag(MapOrdinalDirections.NorthWest))
                {
                    var pos = new Vector2(tileWithDir.position.x - 1, tileWithDir.position.y - 1);
                    if (!(newGroupVecs.Contains(pos)))
                    {
                        tileQueue.Enqueue(pos);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the groups as Item1 and, as Item2, one outline array per group in the same
        /// order. An outline holds the non-matching tiles that touch the group, each with the
        /// directions that point back into it. An outline can be empty.
        /// </summary>
        public static Tuple<Vec2WithDir[][], Vec2WithDir[][]> GetConnectedTileGroupOutlines(this Tile[,] tileGrid, Func<Tile, bool> groupTest)
        {
            var rawGroups = tileGrid.GetConnectedTileGroups(groupTest);
            var outlineGroups = new List<Vec2WithDir[]>();
            foreach (var group in rawGroups)
            {
                var possibleOutlineTiles = new List<Vector2>();
                // A snapshot of the member positions, used below to tell whether a neighbour
                // direction lands inside this group rather than in some other matching tile.
                var groupVecs = group.Select(t => t.position).ToArray();
                foreach (var tile in group)
                {
                    if (possibleOutlineTiles.Contains(tile.position))
                    {
                        continue;
                    }

                    int row = (int)tile.position.x;
                    int col = (int)tile.position.y;

                    // The test is inverted, so the flags mark neighbours that fail groupTest.
                    // Those neighbours become outline candidates.
                    MapOrdinalDirections tileAdjacency = TileSet.CheckAdjacentTiles(row, col, tileGrid, new Func<Tile, bool>(
                        t =>
                        {
                            // inverse of group test to find tiles that are not part of the group
                            return !groupTest(t);
                        }), false);

                    // A tile whose neighbours all pass the test is inside the group and adds no
                    // candidates.
                    if (tileAdjacency == MapOrdinalDirections.None)
                    {
                        continue;
                    }

                    // The offsets here match those in FindConnectedTiles, and each candidate is
                    // listed only once per group.
                    if (tileAdjacency.HasFlag(MapOrdinalDirections.East))
                    {
                        var pos = new Vector2(tile.position.x, tile.position.y + 1);
                        if (!(possibleOutlineTiles.Contains(pos)))
                        {
                            possibleOutlineTiles.Add(pos);
                        }
                    }
                    if (tileAdjacency.HasFlag(MapOrdinalDirections.North))
                    {
                        var pos = new Vector2(tile.position.x - 1, tile.position.y);
                        if (!(possibleOutlineTiles.Contains(pos)))
                        {
                            possibleOutlineTiles.Add(pos);
                        }
                    }
                    if (tileAdjacency.HasFlag(MapOrdinalDirections.South))
                    {
                        var pos = new Vector2(tile.position.x + 1, tile.position.y);
                        if (!(possibleOutlineTiles.Contains(pos)))
                        {
                            possibleOutlineTiles.Add(pos);
                        }
                    }
                    if (tileAdjacency.HasFlag(MapOrdinalDirections.West))
                    {
                        var pos = new Vector2(tile.position.x, tile.position.y - 1);
                        if (!(possibleOutlineTiles.Contains(pos)))
                        {
                            possibleOutlineTiles.Add(pos);
                        }
                    }

                    if (tileAdjacency.HasFlag(MapOrdinalDirections.NorthEast))
                    {
                        var pos = new Vector2(tile.position.x - 1, tile.position.y + 1);
                        if (!(possibleOutlineTiles.Contains(pos)))
                        {
                            possibleOutlineTiles.Add(pos);
                        }
                    }
                    if (tileAdjacency.HasFlag(MapOrdinalDirections.SouthEast))
                    {
                        var pos = new Vector2(tile.position.x + 1, tile.position.y + 1);
                        if (!(possibleOutlineTiles.Contains(pos)))
                        {
                            possibleOutlineTiles.Add(pos);
                        }
                    }
                    if (tileAdjacency.HasFlag(MapOrdinalDirections.SouthWest))
                    {
                        var pos = new Vector2(tile.position.x + 1, tile.position.y - 1);
                        if (!(possibleOutlineTiles.Contains(pos)))
                        {
                            possibleOutlineTiles.Add(pos);
                        }
                    }
                    if (tileAdjacency.HasFlag(MapOrdinalDirections.NorthWest))
                    {
                        var pos = new Vector2(tile.position.x - 1, tile.position.y - 1);
                        if (!(possibleOutlineTiles.Contains(pos)))
                        {
                            possibleOutlineTiles.Add(pos);
                        }
                    }
                }

                var outlineGroup = new List<Vec2WithDir>();
                foreach (var possible in possibleOutlineTiles)
                {
                    int row = (int)possible.x;
                    int col = (int)possible.y;

                    // Candidates can lie outside the grid or on null cells. The indexer is never
                    // used for them, since they are dropped here first.
                    if (!tileGrid.IsValidTile(row, col))
                    {
                        continue;
                    }

                    // This time the flags mark neighbours that pass groupTest. That can include
                    // tiles of another group, so the filter below keeps only directions that land
                    // on this group.
                    var tileAdjacency = TileSet.CheckAdjacentTiles(row, col, tileGrid, groupTest, false);

                    if (tileAdjacency == MapOrdinalDirections.None)
                    {
                        continue;
                    }



                    MapOrdinalDirections pointsAtGroup = MapOrdinalDirections.None;
                    // Each single flag is turned into a (row, col) offset by
                    // Globals.GetDirectionalOffset. The direction is kept only when position plus
                    // offset is one of groupVecs.
                    foreach (var dir in tileAdjacency.GetActiveFlags())
                    {
                        if (dir == MapOrdinalDirections.None || dir == MapOrdinalDirections.Everything)
                        {
                            continue;
                        }

                        var newVal = new Vector2(row, col) + Globals.GetDirectionalOffset(dir);
                        if (groupVecs.Contains(newVal))
                        {
                            pointsAtGroup |= dir;
                        }
                    }

                    if (pointsAtGroup != MapOrdinalDirections.None)
                    {
                        outlineGroup.Add(new Vec2WithDir(row, col, pointsAtGroup));
                    }
                }

                outlineGroups.Add(outlineGroup.ToArray());
            }

            return new Tuple<Vec2WithDir[][], Vec2WithDir[][]>(rawGroups, outlineGroups.ToArray());
        }

        /// <summary>
        /// Flags grid tiles that lie under objects tagged "Obstacle". It works on the grid in place
        /// and never clears obstacle flags that are already set.
        /// </summary>
        public static void MarkObstacles(this Tile[,] tileGrid, GameObject parentObject = null)
        {
            if (tileGrid == null)
            {
                return;
            }

            var columnCount = tileGrid.GetLength(1);
            var rowCount = tileGrid.GetLength(0);

            // FindGameObjectsWithTag searches the active scene for tagged objects, and only tiles
            // inside the grid are affected.
            var tagged = GameObject.FindGameObjectsWithTag("Obstacle");

            var parentOffset = Vector3.zero;
            if (parentObject != null) parentOffset = parentObject.transform.position;

            foreach (var obstacle in tagged)
            {
                // The x position relative to the parent is floored to a column. For example, x=2.7
                // with the parent at x=0 gives column 2.
                var x = Mathf.FloorToInt(obstacle.transform.position.x - parentOffset.x);
                // The y offset from the parent is negated as a whole. For
                // example, an obstacle at y=-3.5 with parent y=0 lands on row 3.
                var y = Mathf.FloorToInt(-obstacle.transform.position.y + parentOffset.y);

                // Obstacles that land outside the grid or on an empty cell are skipped instead of
                // raising an error.
                if (x < 0 || x >= columnCount || y < 0 || y >= rowCount)
                {
                    continue;
                }
                if (tileGrid[y, x] == null)
                {
                    continue;
                }
                tileGrid[y, x].obstacle = true;
            }
        }
    }
}
