/*
 * Describes rectangular decorations on a TileGrid and places them, with a MonoBehaviour that
 * applies a named decoration at its own position. CanPlace checks bounds, the spawn cap and size.
 * It then tests each footprint cell, laid out by direction, against spacing rules and
 * placementTests. For sizes that can vary, it picks one of the sizes that passed. It leaves
 * curWidth, curHeight and curGridDecoGroup set, and Place reads them, so CanPlace must run first.
 * Place records the origin and each cell in per-instance lists and in static per-group lists. It
 * applies the chosen decorators and auto tilers and can spawn prefabs and auxiliary decorations.
 * DecorationApplier looks its decoration up in a lazily built static registry, turns its transform
 * into a grid row and column, and places it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Chaos;
using Chaos.ListExtensions;
using Chaos.ArrayExtensions;

//decorations are applied either by being on spawnable tiles (such as room wall tiles where the floor can be spawned next to it)
//or by objects spawned when there are enough available spaces (such as a pillar)
//the first set of decos are the former, the latter set we can call decoSpawnables

public class Decoration
{
    /// <summary>
    /// Collects the types that reached SetValidGridDecoGroup with no grid groups to choose from,
    /// each type at most once.
    /// </summary>
    public static List<System.Type> randomList;
    public bool spawnPrefab = false;
    public bool spawnPrefabOnEveryTile = false; //if false spawn prefab in the top-left corner, if true spawn prefab for each object

    /// <summary>
    /// Filled by the virtual InitAuxDecos on first read of AuxDecos; the base class leaves it null,
    /// so no aux decos spawn.
    /// </summary>
    protected AuxDeco[] auxDecos;
    protected bool auxDecosInitialized = false;
    protected bool shuffleAuxDecos = false;

    public int curWidth; //used when we have decos with indeterminate sizes (such as lightning floor grates that can be horizontal or vert)
                         //since no TileGridTest will mark off origin tiles as used by this deco would for a fixed sized deco, we set this
    public int curHeight;

    public int priority = 0; //for decos that conflict with each other, we snap them to the grid by priority
                             //ie deco A has priority 1 and deco B has priority 2, all tiles are decorated by deco B (so there may be visual glitches)
    public List<IntVec2> spawnPositions; //keep track of all tiles we've placed a deco on (because some tiles are invalid if they lack a appropriate support)
    /// <summary>
    /// One entry per Place call; its count is compared with maxSpawns in CanPlace.
    /// </summary>
    public List<IntVec2> spawnOrigins;

    public float minDupeDistance = 0f; //e.g. two campfires shouldn't be too close to each other

    /// <summary>
    /// Static, so it is shared by every Decoration instance and keyed by globalSpawnGroup.
    /// Decorations of different classes with the same group name keep their distance from each
    /// other's tiles. The lists persist until ClearGlobalPositions.
    /// </summary>
    private static Dictionary<string, List<Vector2>> _globalSpawnPositions;
    /// <summary>
    /// Origin positions only; IsGlobalDistanceValid reads the per-tile dictionary, not this one.
    /// </summary>
    private static Dictionary<string, List<Vector2>> _globalSpawnOrigins;

    /// <summary>
    /// Set by the CanPlace paths and SetValidGridDecoGroup, and read by Place; null means Place
    /// only runs the auto tilers and the prefab spawn.
    /// </summary>
    public List<IGridDecorator> curGridDecoGroup; //ie DecorationGroup set containing the GridAutoTilerTests that were valid when checkValidDecos() is called for a variable dimensioned deco

    public float spawnChance = 1f;
    /// <summary>
    /// Zero or negative means no cap, since CanPlace only checks the cap when it is above zero.
    /// </summary>
    public int maxSpawns = -1; //can work alongside spawnChance (if the deco rolled fails the spawn chance check then don't count that)


    private List<Vector2> _invalidPositions;//keep track of the deepest point any invalid tile test goes (so if we get an invalid tile before then, we don't have to check those dimensions again)

    public GridDimensions dimensions;
    public bool dimensionsInitialized = false;
    public bool useMaxDimensions; //for variable sized decos that are NOT sharing data in the dimensionToGridGroups field
                                  //which is either an old deco that should still work or quick-and-dirty curGridDecorGroups
    public string globalSpawnGroup = string.Empty; //ie to mark campfires as one spawn group (and no two campfires can spawn next to each other in the same level), set this to "Campfire"
    internal GameObject prefab;
    /// <summary>
    /// Passed unchanged to each decorator's Apply in Place.
    /// </summary>
    public int prefabRowOffset = 0;
    public int prefabColOffset = 0;
    /// <summary>
    /// Added to the column when a prefab's world x is computed. DecorationApplier also uses it,
    /// with the sign shown there, when it turns its transform into a column.
    /// </summary>
    public float prefabWorldOffsetX = 0;
    public float prefabWorldOffsetY = 0;


    public GridDecoGroupManager gridDecoGroups;
    public List<TileGridTest> placementTests;
    public List<AutoTiler> autoTilers;
    /// <summary>
    /// Passed to Globals.GetDirectionalRowCol, which maps a footprint cell (row, col) to grid
    /// coordinates around the origin.
    /// </summary>
    public MapOrdinalDirections direction;


    /// <summary>
    /// With no dimensions given, min and max rows both come from newHeight and min and max cols
    /// from newWidth. new Decoration() therefore has a zero-sized fixed footprint, and
    /// InitDimensions throws for it unless grid groups exist.
    /// </summary>
    public Decoration(int newWidth = 0, int newHeight = 0, MapOrdinalDirections newDir = MapOrdinalDirections.SouthEast, GridDimensions newDimensions = null, float spawnChance = 1f)
    {
        curWidth = newWidth;
        curHeight = newHeight;
        direction = newDir;

        gridDecoGroups = new GridDecoGroupManager();
        placementTests = new List<TileGridTest>();
        autoTilers = new List<AutoTiler>();
        dimensions = newDimensions;
        this.spawnChance = spawnChance;

        if (dimensions == null)
        {
            dimensions = new GridDimensions(newHeight, newHeight, newWidth, newWidth);
        }

        spawnOrigins = new List<IntVec2>();
        spawnPositions = new List<IntVec2>();

    }

    /// <summary>
    /// Calls InitAuxDecos once, on first read, whether or not it fills the array.
    /// </summary>
    protected AuxDeco[] AuxDecos
    {
        get
        {
            if (!auxDecosInitialized)
            {
                InitAuxDecos();
                auxDecosInitialized = true;
            }

            return auxDecos;
        }
    }

    /// <summary>
    /// Created on first access, so callers never see a null dictionary.
    /// </summary>
    public static Dictionary<string, List<Vector2>> GlobalSpawnPositions
    {
        get
        {
            if (_globalSpawnPositions == null)
                _globalSpawnPositions = new Dictionary<string, List<Vector2>>();

            return _globalSpawnPositions;
        }
    }

    public static Dictionary<string, List<Vector2>> GlobalSpawnOrigins
    {
        get
        {
            if (_globalSpawnOrigins == null)
                _globalSpawnOrigins = new Dictionary<string, List<Vector2>>();

            return _globalSpawnOrigins;
        }
    }


    /// <summary>
    /// Cleared at the start of each CanPlaceVariable and consulted by SetValidGridDecoGroup to
    /// filter sizes.
    /// </summary>
    protected List<Vector2> InvalidPositions
    {
        get
        {
            if (_invalidPositions == null)
                _invalidPositions = new List<Vector2>();

            return _invalidPositions;
        }
    }

    /// <summary>
    /// RowCount and ColCount are aliases for curHeight and curWidth; Place iterates the footprint
    /// through them.
    /// </summary>
    public int RowCount
    {
        get
        {
            return curHeight;
        }

        set
        {
            curHeight = value;
        }
    }

    public int ColCount
    {
        get { return curWidth; }
        set
        {
            curWidth = value;
        }
    }

    /// <summary>
    /// Grid groups take precedence: when any exist, their combined dimensions replace the field and
    /// the result is cached. Without groups, the fixed dimensions are only validated. The flag
    /// stays false in that case, so the check repeats on every CanPlace call.
    /// </summary>
    public void InitDimensions()
    {
        if (dimensionsInitialized)
        {
            return;
        }
        else if (gridDecoGroups.groups.Count == 0)
        {
            // A zero in any bound counts as invalid. For example, dimensions of 1 row and 0 cols
            // throw rather than yield an empty footprint.
            if (dimensions == null || dimensions.MaxRows==0 || dimensions.MaxCols==0 || dimensions.MinCols == 0 || dimensions.MinRows == 0)
            {
                throw new System.ArgumentNullException("Decorator's dimensions field is invalid and no GridDecoratorGroups are present to infer decoration's size from");
            }
            
        }
        else
        {
            dimensions = gridDecoGroups.dimensions;
            dimensionsInitialized = true;
        }
    }

    /// <summary>
    /// Compares against this instance's earlier tiles only, with a strict less-than. At the default
    /// minDupeDistance of 0 it always passes. With minDupeDistance 3, an earlier tile at (5,5)
    /// rejects (5,7), which lies 2 away.
    /// </summary>
    public bool IsDistanceValid(int row, int col)
    {
        for (int i = 0; i < spawnPositions.Count; i++)
        {
            if (IntVec2.Distance( spawnPositions[i],new IntVec2(row,col)) < minDupeDistance)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Uses this decoration's minDupeDistance against every tile recorded under its group by any
    /// decoration. A group with no recorded tiles passes.
    /// </summary>
    public bool IsGlobalDistanceValid(Vector2 curPos)
    {
        if (globalSpawnGroup == string.Empty || !GlobalSpawnPositions.ContainsKey(globalSpawnGroup))
            return true;

        for (int i = 0; i < GlobalSpawnPositions[globalSpawnGroup].Count; i++)
        {
            if (Vector2.Distance(GlobalSpawnPositions[globalSpawnGroup][i], curPos) < minDupeDistance)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Chooses one grid group list at random and sets curHeight and curWidth from its first
    /// decorator. It returns false when there are no candidates, when the chosen list is empty, or
    /// when the decoration has no grid groups at all.
    /// </summary>
    public bool SetValidGridDecoGroup() //set the current dimensions for a Non-Static decoration (for something like wall indents)
    {
        if (gridDecoGroups.groups.Count > 0)
        {
            List<List<IGridDecorator>> validGridGroups = new List<List<IGridDecorator>>();
            // With nothing marked invalid, every group of every size is a candidate.
            if (InvalidPositions.Count == 0)
            {
                validGridGroups = gridDecoGroups.groups.Values.ToList();
            }
            else
            {
                // availableDimensions entries hold rows in x and cols in y. When a size is larger
                // than an invalid position in both axes, scanning of further invalid positions
                // stops for that size. Until then the size's groups are added once for each
                // invalid position scanned.
                for (int dimInd = 0; dimInd < gridDecoGroups.availableDimensions.Length; dimInd++)
                {
                    for (int invInd = 0; invInd < InvalidPositions.Count; invInd++)
                    {
                        IntVec2 curIndices = gridDecoGroups.availableDimensions[dimInd];//indices for row top and col top
                        if (curIndices.x > InvalidPositions[invInd].x)
                        {
                            if (curIndices.y > InvalidPositions[invInd].y)
                            {
                                break;
                            }
                        }

                        validGridGroups.AddRange(gridDecoGroups.dimensionToGridGroups[curIndices]);
                    }
                }
            }

            curGridDecoGroup = null;
            if (validGridGroups.Count == 0)
            {
                return false;
            }

            // curGridDecoGroup is cleared above first, so a failed choice never leaves a stale
            // group from an earlier call.
            curGridDecoGroup = validGridGroups.GetRandomValue(0);
            if (curGridDecoGroup.Count == 0)
            {
                curGridDecoGroup = null;
                return false;
            }

            curHeight = curGridDecoGroup[0].RowCount;
            curWidth = curGridDecoGroup[0].ColCount;
        }
        else
        {
            // Without grid groups there is nothing to pick a size from, so the type is only
            // recorded and logged.
            if (randomList == null)
                randomList = new List<System.Type>();

            if (!randomList.Contains(this.GetType()))
                randomList.Add(this.GetType());

            Debug.Log("WARNING:  Full random dimension decoration (" + this + ")");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Rejects a null grid, a negative origin, a missing origin tile, or a decoration that has
    /// reached maxSpawns. Equal min and max in both axes selects the fixed-size path; otherwise one
    /// of the grid groups' available sizes is tried. InitDimensions runs first and can throw.
    /// </summary>
    public virtual bool CanPlace(TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans=null, Room room=null) //check if all objects can be placed; i.e. if the object at index 0 is valid, then check index 1, then 2, etc 
    {//if a single index is invalid, return false
        if (tileGrid == null || rowOrigin < 0 || colOrigin < 0 || tileGrid[rowOrigin, colOrigin] == null)
        {
            return false;
        }
        // For example, with maxSpawns 2 and two origins already recorded, further placements are
        // refused until spawnOrigins is cleared.
        if (maxSpawns>0 && spawnOrigins.Count >= maxSpawns)
        {
            return false;
        }

        InitDimensions();


        if (dimensions.MinRows == dimensions.MaxRows && dimensions.MinCols == dimensions.MaxCols)
        {
            return CanPlaceNonVariable(tileGrid, rowOrigin, colOrigin, parentTrans, room);
        }
        else
        {
            return CanPlaceVariable(tileGrid, rowOrigin, colOrigin, parentTrans, room);
        }
    }

    

    /// <summary>
    /// Each available size is tested as a fixed footprint, and one passing size is chosen at
    /// random. For example, with sizes (1,3) and (3,1), if only (3,1) passes, curHeight becomes 3
    /// and curWidth 1. One group list is then taken from those registered for 3 rows by 1 col.
    /// </summary>
    public bool CanPlaceVariable(TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans=null, Room room=null)
    {
        InvalidPositions.Clear();
        curGridDecoGroup = null;

        List<GridDimensions> dimensionList = new List<GridDimensions>();
        GridDimensions curDimension = null;
        IntVec2 curIndices = new IntVec2(0, 0);
        for (int j = 0; j < gridDecoGroups.availableDimensions.Length; j++)
        {
            curIndices = gridDecoGroups.availableDimensions[j];
            curDimension = new GridDimensions(curIndices.x, curIndices.x, curIndices.y, curIndices.y);
            if (RunPlacementTests(curDimension, tileGrid, rowOrigin, colOrigin, parentTrans, room)) 
            {
                dimensionList.Add(curDimension);
            }
            
        }

        if (dimensionList.Count == 0)
        {
            return false;
        }

        GridDimensions rngDimensions = dimensionList.GetRandomValue(0);
        curWidth = rngDimensions.MaxCols;
        curHeight = rngDimensions.MaxRows;
        // Rebuilt as (rows, cols) so it matches the key format of availableDimensions used for
        // dimensionToGridGroups.
        curIndices = new IntVec2(curHeight, curWidth);
        curGridDecoGroup = gridDecoGroups.dimensionToGridGroups[curIndices].GetRandomValue(0);//could be multiple collections of gridDecoGroup<GridTile>, and for every index there is a grid group


        return true;
    }

    /// <summary>
    /// Checks every cell of a MaxRows by MaxCols footprint, oriented by direction. For each cell it
    /// runs the local spacing check, then the group spacing check, then every placement test. The
    /// first failure returns false. With no placement tests and a zero minDupeDistance, every
    /// footprint passes.
    /// </summary>
    public bool RunPlacementTests(GridDimensions testDimensions, TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans= null, Room room= null)
    {
        for (int row = 0; row < testDimensions.MaxRows; row++)
        {
            for (int col = 0; col < testDimensions.MaxCols; col++)
            {
                IntVec2 loc = Globals.GetDirectionalRowCol(rowOrigin, colOrigin, direction, row, col);
                int curRow = loc.x;
                int curCol = loc.y;


                if (!IsDistanceValid(curRow, curCol))
                {
                    return false;
                }

                if (globalSpawnGroup != string.Empty && !IsGlobalDistanceValid(GetGlobalPos(tileGrid, curRow, curCol, parentTrans, room)))
                {
                    return false;
                }

                for (int j = 0; j < placementTests.Count; j++)
                {
                    // Tests get the grid cell and also the cell's index and the footprint size, so
                    // they can treat edge and interior cells differently.
                    if (!placementTests[j].Test(tileGrid, curRow, curCol, row, col, testDimensions.MaxRows, testDimensions.MaxCols))
                    {
                        return false;
                    }
                }


            }
        }

        return true;
    }

    /// <summary>
    /// After the tests pass, the size comes from a random grid group's first decorator when groups
    /// exist; otherwise it comes from the fixed dimensions.
    /// </summary>
    public bool CanPlaceNonVariable(TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans=null, Room room=null)
    {
        curGridDecoGroup = null;
        if (!RunPlacementTests(dimensions, tileGrid, rowOrigin, colOrigin, parentTrans, room))
        {
            return false;
        }

        curWidth = 0;
        curHeight = 0;
        curGridDecoGroup = null;
        if (gridDecoGroups.groups.Count > 0)
        {
            curGridDecoGroup = gridDecoGroups.groups.Values.ToArray().GetRandomValue(0);
            curHeight = curGridDecoGroup[0].RowCount;
            curWidth = curGridDecoGroup[0].ColCount;
        }
        else
        {
            curWidth = dimensions.MaxCols;
            curHeight = dimensions.MaxRows;
        }

        // A zero size is only logged and the method still returns true; Place then returns without
        // placing, since it rejects a zero width or height.
        if (curWidth == 0 || curHeight == 0)
        {
            Debug.Log(this+": Invalid dimensions for non-var deco");
        }

        return true;
        

        
    }

    /// <summary>
    /// Neither CanPlace nor Place consults this, so spawn chance applies only where a caller rolls
    /// first. Any chance of 1 or more skips the random draw.
    /// </summary>
    public virtual bool Roll()
    {
        if (spawnChance >= 1f)
            return true;

        return (UnityEngine.Random.value <= spawnChance);

    }

    /// <summary>
    /// Rows grow downward in world space, so grid (row 2, col 3) becomes local (3, -2) before the
    /// frame's origin is added. Without a group or without any frame, it returns Vector2.zero.
    /// </summary>
    public Vector2 GetGlobalPos(TileGrid tileGrid, int row, int col, Transform parentTrans, Room room)
    {
        if (globalSpawnGroup == string.Empty||parentTrans==null&&room==null)
            return Vector2.zero;

        Vector2 curPos = new Vector2(col, -row);

        // The room's world origin is used whenever a room is given; with only a parent, the
        // parent's position is used instead. Reaching this point means at least one of the two is
        // non-null.
        if (room != null) 
            curPos += room.GetWorldOrigin(tileGrid);
        else
            curPos += new Vector2(parentTrans.transform.position.x, parentTrans.transform.position.y);
        

        return curPos;
    }

    /// <summary>
    /// Does nothing without a group or a frame. isOrigin chooses the origins dictionary; otherwise
    /// the per-tile dictionary is used, which spacing checks read. Each group's list is created on
    /// its first record.
    /// </summary>
    public void RecordGlobalPosition(TileGrid tileGrid, int row, int col, Transform parentTrans, Room room, bool isOrigin=false)
    {
        if (globalSpawnGroup == string.Empty || parentTrans == null && room == null)
            return;

        Vector2 curPos = GetGlobalPos( tileGrid,row, col, parentTrans, room);

        if (isOrigin)
        {
            if (!GlobalSpawnOrigins.ContainsKey(globalSpawnGroup))
            {
                GlobalSpawnOrigins[globalSpawnGroup] = new List<Vector2>();
            }

            GlobalSpawnOrigins[globalSpawnGroup].Add(curPos);
        }
        else
        {
            if (!GlobalSpawnPositions.ContainsKey(globalSpawnGroup))
            {
                GlobalSpawnPositions[globalSpawnGroup] = new List<Vector2>();
            }

            GlobalSpawnPositions[globalSpawnGroup].Add(curPos);
        }
    }

    /// <summary>
    /// Must be called for group spacing to reset, since the static lists otherwise keep growing
    /// across every placement.
    /// </summary>
    public static void ClearGlobalPositions()
    {
        GlobalSpawnPositions.Clear();
        GlobalSpawnOrigins.Clear();
    }

    /// <summary>
    /// Relies on the size and group that CanPlace left. The origin is recorded, then each footprint
    /// cell is recorded, even outside the grid. Decorators run only on in-bounds cells, and auto
    /// tilers and the optional prefab run on every cell.
    /// </summary>
    public virtual void Place(TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans = null, Room room = null)//if all objects can be placed, place them
    {
        if (tileGrid == null || rowOrigin < 0 || colOrigin < 0 || tileGrid[rowOrigin, colOrigin] == null || curWidth==0 || curHeight == 0)
        {
            return;
        }

        // Recording before the cell loop makes this placement count toward maxSpawns and later
        // spacing checks.
        spawnOrigins.Add(new IntVec2(rowOrigin, colOrigin));
        RecordGlobalPosition(tileGrid, rowOrigin, colOrigin, parentTrans, room, true);

        
        for (int row = 0; row < RowCount; row++)
        {
            for (int col = 0; col < ColCount; col++)
            {

                IntVec2 loc = Globals.GetDirectionalRowCol(rowOrigin, colOrigin, direction, row, col);
                int curRow = loc.x;
                int curCol = loc.y;

                spawnPositions.Add(new IntVec2(curRow, curCol));
                RecordGlobalPosition(tileGrid, curRow, curCol, parentTrans, room, false);

                if (curGridDecoGroup != null)
                {
                    for (int j = 0; j < curGridDecoGroup.Count; j++)
                    {
                        if (!tileGrid.InBounds(curRow,curCol))
                            continue;

                        curGridDecoGroup[j].Apply(tileGrid, curRow, curCol, row, col, direction, prefabRowOffset, prefabColOffset);
                    }
                }

                int aspectColIndex = col;
                int aspectRowIndex = row;

                for (int j = 0; j < autoTilers.Count; j++)
                {
                    // Auto tilers receive the cell's footprint index and the full size so they can
                    // choose edge or corner tiles.
                    autoTilers[j].Apply(tileGrid, curRow, curCol, aspectRowIndex, aspectColIndex, RowCount, ColCount);
                }

                if (spawnPrefab)
                {
                    SpawnPrefab(tileGrid, curRow, curCol, row, col, parentTrans, room);
                }

            }
        }

    }

    /// <summary>
    /// Returns null and spawns nothing for any cell other than (0,0) unless spawnPrefabOnEveryTile
    /// is set. Each prefab that does spawn also spawns the aux decos around the same cell.
    /// </summary>
    public virtual GameObject SpawnPrefab(TileGrid tileGrid, int rowOrigin, int colOrigin, int rowOffset=0, int colOffset=0, Transform parentTrans = null, Room room=null)
    {
        //offsets denote the deco's actual position in the relation of the prefab in sequence (e.g. the third tile in a group of 3 pillars)
        //this applies when the prefab isn't applied to every tile

        if (!spawnPrefabOnEveryTile)
        {
            if (rowOffset != 0 || colOffset != 0)
            {
                return null;
            }
        }

        // World y is negated like rows in GetGlobalPos; prefabWorldOffsetY is subtracted, so a
        // positive offset moves the prefab down.
        Vector2 whereToPlace = new Vector2(colOrigin + prefabWorldOffsetX, -rowOrigin - prefabWorldOffsetY);

        // The room origin is added only when a parent is also given; with a room and no parent,
        // the position stays room-local.
        if (room != null && parentTrans != null)
            whereToPlace += room.GetWorldOrigin(tileGrid);
        GameObject curFurn = GameObject.Instantiate(prefab, new Vector3(whereToPlace.x, whereToPlace.y, 0), Quaternion.identity);
        // The suffix marks spawned objects, so ApplyAllDecorations skips any DecorationApplier
        // they carry.
        curFurn.name += Globals.generatedPostfix;

        if (parentTrans != null)
            curFurn.transform.SetParent(parentTrans);

        SpawnAuxDecos(tileGrid, rowOrigin, colOrigin, rowOffset, colOffset, parentTrans, room);

        return curFurn;
    }

    public virtual void InitAuxDecos()
    {
        
    }

    /// <summary>
    /// Each aux entry either places another Decoration at an offset from this cell or spawns an
    /// alternate prefab here.
    /// </summary>
    public void SpawnAuxDecos(TileGrid tileGrid, int rowOrigin, int colOrigin, int rowOffset = 0, int colOffset = 0, Transform parentTrans = null, Room room = null)
    {
        if (AuxDecos == null || AuxDecos.Length == 0)
        {
            return;
        }

        // The shuffle is done in place on the stored array, so the new order carries over to later
        // calls.
        if (shuffleAuxDecos)
            auxDecos.Shuffle();

        for (int i = 0; i < AuxDecos.Length; i++)
        {
            AuxDeco curAuxDeco = AuxDecos[i];
            if (curAuxDeco.deco != null)
            {
                // Clearing first keeps earlier placements of the shared aux deco from failing its
                // spacing check or its maxSpawns cap here.
                curAuxDeco.deco.spawnPositions.Clear();
                curAuxDeco.deco.spawnOrigins.Clear();
                // Offsets are added directly in grid space and are not turned by direction.
                int curRow = rowOrigin + curAuxDeco.rowOffset;
                int curCol = colOrigin + curAuxDeco.colOffset;
                if (curAuxDeco.deco.CanPlace(tileGrid, curRow, curCol, parentTrans, room))
                {
                    curAuxDeco.deco.Place(tileGrid, curRow, curCol, parentTrans, room);
                }

            }
            else
            {
                // The aux prefab and its world offsets stand in for this deco's own around this
                // SpawnPrefab call, and the aux list is held back so the aux prefab does not spawn
                // the aux decos again; all are restored afterwards for later tiles.
                GameObject curObj = prefab;
                float prevX = prefabWorldOffsetX;
                float prevY = prefabWorldOffsetY;
                AuxDeco[] curAuxDecos = auxDecos;
                prefab = curAuxDeco.prefab;
                prefabWorldOffsetX = curAuxDeco.prefabWorldOffsetX;
                prefabWorldOffsetY = curAuxDeco.prefabWorldOffsetY;
                auxDecos = null;
                // Zero offsets keep the first-cell-only rule in SpawnPrefab from suppressing the
                // aux prefab.
                SpawnPrefab(tileGrid, rowOrigin, colOrigin, 0, 0, parentTrans, room);
                auxDecos = curAuxDecos;
                prefab = curObj;
                prefabWorldOffsetX = prevX;
                prefabWorldOffsetY = prevY;
            }
        }
    }

}

public class DecorationApplier : MonoBehaviour//miscellaneous custom decorations can be set up and applied to any tile with this class
{
    /// <summary>
    /// Key into Decorations; an empty string makes Apply do nothing.
    /// </summary>
    public string decorationToApply = string.Empty;

    private Decoration decoration;
    private Transform worldTransform;
    private TileGrid worldTileGrid;
    /// <summary>
    /// -1 marks an unresolved position, set whenever no world transform or grid is found.
    /// </summary>
    private int row = -1;
    private int col = -1;
    public int decorationOffsetY = 0;
    public int decorationOffsetX = 0;

    private static Dictionary<string, Decoration> _decorations;
    /// <summary>
    /// _decorations is assigned before InitDecorations runs, so that method's own uses of
    /// Decorations reach the new dictionary and not another init. Each entry is a single shared
    /// instance used by every applier with that name.
    /// </summary>
    public static Dictionary<string, Decoration> Decorations
    {
        get
        {
            if (_decorations == null)
            {
                _decorations = new Dictionary<string, Decoration>();
                InitDecorations();
            }

            return _decorations;
        }
    }

    /// <summary>
    /// Clearing placementTests leaves those entries bound only by the spacing checks. The last four
    /// keyed entries before Tree reuse sized floor and obstacle classes under a globalSpawnGroup,
    /// so they space against each other through the static lists.
    /// </summary>
    private static void InitDecorations()
    {
        //old decos
        Decorations["Pillar"] = new PillarDecoration();
        Decorations["Pillar"].placementTests.Clear();

        Decorations["StaticFloorSpike"] = new StaticFloorSpikeDecoration();
        Decorations["StaticFloorSpike"].placementTests.Clear();

        Decorations["WallTorch"] = new WallTorchDecoration();
        Decorations["WallTorch"].placementTests.Clear();

        Decorations["Banner"] = new BannerDecoration();
        Decorations["Banner"].placementTests.Clear();

        Decorations["BenchHor"] = new BenchHorDecoration();
        Decorations["BenchHor"].placementTests.Clear();

        Decorations["BenchVert"] = new BenchVertLeftWallDecoration();
        Decorations["BenchVert"].placementTests.Clear();

        Decorations["ObstacleDecoration"] = new ObstacleDecoration();

        Decorations["ObstacleDecoration6x6"] = new ObstacleDecoration6x6();

        Decorations["ObstacleDecoration3x3"] = new ObstacleDecoration3x3();

        Decorations["ObstacleNoTestDeco"] = new ObstacleNoTestDeco();

        Decorations["ObstacleNoTestDeco1x4"] = new ObstacleNoTestDeco1x4();

        Decorations["ObstacleNoTestDeco1x6"] = new ObstacleNoTestDeco1x6();

        Decorations["ObstacleNoTestDeco1x2"] = new ObstacleNoTestDeco1x2();

        Decorations["ObstacleNoTestDeco2x2"] = new ObstacleNoTestDeco2x2();

        Decorations["ObstacleNoTestDeco2x3"] = new ObstacleNoTestDeco2x3();

        Decorations["ObstacleNoTestDeco3x2"] = new ObstacleNoTestDeco3x2();

        Decorations["ObstacleNoTestDeco3x3"] = new ObstacleNoTestDeco3x3();

        Decorations["ObstacleNoTestDeco3x4"] = new ObstacleNoTestDeco3x4();

        Decorations["ObstacleNoTestDeco3x8"] = new ObstacleNoTestDeco3x8();

        Decorations["ObstacleNoTestDeco4x6"] = new ObstacleNoTestDeco4x6();

        Decorations["FloorDoodadAllDeco"] = new FloorDoodadAllDeco();

        Decorations["FloorDoodadAll1x2Deco"] = new FloorDoodadAll1x2Deco();

        Decorations["FloorDoodadAll1x3Deco"] = new FloorDoodadAll1x3Deco();

        Decorations["FloorDoodadAll1x6Deco"] = new FloorDoodadAll1x6Deco();

        Decorations["FloorDoodadAll2x2Deco"] = new FloorDoodadAll2x2Deco();

        Decorations["FloorDoodadAll2x3Deco"] = new FloorDoodadAll2x3Deco();

        Decorations["FloorDoodadAll3x1Deco"] = new FloorDoodadAll3x1Deco();

        Decorations["FloorDoodadAll3x3Deco"] = new FloorDoodadAll3x3Deco();

        Decorations["FloorDoodadAll3x8Deco"] = new FloorDoodadAll3x8Deco();

        Decorations["FloorDoodadAll4x4Deco"] = new FloorDoodadAll4x4Deco();

        Decorations["FloorDoodadAll4x5Deco"] = new FloorDoodadAll4x5Deco();

        Decorations["FloorDoodadAll5x4Deco"] = new FloorDoodadAll5x4Deco();

        Decorations["FloorDoodadAll6x6Deco"] = new FloorDoodadAll6x6Deco();

        Decorations["FloorClear2x2Deco"] = new FloorClear2x2Deco();
        Decorations["FloorClear2x3Deco"] = new FloorClear2x3Deco();
        Decorations["FloorClear4x4Deco"] = new FloorClear4x4Deco();
        Decorations["FloorClear4x5Deco"] = new FloorClear4x5Deco();

        Decorations["WallDoodadAllDeco"] = new WallDoodadAllDeco();

        Decorations["WallDoodadAllDeco2x2"] = new WallDoodadAllDeco2x2();
        Decorations["WallDoodadAllDeco3x3"] = new WallDoodadAllDeco3x3();
        Decorations["WallDoodadAllDeco3x2"] = new WallDoodadAllDeco3x2();
        Decorations["WallDoodadAllDeco3x1"] = new WallDoodadAllDeco3x1();

        Decorations["FloorDoodadDecoration"] = new FloorDoodadDecoration();

        Decorations["FloorDoodad2x2Decoration"] = new FloorDoodad2x2Decoration();

        Decorations["FloorDoodad1x2Decoration"] = new FloorDoodad1x2Decoration();

        Decorations["FloorDoodad4x4Decoration"] = new FloorDoodad4x4Decoration();

        Decorations["FloorDoodad6x6Decoration"] = new FloorDoodad6x6Decoration();

        Decorations["FloorDoodad2Decoration"] = new FloorDoodad2Decoration();

        Decorations["FloorDoodad2_2x2Decoration"] = new FloorDoodad2_2x2Decoration();

        Decorations["FloorDoodad2_4x4Decoration"] = new FloorDoodad2_4x4Decoration();

        Decorations["OverlayAndWallDeco5x1"] = new OverlayAndWallDeco5x1();
        Decorations["OverlayAndWallDeco5x2"] = new OverlayAndWallDeco5x2();
        Decorations["OverlayAndWallDeco5x3"] = new OverlayAndWallDeco5x3();

        Decorations["LowerWallDeco3x3"] = new LowerWallDeco3x3();

        Decorations["WallDoodadDecoration"] = new WallDoodadDecoration();


        Decorations["WallDoodadDeco2x2"] = new WallDoodadDeco2x2();

        Decorations["WallDoodadDeco2x3"] = new WallDoodadDeco2x3();

        Decorations["WallDoodadDecoNoTest2x1"] = new WallDoodadDecoNoTest2x1();

        Decorations["WallDoodadDecoNoTest2x2"] = new WallDoodadDecoNoTest2x2();

        Decorations["WallDoodadDecoNoTest2x3"] = new WallDoodadDecoNoTest2x3();

        Decorations["WallDoodadDecoNoTest3x2"] = new WallDoodadDecoNoTest3x2();

        Decorations["WallDoodadDecoNoTest3x3"] = new WallDoodadDecoNoTest3x3();

        Decorations["WallDoodad3DecoNoTest3x4"] = new WallDoodad3DecoNoTest3x4();

        Decorations["WallDoodad3DecoNoTest3x2"] = new WallDoodad3DecoNoTest3x2();

        Decorations["WallClearDeco"] = new WallClearDeco();
        Decorations["WallClear3x2Deco"] = new WallClear3x2Deco();
        Decorations["WallClear3x3Deco"] = new WallClear3x3Deco();

        Decorations["WallFurnaceDeco"] = new WallFurnaceDeco();
        Decorations["WallFurnaceDeco"].placementTests.Clear();

        Decorations["WallFurnaceSmallDeco"] = new WallFurnaceSmallDeco();
        Decorations["WallFurnaceSmallDeco"].placementTests.Clear();

        Decorations["ForgeToolsWallDeco"] = new ForgeToolsWallDeco();
        Decorations["ForgeToolsWallDeco"].placementTests.Clear();

        Decorations["WaterTankDeco"] = new FloorDoodadAll1x2Deco() { globalSpawnGroup = "WaterTank" };
        Decorations["FireGrateDeco"] = new FloorDoodadAll2x2Deco() { globalSpawnGroup = "FireGrate" };
        Decorations["FireGrateCircularDeco"] = new FloorDoodadAll4x4Deco() { globalSpawnGroup = "FireGrate" };
        Decorations["HazardFireDeco"] = new ObstacleNoTestDeco2x2() { globalSpawnGroup = "FireGrate" };

        
        Decorations["Tree"] = new TreeDecoration();
        Decorations["Tree"].placementTests.Clear();

        Decorations["EarthWallVine"] = new EarthWallVineDeco();
        Decorations["EarthWallVine"].placementTests.Clear();

        Decorations["EarthWindow"] = new EarthWindowDeco();
        Decorations["EarthWindow"].placementTests.Clear();

        Decorations["LightningFloorGrateHorDeco"] = new LightningFloorGrateHorDeco();
        Decorations["LightningFloorGrateHorDeco"].placementTests.Clear();

        Decorations["LightningFloorGrateVertDeco"] = new LightningFloorGrateVertDeco();
        Decorations["LightningFloorGrateVertDeco"].placementTests.Clear();

        Decorations["LightningWallTorchDeco"] = new LightningWallTorchDeco();
        Decorations["LightningWallTorchDeco"].placementTests.Clear();

        Decorations["LightningWallArchDeco"] = new LightningWallArchDeco();
        Decorations["LightningWallArchDeco"].placementTests.Clear();
    }

    /// <summary>
    /// Uses the shared registry instance, so it clears that instance's spawn lists first. Otherwise
    /// earlier placements by any applier could block this one through spacing or maxSpawns. Prefab
    /// spawning is switched off, so only grid decorators and auto tilers are applied. Place runs
    /// with whatever size and group CanPlace left.
    /// </summary>
    public void Apply(Transform newWorldTransform = null, TileGrid newWorldTileGrid = null, Room room = null)
    {
        if (decorationToApply == string.Empty)
        {
            return;
        }

        try
        {
            // An unknown name throws from the dictionary lookup, which is caught here and logged.
            decoration = Decorations[decorationToApply];
        }
        catch (System.Exception)
        {
            UnityEngine.Debug.Log("Failed to find decoration to apply: " + decorationToApply);
            return;
        }

        // decoration must be set before this call, because SetRowColPosition reads its prefab
        // world offsets.
        InitWorldInfo(newWorldTransform, newWorldTileGrid);

        if (worldTileGrid == null||!worldTileGrid.InBounds(row,col))
        {
            return;
        }
        decoration.spawnPositions.Clear();
        decoration.spawnOrigins.Clear();
        if (!decoration.CanPlace(worldTileGrid, row, col))
        {
            //sometimes fails the first few tries (for whatever reason aspects are nulled, regardless of the room type or progress in the level)
            //for consistency, it just doesn't spawn
        }

        decoration.spawnPrefab = false;
        decoration.Place(worldTileGrid, row, col, newWorldTransform,room);
    }
    /// <summary>
    /// Without a given transform, the level container is used; otherwise the first active object
    /// tagged Room, or the first tagged one if none is active. The grid falls back to
    /// Level.tileGrid, then to that room's grid. If either is still missing, row and col are reset
    /// to -1.
    /// </summary>
    public void InitWorldInfo(Transform newWorldTransform = null, TileGrid newWorldTileGrid = null)
    {
        worldTransform = newWorldTransform;
        worldTileGrid = newWorldTileGrid;
        Room curRoom = null;

        if (worldTransform == null)
        {
            if (Level.levelContainer != null)
            {
                worldTransform = Level.levelContainer.transform;
            }
            else
            {
                GameObject[] rooms = GameObject.FindGameObjectsWithTag("Room");
                if (rooms.Length > 0)
                {
                    worldTransform = rooms[0].transform;
                    curRoom = rooms[0].GetComponent<Room>();
                    for (int i = 0; i < rooms.Length; i++)
                    {
                        if (rooms[i].gameObject.activeSelf)
                        {
                            worldTransform = rooms[i].transform;
                            curRoom = rooms[i].GetComponent<Room>();
                            break;
                        }
                    }
                }
            }
        }

        if (worldTileGrid == null)
        {
            if (Level.tileGrid != null)
            {
                worldTileGrid = Level.tileGrid;
            }
            else if (curRoom != null)
            {
                worldTileGrid = curRoom.tileGrid;
            }

        }

        if (worldTransform == null || worldTileGrid == null)
        {
            row = -1;
            col = -1;
            return;
        }

        SetRowColPosition();
    }

    /// <summary>
    /// Converts the offset from the world frame into a grid cell, with rows downward. For example,
    /// a world origin at (0,0) and this object at (4.2, -2.5), with zero offsets, gives row
    /// ceil(2.5) = 3. It gives col -ceil(-4.2) = 4. After the call, row and col always equal these
    /// values.
    /// </summary>
    public void SetRowColPosition()
    {
        if (worldTransform == null)
        {
            return;
        }

        int curRow = (int)Mathf.Ceil(worldTransform.position.y - base.transform.position.y - decoration.prefabWorldOffsetY - decorationOffsetY);

        int curCol = -(int)Mathf.Ceil(worldTransform.position.x - base.transform.position.x + decoration.prefabWorldOffsetX + decorationOffsetX);
        if (row < 0 || col < 0 || curRow != row || curCol != col)
        {
            row = curRow;
            col = curCol;
        }
    }

    /// <summary>
    /// Applies every DecorationApplier under parentTrans, including inactive-free children found by
    /// GetComponentsInChildren. Appliers on objects named with the generated suffix are skipped, so
    /// prefabs spawned by decorations don't apply themselves again.
    /// </summary>
    public static void ApplyAllDecorations(Transform parentTrans=null, TileGrid tileGrid=null, Room room=null)
    {
        DecorationApplier[] temps = parentTrans.GetComponentsInChildren<DecorationApplier>();
        for (int i = 0; i < temps.Length; i++)
        {
            if (temps[i].gameObject.name.Contains(Globals.generatedPostfix))
                continue;

            temps[i].Apply(parentTrans, tileGrid, room);
        }
    }
}
