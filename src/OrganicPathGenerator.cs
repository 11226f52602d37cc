/*
 * Lays winding paths onto the floor of a TileGrid, taking each path's look and limits from one of
 * a TileSet's weighted PathTileSets. GenerateOrganicPaths scans every cell in row-major order and
 * seeds a 2x2 block of path wherever the cell and its surroundings pass a series of placement
 * checks. It then hands the block to CarveNewPath, which grows it recursively by adding pairs of
 * tiles that each close a 2x2 square with path already laid. Tiles are marked on the grid as they
 * are carved, so later seeds and growth steps see earlier paths there. Paths that end below their
 * set's minimum size are reverted, and the kept ones go to SetFloorTypes only after every seed has
 * been tried.
 */
using Chaos;
using Chaos.ArrayExtensions;
using Chaos.EnumExtensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OrganicPathGenerator
{
    /// <summary>
    /// Maps each direction to a (row delta, col delta) offset held in Vector2.x and y. North is row
    /// - 1 and West is col - 1, so rows grow southward and columns grow eastward.
    /// </summary>
    public static Dictionary<MapOrdinalDirections, Vector2> dirToOffset;
    /// <summary>
    /// The eight neighbour directions without None, used to walk the flag sets returned by
    /// CheckAdjacentTiles one direction at a time and to count how many are set.
    /// </summary>
    public static MapOrdinalDirections[] allOrdinalDirs = new MapOrdinalDirections[] { MapOrdinalDirections.North, MapOrdinalDirections.NorthWest, MapOrdinalDirections.NorthEast, MapOrdinalDirections.West, MapOrdinalDirections.East, MapOrdinalDirections.South, MapOrdinalDirections.SouthWest, MapOrdinalDirections.SouthEast };
    /// <summary>
    /// Created on the first GenerateOrganicPaths call and emptied at the start of each later one;
    /// because it is static, every caller shares it.
    /// </summary>
    public static List<Vector2> visitedNodes;
    public static int floorTileID = 808;
    public static int overlayTileID = 993;


    /// <summary>
    /// Runs once before the class is first used, so dirToOffset is filled before CarveNewPath looks
    /// up any offset; None maps to (0, 0).
    /// </summary>
    static OrganicPathGenerator()
    {
        Dictionary<MapOrdinalDirections, Vector2> tempDirToOffset = new Dictionary<MapOrdinalDirections, Vector2>();
        tempDirToOffset.Add(MapOrdinalDirections.None, new Vector2(0, 0));
        tempDirToOffset.Add(MapOrdinalDirections.North, new Vector2(-1, 0));
        tempDirToOffset.Add(MapOrdinalDirections.NorthWest, new Vector2(-1, -1));
        tempDirToOffset.Add(MapOrdinalDirections.NorthEast, new Vector2(-1, 1));
        tempDirToOffset.Add(MapOrdinalDirections.West, new Vector2(0, -1));
        tempDirToOffset.Add(MapOrdinalDirections.East, new Vector2(0, 1));
        tempDirToOffset.Add(MapOrdinalDirections.South, new Vector2(1, 0));
        tempDirToOffset.Add(MapOrdinalDirections.SouthWest, new Vector2(1, -1));
        tempDirToOffset.Add(MapOrdinalDirections.SouthEast, new Vector2(1, 1));

        OrganicPathGenerator.dirToOffset = tempDirToOffset;
    }

    /// <summary>
    /// Seeds and grows paths across the whole grid, then settles floor types. curPath holds the
    /// tiles of the path being grown and is reused for every seed. completePaths keeps a copy of
    /// each path that met its minimum size; those copies feed both the spacing test for later seeds
    /// and the final SetFloorTypes pass.
    /// </summary>
    public static void GenerateOrganicPaths(TileGrid tileGrid, TileSet tileSet)
    {
        List<Vector2> curPath = new List<Vector2>();
        List<Vector2[]> completePaths = new List<Vector2[]>();

        // With no path tile sets there is nothing to choose from, so the grid is left untouched
        // and SetFloorTypes is not run either.
        if (tileSet.pathTileSets == null || tileSet.pathTileSets.Keys.Count == 0)
        {
            // Ok no paths
            return;
        }

        // Every PathTileSet goes into one randomizer, and a fresh set is drawn for each candidate
        // seed below, so nearby seeds can use different sets.
        WeightedRandomizer pathDecider = new WeightedRandomizer();
        foreach (PathTileSet pathTileSet in tileSet.pathTileSets.Values)
        {
            pathDecider.Add(pathTileSet);
        }

        if (visitedNodes == null)
        {
            visitedNodes = new List<Vector2>();
        }
        else
        {
            visitedNodes.Clear();
        }

        int height = tileGrid.RowCount;
        int width = tileGrid.ColCount;

        // Each cell is tried once as the top-left corner of a 2x2 seed. Cells already turned into
        // path by an earlier seed or by growth are skipped by the path check below.
        for (int r = 0; r < height; r++)
        {
            for (int c = 0; c < width; c++)
            {
                // Start path
                Tile tile = tileGrid[r, c];
                if (tile == null)
                {
                    continue;
                }

                // A seed cell must be plain floor that is not yet path, is not an obstacle, has no
                // pit override and carries none of the three floor doodad layers.
                if (tile.terrain != Tile.TerrainType.Floor || tile.path != Tile.FloorType.None || tile.obstacle || tile.pitOverrideType != Tile.FloorType.None)
                {
                    continue;
                }
                if (tile.layers["FloorDoodad"].hasDoodad || tile.layers["FloorDoodad2"].hasDoodad || tile.layers["FloorDoodad3"].hasDoodad)
                {
                    continue;
                }

                // We randomly decide what path set to place, all are weighted so nice things are more common
                PathTileSet curPathTileSet = (PathTileSet)pathDecider.weightedItems[pathDecider.GetRandomGroupID()];

                // Random.value lies in [0, 1], so a newPathSpawnChance of 0.05 lets about 5% of
                // the remaining cells go on as seeds, and a value of 1 lets every one through.
                if (UnityEngine.Random.value > curPathTileSet.newPathSpawnChance)
                {
                    continue;
                }

                bool tooCloseToOther = false;
                // Measures the Euclidean distance from this cell to every tile of every kept path.
                // With minPathDist 5, a kept tile at (3, 4) blocks a seed at (5, 6), about 2.8
                // away, but not one at (6, 8), exactly 5 away. Reverted paths are not in
                // completePaths and never block a seed.
                if (curPathTileSet.minPathDist > 0)
                {
                    for (int i = 0; i < completePaths.Count; i++)
                    {
                        for (int j = 0; j < completePaths[i].Length; j++)
                        {
                            if (Vector2.Distance(new Vector2(r, c), completePaths[i][j]) < curPathTileSet.minPathDist)
                            {
                                tooCloseToOther = true;
                                break;
                            }
                        }
                        if (tooCloseToOther)
                        {
                            // We broke early so just deselect this seed and dont calc a path
                            break;
                        }
                    }
                    if (tooCloseToOther)
                    {
                        continue;
                    }
                }

                //Test before start path, all 2x2 need to be this close together
                bool cantStart = false;
                // Each of the four block cells (r, c), (r, c+1), (r+1, c) and (r+1, c+1) must pass
                // every test below. The first failure sets cantStart, and both loops stop.
                for (int seedR = 0; seedR < 2; seedR++)
                {
                    if (cantStart)
                    {
                        break;
                    }
                    for (int seedC = 0; seedC < 2; seedC++)
                    {
                        Tile curExpanderTile = tileGrid[r + seedR, c + seedC];
                        if (curExpanderTile.obstacle || curExpanderTile.pitOverrideType != Tile.FloorType.None || curExpanderTile.path != Tile.FloorType.None)
                        {
                            cantStart = true;
                            break;
                        }
                        if (curExpanderTile.layers["FloorDoodad"].hasDoodad || curExpanderTile.layers["FloorDoodad2"].hasDoodad || curExpanderTile.layers["FloorDoodad3"].hasDoodad)
                        {
                            cantStart = true;
                            break;
                        }
                        // No neighbour of a block cell may carry a floor doodad or a pit override,
                        // which keeps the seed one tile clear of them.
                        MapOrdinalDirections adjToReplacedDoodad = TileSet.CheckAdjacentTiles(r + seedR, c + seedC, tileGrid, t => t.layers["FloorDoodad"].hasDoodad || t.layers["FloorDoodad2"].hasDoodad || t.layers["FloorDoodad3"].hasDoodad || t.pitOverrideType != Tile.FloorType.None);
                        if (adjToReplacedDoodad != MapOrdinalDirections.None)
                        {
                            cantStart = true;
                            break;
                        }

                        // Flags the neighbours that are path of any set; the corner tests below
                        // read them. A neighbour from another set rejects the seed on the next
                        // check, so any flag still set at the corner tests comes from the current
                        // set.
                        MapOrdinalDirections adjToAnotherPath = TileSet.CheckAdjacentTiles(r + seedR, c + seedC, tileGrid, t => t.path != Tile.FloorType.None);

                        MapOrdinalDirections adjToOtherPathSet = TileSet.CheckAdjacentTiles(r + seedR, c + seedC, tileGrid, t => t.path != Tile.FloorType.None && t.pathTileSetID != curPathTileSet.name);
                        if (adjToOtherPathSet != MapOrdinalDirections.None)
                        {
                            // Conflict these cannot overlap
                            cantStart = true;
                            break;
                        }

                        // Have to check for pits since before doodads and other stuff check tiles might already have 4 floor tiles and not know about the pit below
                        MapOrdinalDirections pitMeSomeDirs = TileSet.CheckAdjacentTiles(r + seedR, c + seedC, tileGrid, t => !t.obstacle && t.terrain != Tile.TerrainType.Pit && t.pitOverrideType == Tile.FloorType.None);
                        // Every neighbour must be free of obstacles, not pit terrain and without a
                        // pit override; the predicate has to hold in all directions for the flags
                        // to equal Everything.
                        if (pitMeSomeDirs != MapOrdinalDirections.Everything)
                        {
                            // Conflict
                            cantStart = true;
                            break;
                        }

                        // Each of the four cells must also pass AdjTileTest.NoPitSurround2, not
                        // just the seed cell.
                        if (!AdjTileTest.NoPitSurround2.Test(tileGrid, r + seedR, c + seedC))
                        {
                            cantStart = true;
                            break;
                        }

                        // Corner consistency
                        if (seedR == 0 && seedC == 0)
                        {
                            // 00, needs to match
                            if (adjToAnotherPath.HasFlag(MapOrdinalDirections.North) ^ adjToAnotherPath.HasFlag(MapOrdinalDirections.NorthEast) || adjToAnotherPath.HasFlag(MapOrdinalDirections.West) ^ adjToAnotherPath.HasFlag(MapOrdinalDirections.SouthWest))
                            {
                                // For the top-left cell, North and NorthEast are the two cells
                                // above the block, and West and SouthWest are the two cells left
                                // of it. Each pair must be both path or both not, so a path at
                                // (r-1, c) with none at (r-1, c+1) rejects the seed.
                                cantStart = true;
                                break;
                            }
                        }
                        // For the bottom-right cell, South and SouthWest are the two cells below
                        // the block, and East and NorthEast are the two cells right of it, under
                        // the same both-or-neither rule; the other two block cells skip this test.
                        if (seedR == 1 && seedC == 1)
                        {
                            // 11, needs to match
                            if (adjToAnotherPath.HasFlag(MapOrdinalDirections.South) ^ adjToAnotherPath.HasFlag(MapOrdinalDirections.SouthWest) || adjToAnotherPath.HasFlag(MapOrdinalDirections.East) ^ adjToAnotherPath.HasFlag(MapOrdinalDirections.NorthEast))
                            {
                                cantStart = true;
                                break;
                            }
                        }
                    }
                }

                if (cantStart)
                {
                    continue;
                }

                // curPath still holds the previous seed's tiles, which were already copied or
                // reverted, so it is emptied before this block is recorded.
                curPath.Clear();
                // We are free to start path
                for (int seedR = 0; seedR < 2; seedR++)
                {
                    for (int seedC = 0; seedC < 2; seedC++)
                    {
                        // All four cells become Center path of the chosen set; their final floor
                        // type is set only by SetFloorTypes at the end. The set name stored in
                        // pathTileSetID is what the other-set checks compare against.
                        Tile expanderTile = tileGrid[r + seedR, c + seedC];
                        // Path weighting
                        expanderTile.path = Tile.FloorType.Center;
                        expanderTile.terrainMaterial = curPathTileSet.terrainMaterial;
                        expanderTile.pathTileSetID = curPathTileSet.name;

                        curPath.Add(new Vector2(r + seedR, c + seedC));
                    }
                }

                Vector2 seedLocation = new Vector2(r, c);
                // Growth starts from the top-left cell, with seedLocation as the origin for
                // maxDistFromSeed. CarveNewPath adds each tile it carves to curPath, so afterwards
                // curPath.Count is the full path size, starting from 4.
                CarveNewPath(tileGrid, r, c, curPath, curPathTileSet, seedLocation);

                // A minTileCount of 0 keeps every path. ToArray stores a separate copy, so
                // clearing curPath for the next seed does not touch kept paths.
                if (curPathTileSet.minTileCount == 0 || curPath.Count >= curPathTileSet.minTileCount)
                {
                    completePaths.Add(curPath.ToArray());
                }
                else
                {
                    // delete the path
                    for (int index = 0; index < curPath.Count; index++)
                    {
                        // The path is too short, so every tile of it, seed block included, goes
                        // back to no path, Stone material and an empty set ID, and later seeds may
                        // use those cells again.
                        int curPathrow = (int)curPath[index].x;
                        int curPathCol = (int)curPath[index].y;
                        tileGrid[curPathrow, curPathCol].path = Tile.FloorType.None;
                        tileGrid[curPathrow, curPathCol].terrainMaterial = Tile.TerrainMaterial.Stone;
                        tileGrid[curPathrow, curPathCol].pathTileSetID = string.Empty;
                    }
                }
            }
        }


        // Runs after every seed, so each tile's floor type sees all paths next to it, including
        // ones laid later in the scan.
        SetFloorTypes(tileGrid, tileSet, completePaths);
    }

    /// <summary>
    /// Tries to grow the path at (row, col) by one pair of tiles and, when it succeeds, calls
    /// itself on all eight neighbours of (row, col). The cell must already be path, so calls
    /// landing on unpaved cells return at once. Every call that recurses has first carved two cells
    /// that were not path, which bounds the recursion together with maxTileCount and
    /// maxDistFromSeed. pathTileList gathers each carved tile for the caller.
    /// </summary>
    public static void CarveNewPath(TileGrid tileGrid, int row, int col, List<Vector2> pathTileList, PathTileSet curPathTileSet, Vector2 seedLocation)
    {
        // Each carve adds two tiles, so the count can pass the cap by one. With maxTileCount 9, a
        // path from a 4-tile seed grows 4, 6, 8, 10 and then stops.
        if (pathTileList.Count >= curPathTileSet.maxTileCount)
        {
            return;
        }
        if (tileGrid[row, col] == null)
        {
            return;
        }
        Tile expanderTile = tileGrid[row, col];
        if (expanderTile.terrain != Tile.TerrainType.Floor)
        {
            return;
        }
        // Growth only continues from cells that are already path, which keeps the recursion on the
        // path's own edge.
        if (expanderTile.path == Tile.FloorType.None)
        {
            return;
        }
        if (expanderTile.obstacle)
        {
            return;
        }
        if (expanderTile.pitOverrideType != Tile.FloorType.None)
        {
            return;
        }
        if (expanderTile.layers["FloorDoodad"].hasDoodad || expanderTile.layers["FloorDoodad2"].hasDoodad || expanderTile.layers["FloorDoodad3"].hasDoodad)
        {
            return;
        }

        // Here only doodads in the neighbourhood stop growth outright; neighbouring pit overrides
        // just remove directions from allowedDirs.
        MapOrdinalDirections adjToReplacedDoodad = TileSet.CheckAdjacentTiles(row, col, tileGrid, t => t.layers["FloorDoodad"].hasDoodad || t.layers["FloorDoodad2"].hasDoodad || t.layers["FloorDoodad3"].hasDoodad);
        if (adjToReplacedDoodad != MapOrdinalDirections.None)
        {
            return;
        }
        // All eight neighbours must be floor terrain, so growth never starts from a cell on the
        // floor's border.
        MapOrdinalDirections adjFloorTiles = TileSet.GetAdjacentTerrainDirs(row, col, tileGrid, Tile.TerrainType.Floor);
        if (adjFloorTiles != MapOrdinalDirections.Everything)
        {
            return;
        }
        // Measures the Euclidean distance to the seed's top-left cell. With maxDistFromSeed 6, a
        // cell at (r+3, c+4) is 5 away and may grow, while one at (r+6, c) may not.
        if (Vector2.Distance(new Vector2(row, col), seedLocation) >= curPathTileSet.maxDistFromSeed)
        {
            return;
        }

        MapOrdinalDirections allowedDirs = MapOrdinalDirections.Everything;
        // Cannot be next to same path as curent, other paths is fine and encouraged
        MapOrdinalDirections adjPaths = TileSet.CheckAdjacentTiles(row, col, tileGrid, t => t.path != Tile.FloorType.None);
        // A direction stays allowed only if that neighbour is not yet path, is not an obstacle and
        // has no pit override.
        allowedDirs &= ~adjPaths;

        MapOrdinalDirections adjObstacles = TileSet.CheckAdjacentTiles(row, col, tileGrid, t => t.obstacle);
        allowedDirs &= ~adjObstacles;

        MapOrdinalDirections adjPits = TileSet.CheckAdjacentTiles(row, col, tileGrid, t => t.pitOverrideType != Tile.FloorType.None);
        allowedDirs &= ~adjPits;

        // Cannot be next to other paths tiles that arent part of this tile set. Is there a better way here?
        foreach (MapOrdinalDirections dir in allOrdinalDirs)
        {
            // Every remaining neighbour must itself have floor on all eight sides and pass
            // NoPitSurround2, so a newly carved tile already meets the all-floor condition that
            // its own growth step checks.
            if (allowedDirs.HasFlag(dir))
            {
                int curRow = (int)(row + OrganicPathGenerator.dirToOffset[dir].x);
                int curCol = (int)(col + OrganicPathGenerator.dirToOffset[dir].y);

                adjFloorTiles = TileSet.GetAdjacentTerrainDirs(curRow, curCol, tileGrid, Tile.TerrainType.Floor);
                if (adjFloorTiles != MapOrdinalDirections.Everything)
                {
                    allowedDirs &= ~dir;
                }
                else if (!AdjTileTest.NoPitSurround2.Test(tileGrid, curRow, curCol))
                {
                    allowedDirs &= ~dir;
                }
            }
        }

        // Look for the 4 possible paths this can take, 4 cardinal directions combined with its floor leg then test both ends to see if its valid
        List<Tuple<MapOrdinalDirections, MapOrdinalDirections>> paths = new List<Tuple<MapOrdinalDirections, MapOrdinalDirections>>();

        // Add all L shaped paths
        if (allowedDirs.HasFlag(MapOrdinalDirections.North))
        {
            // Candidate pairs are a free cardinal neighbour plus a free diagonal beside it. That
            // gives up to eight pairs: N with NW or NE, S with SW or SE, E with NE or SE, and W
            // with NW or SW.
            if (allowedDirs.HasFlag(MapOrdinalDirections.NorthWest))
            {
                paths.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.North, MapOrdinalDirections.NorthWest));
            }
            if (allowedDirs.HasFlag(MapOrdinalDirections.NorthEast))
            {
                paths.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.North, MapOrdinalDirections.NorthEast));
            }
        }
        if (allowedDirs.HasFlag(MapOrdinalDirections.South))
        {
            if (allowedDirs.HasFlag(MapOrdinalDirections.SouthWest))
            {
                paths.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.South, MapOrdinalDirections.SouthWest));
            }
            if (allowedDirs.HasFlag(MapOrdinalDirections.SouthEast))
            {
                paths.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.South, MapOrdinalDirections.SouthEast));
            }
        }
        if (allowedDirs.HasFlag(MapOrdinalDirections.East))
        {
            if (allowedDirs.HasFlag(MapOrdinalDirections.NorthEast))
            {
                paths.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.East, MapOrdinalDirections.NorthEast));
            }
            if (allowedDirs.HasFlag(MapOrdinalDirections.SouthEast))
            {
                paths.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.East, MapOrdinalDirections.SouthEast));
            }
        }
        if (allowedDirs.HasFlag(MapOrdinalDirections.West))
        {
            if (allowedDirs.HasFlag(MapOrdinalDirections.NorthWest))
            {
                paths.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.West, MapOrdinalDirections.NorthWest));
            }
            if (allowedDirs.HasFlag(MapOrdinalDirections.SouthWest))
            {
                paths.Add(new Tuple<MapOrdinalDirections, MapOrdinalDirections>(MapOrdinalDirections.West, MapOrdinalDirections.SouthWest));
            }
        }

        // Test to see if the L shaped path pokes into occupied floor tiles
        List<Tuple<MapOrdinalDirections, MapOrdinalDirections>> removePath = new List<Tuple<MapOrdinalDirections, MapOrdinalDirections>>();
        // A pair is kept only if the cardinal neighbour on the far side of its diagonal is already
        // path, so the pair closes a 2x2 square. Example: from the seed's top-left cell (r, c),
        // with E, S and SE already path, N+NE survives because East is path, N+NW is dropped
        // because West is not, and W+SW survives because South is path. Carving N+NE lays (r-1, c)
        // and (r-1, c+1).
        foreach (Tuple<MapOrdinalDirections, MapOrdinalDirections> curPath in paths)
        {
            if (curPath.First == MapOrdinalDirections.North || curPath.First == MapOrdinalDirections.South)
            {
                if ((curPath.Second == MapOrdinalDirections.NorthEast || curPath.Second == MapOrdinalDirections.SouthEast) && !adjPaths.HasFlag(MapOrdinalDirections.East) || (curPath.Second == MapOrdinalDirections.NorthWest || curPath.Second == MapOrdinalDirections.SouthWest) && !adjPaths.HasFlag(MapOrdinalDirections.West))
                {
                    removePath.Add(curPath);
                }
            }
            else if (curPath.First == MapOrdinalDirections.East || curPath.First == MapOrdinalDirections.West)
            {
                if ((curPath.Second == MapOrdinalDirections.NorthEast || curPath.Second == MapOrdinalDirections.NorthWest) && !adjPaths.HasFlag(MapOrdinalDirections.North) || (curPath.Second == MapOrdinalDirections.SouthEast || curPath.Second == MapOrdinalDirections.SouthWest) && !adjPaths.HasFlag(MapOrdinalDirections.South))
                {
                    removePath.Add(curPath);
                }
            }
        }

        foreach (Tuple<MapOrdinalDirections, MapOrdinalDirections> rpath in removePath)
        {
            paths.Remove(rpath);
        }

        // With no legal pair this cell adds nothing and does not recurse.
        if (paths.Count == 0)
        {
            return;
        }

        // Now pick a random path
        Tuple<MapOrdinalDirections, MapOrdinalDirections> chosenPath = paths.ToArray().GetRandomValue<Tuple<MapOrdinalDirections, MapOrdinalDirections>>();

        // Finds the cell of the cardinal leg (row1, col1) and of the diagonal leg (row2, col2) by
        // adding the dirToOffset deltas to (row, col).
        int row1 = (int)(row + OrganicPathGenerator.dirToOffset[chosenPath.First].x);
        int col1 = (int)(col + OrganicPathGenerator.dirToOffset[chosenPath.First].y);
        int row2 = (int)(row + OrganicPathGenerator.dirToOffset[chosenPath.Second].x);
        int col2 = (int)(col + OrganicPathGenerator.dirToOffset[chosenPath.Second].y);

        // Check if it would makes the path wrap too much and block off the entire tileset and be useless
        MapOrdinalDirections firstAdjPaths = TileSet.CheckAdjacentTiles(row1, col1, tileGrid, t => t.path != Tile.FloorType.None);
        MapOrdinalDirections secondAdjPaths = TileSet.CheckAdjacentTiles(row2, col2, tileGrid, t => t.path != Tile.FloorType.None);
        // Counts the path cells around each new cell and sums the two counts, giving 0 to 16. The
        // new cells are not path yet, so they do not count each other. In the N+NE example each
        // new cell touches (r, c) and (r, c+1), giving at least 4.
        int blockcount = 0;
        foreach (MapOrdinalDirections dir in allOrdinalDirs)
        {
            if (firstAdjPaths.HasFlag(dir))
            {
                blockcount++;
            }
        }
        foreach (MapOrdinalDirections dir in allOrdinalDirs)
        {
            if (secondAdjPaths.HasFlag(dir))
            {
                blockcount++;
            }
        }
        // These tiles are fetched now but written only if every check below passes.
        Tile[] curTiles = new Tile[] { tileGrid[row1, col1], tileGrid[row2, col2] };

        // Cannot be next to same path as curent, other paths is fine and encouraged
        MapOrdinalDirections adjPaths1 = TileSet.CheckAdjacentTiles(row1, col1, tileGrid, t => t.path != Tile.FloorType.None && t.pathTileSetID != curPathTileSet.name);
        // Neither new cell may touch path from another set, the same rule the seed block follows.
        if (adjPaths1 != MapOrdinalDirections.None)
        {
            // No unforseen conflicts
            return;
        }
        MapOrdinalDirections adjPaths2 = TileSet.CheckAdjacentTiles(row2, col2, tileGrid, t => t.path != Tile.FloorType.None && t.pathTileSetID != curPathTileSet.name);
        if (adjPaths2 != MapOrdinalDirections.None)
        {
            // No unforseen conflicts
            return;
        }

        // Corner checks, if the corner is a turn make sure its a turn that is consistent
        if (chosenPath.First == MapOrdinalDirections.North)
        {
            // Test a North haired corner with the other is also a north haired corner. The tiles face the same direction when playing the snake game
            if (firstAdjPaths.HasFlag(MapOrdinalDirections.North) ^ secondAdjPaths.HasFlag(MapOrdinalDirections.North))
            {
                // The two cells on the far side of the pair must be both path or both not; for
                // N+NE these are (r-2, c) and (r-2, c+1).
                return;
            }

            // test1 is the pair's western cell and test2 its eastern one; for N+NW the diagonal
            // lies to the west, so the two are swapped.
            MapOrdinalDirections test1 = firstAdjPaths;
            MapOrdinalDirections test2 = secondAdjPaths;
            if (col2 < col1)
            {
                test1 = secondAdjPaths;
                test2 = firstAdjPaths;
            }

            // WNW and ESE
            if (test1.HasFlag(MapOrdinalDirections.West) && !test1.HasFlag(MapOrdinalDirections.SouthWest) || test2.HasFlag(MapOrdinalDirections.East) && !test2.HasFlag(MapOrdinalDirections.SouthEast))
            {
                // Rejects the pair when a path beside the western cell has no path at its
                // SouthWest, or a path beside the eastern cell has none at its SouthEast; the side
                // path must run on toward the row the pair grows from.
                return;
            }
        }
        else if (chosenPath.First == MapOrdinalDirections.South)
        {
            // Test a South haired corner with the other is also a south haired corner. The tiles face the same direction when playing the snake game
            if (firstAdjPaths.HasFlag(MapOrdinalDirections.South) ^ secondAdjPaths.HasFlag(MapOrdinalDirections.South))
            {
                // This mirrors the North case: the cells below the pair must agree, and a path
                // beside either cell must continue at its NorthWest or NorthEast.
                return;
            }

            MapOrdinalDirections test1 = firstAdjPaths;
            MapOrdinalDirections test2 = secondAdjPaths;
            if (col2 < col1)
            {
                test1 = secondAdjPaths;
                test2 = firstAdjPaths;
            }

            // WSW and ENE
            if (test1.HasFlag(MapOrdinalDirections.West) && !test1.HasFlag(MapOrdinalDirections.NorthWest) || test2.HasFlag(MapOrdinalDirections.East) && !test2.HasFlag(MapOrdinalDirections.NorthEast))
            {
                return;
            }
        }
        else if (chosenPath.First == MapOrdinalDirections.East)
        {
            // Test a East haired corner with the other is also a east haired corner. The tiles face the same direction when playing the snake game
            if (firstAdjPaths.HasFlag(MapOrdinalDirections.East) ^ secondAdjPaths.HasFlag(MapOrdinalDirections.East))
            {
                return;
            }

            MapOrdinalDirections test1 = firstAdjPaths;
            MapOrdinalDirections test2 = secondAdjPaths;
            // For East and West pairs the two cells are stacked, so test1 becomes the northern
            // cell and test2 the southern one.
            if (row2 < row1)
            {
                test1 = secondAdjPaths;
                test2 = firstAdjPaths;
            }

            // WNW and ESE
            if (test1.HasFlag(MapOrdinalDirections.North) && !test1.HasFlag(MapOrdinalDirections.NorthWest) || test2.HasFlag(MapOrdinalDirections.South) && !test2.HasFlag(MapOrdinalDirections.SouthWest))
            {
                // Rejects the pair when a path above the northern cell has none at its NorthWest,
                // or a path below the southern cell has none at its SouthWest, the column the pair
                // grows from.
                return;
            }
        }
        else if (chosenPath.First == MapOrdinalDirections.West)
        {
            // Test a West haired corner with the other is also a west haired corner. The tiles face the same direction when playing the snake game
            if (firstAdjPaths.HasFlag(MapOrdinalDirections.West) ^ secondAdjPaths.HasFlag(MapOrdinalDirections.West))
            {
                // This mirrors the East case, checking NorthEast and SouthEast, which face the
                // column the pair grows from.
                return;
            }

            MapOrdinalDirections test1 = firstAdjPaths;
            MapOrdinalDirections test2 = secondAdjPaths;
            if (row2 < row1)
            {
                test1 = secondAdjPaths;
                test2 = firstAdjPaths;
            }

            // WNW and ESE
            if (test1.HasFlag(MapOrdinalDirections.North) && !test1.HasFlag(MapOrdinalDirections.NorthEast) || test2.HasFlag(MapOrdinalDirections.South) && !test2.HasFlag(MapOrdinalDirections.SouthEast))
            {
                return;
            }
        }


        // Lastly decide to make random path about 20%
        // And havea a little more more unlikely of a block of 4 and more so on to limit proliferation into cavernous space
        // have to use random.value < someval, because we cant be trusting vslaues
        float failChance = 1;
        // blockcount sets the chance of skipping this carve. Counts 0 and 1 give 1; 4 to 6 give
        // 0.1; 7 gives 0.3; 8 gives 0.4; and 2, 3 or 9 and above fall to 0.2. The N+NE example
        // with exactly 4 skips about one time in ten.
        switch (blockcount)
        {
            case 0:
                failChance = 1f;
                break;
            case 1:
                failChance = 1f;
                break;
            case 4:
                failChance = 0.1f;
                break;
            case 5:
                failChance = 0.1f;
                break;
            case 6:
                failChance = 0.1f;
                break;
            case 7:
                failChance = 0.3f;
                break;
            case 8:
                failChance = 0.4f;
                break;
            default:
                failChance = 0.2f;
                break;
        }
        // Random.value is in [0, 1], so a failChance of 1 skips unless it returns exactly 1.
        if (UnityEngine.Random.value < failChance)
        {
            return;
        }

        // Carve Path
        foreach (Tile curTile in curTiles)
        {
            // The new tiles get the same marking as the seed block and stay Center until
            // SetFloorTypes runs.
            curTile.path = Tile.FloorType.Center;
            curTile.terrainMaterial = curPathTileSet.terrainMaterial;
            curTile.pathTileSetID = curPathTileSet.name;
        }
        // The positions are appended after the marking, so the caller's count, used for
        // maxTileCount and minTileCount, includes them.
        pathTileList.Add(new Vector2(row1, col1));
        pathTileList.Add(new Vector2(row2, col2));

        // Spawn the neighbors
        CarveNewPath(tileGrid, row - 1, col - 1, pathTileList, curPathTileSet, seedLocation);
        // Together with the call above, these try all eight neighbours of (row, col), including
        // the two cells just carved, which now pass the path check and may grow the path further.
        // pathTileList is shared, so the cap applies across the whole recursion.
        CarveNewPath(tileGrid, row - 1, col, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row - 1, col + 1, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row, col - 1, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row, col + 1, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row + 1, col - 1, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row + 1, col, pathTileList, curPathTileSet, seedLocation);
        CarveNewPath(tileGrid, row + 1, col + 1, pathTileList, curPathTileSet, seedLocation);
    }

    /// <summary>
    /// Gives each tile of every kept path its final floor type in place of the placeholder Center;
    /// reverted paths are absent from paths.
    /// </summary>
    public static void SetFloorTypes(TileGrid tileGrid, TileSet tileSet, List<Vector2[]> paths)
    {
        for (int i = 0; i < paths.Count; i++)
        {
            Vector2[] path = paths[i];
            for (int j = 0; j < path.Length; j++)
            {
                int row = (int)path[j].x;
                int col = (int)path[j].y;
                // TileSet.GetFloorType decides the type, and its predicate counts any path tile as
                // a match, whether from this path or another.
                tileGrid[row, col].path = TileSet.GetFloorType(tileGrid, row, col, t => t.path != Tile.FloorType.None);
            }
        }
    }
}
