using UnityEngine;
using System.Collections.Generic;
using Chaos.TransformExtensions;
using Chaos.ArrayExtensions;

#region summary
/******************************************************************************************
* 
* Room Class
* 
* Holds all the info pertinent to a room. The tiles themselves, as well as Interactables, enemy spawns,
* etc. Rooms are saved to json files in the RoomEditor so that they can be manually edited. Within the scene
* rooms are saved with all their info stored inside Unity and each holds a reference to a Tilegrid.
* 
*****************************************************************************************/
#endregion
[System.Serializable]
public class Room : MonoBehaviour, ISerializationCallbackReceiver
{
    // This essentially overrides the tilesetmaterial name defined in the tmx
    // the intent is only for multi-tileset levels to be able to say that X specific room
    // must use a specific tileset.
    // NOTE: you don't have to set this unless you want always want to force a specific tileset
    [HideInInspector]
    public string forceTileSet = string.Empty;

    /// <summary>
    /// Top padding is 8 plus the wall height plus 1, leaving room for walls rising above the top
    /// row; right, bottom and left are 8 each. Components are x=top, y=left, z=bottom, w=right as
    /// passed to Padd.
    /// </summary>
    public static Vector4 levelPadding = new Vector4(8 + WallGenerator.wallHeight + 1, 8, 8, 8); // <<<<<<<< NOTE >>>>>>>> Additional padding to prevent cut off walls and meshes. Wall and Overlay generator also need padding to prevent cutoff
    public static Vector4 roomPadding = new Vector4(4, 2, 4, 2);

    // Paths to various save locations.
    public static string prefabPath = "Assets/Data/Rooms/Prefabs/";
    public static string JSONPath = "Assets/Data/Rooms/JSON/";

    [HideInInspector]
    public new string name;
    /// <summary>
    /// Room category; Hallway rooms use the hallway decorator instead of enemy and room
    /// decorations.
    /// </summary>
    public RoomType type;
    public ElementType element;

    // This holds all the tile info for the room
    [HideInInspector]
    public TileGrid tileGrid;

    // Navigation info,to only be viable when the room is loaded from an tmx file
    [HideInInspector]
    public string tmxPath;

    //Entities
    [HideInInspector]
    public List<Enemy> enemies;
    [HideInInspector]
    public List<EnemyFactory> enemyFactories;
    [HideInInspector]
    public int totalEnemyCount;

    //Interactables
    [HideInInspector]
    public List<GameObject> interactables;

    // Connection masks
    [HideInInspector]
    public MapDirections allowedExitMask = MapDirections.Everything;

    [HideInInspector]
    public MapDirections requiredExitMask;

    [HideInInspector]
    public MapDirections optionalConnections;

    [HideInInspector]
    public MapDirections requiredConnections;

    [System.NonSerialized]
    public List<Tile> topConnections;
    [System.NonSerialized]
    public List<Tile> bottomConnections;
    [System.NonSerialized]
    public List<Tile> rightConnections;
    [System.NonSerialized]
    public List<Tile> leftConnections;
    [System.NonSerialized]
    public List<Tile> allConnections;

    //Generation
    [HideInInspector]
    public bool generateMeshes;
    [HideInInspector]
    public bool generateWalls;
    [HideInInspector]
    public bool generatePits;
    [HideInInspector]
    public bool generateOverlay;
    [HideInInspector]
    public bool generatePadding = false; // not implemented 
    [HideInInspector]
    public bool generateCheckpoints = false;
    [HideInInspector]
    public bool runDecorator;
    [HideInInspector]
    public bool generateNodeMap;

    [HideInInspector]
    public bool randomEnemies = false;
    [HideInInspector]
    public bool randomInteractables;
    [HideInInspector]
    public bool randomPits;
    
    //Transforms
    public Transform enemiesTrans;
    public Transform interactablesTrans;

    public void Start()
    {
        // Runs once at start, so each room adds its enemy total to Level.totalEnemyCount a single
        // time per Start.
        InitEntityLists();
    }

    #region getters & setters
    // These exists to take care of being in editor mode and object references being wiped clean
   public int Width
    {
        get
        {
            return tileGrid.ColCount;
        }
    }
    public int Height
    {
        get
        {
            return tileGrid.RowCount;
        }
    }

    public MapDirections AllowedConnections
    {
        get
        {
            // Union of both masks; a direction marked required is also reported as allowed.
            return optionalConnections | requiredConnections;
        }

    }
    #endregion

    /// <summary>
    /// Rebuilds enemy, factory and interactable lists from the "Enemies" and "Interactables"
    /// children. Both children must exist or the lookups throw.
    /// </summary>
    public void InitEntityLists()
    {
        #region enemies
        enemiesTrans = transform.Find("Enemies");

        if (enemies == null)
            enemies = new List<Enemy>();

        if (enemyFactories == null)
            enemyFactories = new List<EnemyFactory>();

        enemies.Clear();
        enemies.AddRange(enemiesTrans.GetComponentsInChildren<Enemy>());

        enemyFactories.Clear();
        enemyFactories.AddRange(enemiesTrans.GetComponentsInChildren<EnemyFactory>());

        // Direct enemies count once; each factory adds maxSpawnCycles * enemiesPerCycle, e.g. 3
        // cycles of 2 adds 6.
        totalEnemyCount = enemies.Count;

        foreach (EnemyFactory factory in enemyFactories)
        {
            totalEnemyCount += factory.maxSpawnCycles * factory.enemiesPerCycle;
        }

        // Adds to a static total without resetting it, so each call counts this room again.
        Level.totalEnemyCount += totalEnemyCount;

        #endregion

        #region interactables
        interactablesTrans = transform.Find("Interactables");

        if (interactables == null)
            interactables = new List<GameObject>();

        interactables.Clear();


        foreach (Transform child in interactablesTrans)
        {
            interactables.Add(child.gameObject);
        }
        #endregion

    }

    // Generation function. Generates Meshes, Walls, Overlay, and optionally Padding and randomization of the room
    public void Generate ()
    {
        // Stays zero when no padding is applied, which skips the child offset below.
        Vector4 originalPadding = Vector4.zero;

        if (generateWalls || generateOverlay)
        {
            // First step, padd the tilegrid so there's space to place the walls and overlays.
            originalPadding = levelPadding;
            // Replaces the grid with a padded one; the tile count grows, so children are shifted
            // below to stay on their tiles.
            tileGrid = tileGrid.Padd((int)levelPadding.x, (int)levelPadding.y, (int)levelPadding.z, (int)levelPadding.w);

            tileGrid.FinalizeTerrain();

            if (generateOverlay)
            {
                // Generate overlay tiles
                StartCoroutine(OverlayGenerator.GenerateOverlay(tileGrid, 8, -1));
                // Busy-waits on the generation flag.
                while (OverlayGenerator.overlayGenerationInProgress) { }
            }

        }

        // The TileGrid has been padded, so the children of the room must be moved as well.
        if (originalPadding != Vector4.zero)
        {
            // Shifts children right by the left padding and down by the top padding so they stay
            // on their original tiles.
            OffsetChildren(transform, originalPadding);
        }
   
        DecorationApplier.ApplyAllDecorations(transform, tileGrid, this);

        // Falls back to "CastleBaseTileSet" when no tileset is forced.
        string tileSetName = forceTileSet == string.Empty ? "CastleBaseTileSet" : forceTileSet;

        OrganicPathGenerator.GenerateOrganicPaths(tileGrid, TileSet.Factory(tileSetName));

        // Global decoration pass 0 runs before enemies and room props; pass 1 runs after them.
        Decorator.DecorateByTileSet(tileSetName, tileGrid, DecorationMode.Global, this, 0);

        LevelGenerator.EnemyDecorator.InitializeDecorator();

        if (type != RoomType.Hallway)
        {
            if (randomEnemies)
                LevelGenerator.EnemyDecorator.Decorate(tileGrid, this);

            if (randomInteractables)
                Decorator.DecorateByTileSet(tileSetName, tileGrid, DecorationMode.Room, this);
        }
        else
        {
            var hallwaySections = new List<Tuple<TileGridSection, Room>>();
            // A hallway is decorated as one section covering the whole grid.
            var fullSection = new TileGridSection(tileGrid, 0, 0, tileGrid.RowCount, tileGrid.ColCount);
            var allSections = new Tuple<TileGridSection, Room>(fullSection, this);
            hallwaySections.Add(allSections);

            HallwayDecorator.DecorateByTileSet(tileSetName, hallwaySections);
        }

        Decorator.DecorateByTileSet(tileSetName, tileGrid, DecorationMode.Global, this, 1);

        // Clears positions recorded during the global passes so they do not carry into the next
        // room.
        Decoration.ClearGlobalPositions();

        // Layer vertices must exist before walls, meshes or pits are built from them.
        if (generateMeshes || generateWalls || generatePits)
            tileGrid.InitLayerVertices(true, forceTileSet);

        if (generateWalls)
        {
            WallGenerator.GenerateWalls(tileGrid, transform, true);
        }

        if (generateMeshes)
        {
            MeshGenerator.GenerateMeshes(tileGrid, transform, forceTileSet, true);
        }

        if (generatePits)
        {
            PitGenerator.GeneratePits(tileGrid, transform);
        }

        if (generateCheckpoints)
        {
            CheckpointGenerator.GenerateCheckpoints(tileGrid, transform);
        }
    }

    public void Reset()
    {
        foreach (Transform child in transform) // reset position back to (0,0) for padding / editor work
        {
            // Returns children to the world origin before reloading, undoing any padding offset.
            child.transform.position = Vector3.zero;
        }

        transform.Find("Meshes").DestroyChildren();
        transform.Find("Colliders").DestroyChildren();

        DestroyGeneratedObjects();

        int rowCount, colCount, newRowCount, newColCount;
        rowCount = tileGrid.RowCount; colCount = tileGrid.ColCount;

        // Reload happens only when the room came from a tmx file; otherwise the grid size is
        // unchanged and no offset is applied.
        if (tmxPath != string.Empty)
        {
            LoadTMXFile(tmxPath);
        }


        newRowCount = tileGrid.RowCount; newColCount = tileGrid.ColCount;

        if (rowCount != newRowCount || colCount != newColCount)
        {
            //padd transform by amount removed 
            var verticalDiff = (float)(rowCount - newRowCount);
            // The vertical difference minus the extra wall rows, halved, is the bottom share. E.g.
            // diff 30 with wallHeight 3 gives 13 bottom and 17 top.
            var paddAmount = (verticalDiff - WallGenerator.wallHeight - 1) / 2f;

            float roundedUpPaddAmount = verticalDiff - paddAmount;

            var horizontalDiff = (float)(colCount - newColCount);
            var horizontalPaddAmount = horizontalDiff / 2f;

            // Negative padding moves children back by the amount the grid shrank.
            OffsetChildren(transform, new Vector4(-roundedUpPaddAmount, -horizontalPaddAmount, -paddAmount, -horizontalPaddAmount));
        }
    }


    public void DestroyGeneratedObjects()
    {
        List<GameObject> destroySet = new List<GameObject>();

        Transform[] transforms = GetComponentsInChildren<Transform>();
        // Destroy Generated Meshes
        foreach (Transform child in transforms)
        {
            // Only objects whose names contain the generated postfix are destroyed; hand-placed
            // children stay.
            if (child.gameObject.name.Contains(Globals.generatedPostfix))
            {
                destroySet.Add(child.gameObject);
            }
        }
        
        // Collected first, then destroyed, so the transform array is not changed while being
        // walked.
        destroySet.ForEach((child) =>
        {
            DestroyImmediate(child);
        });
    }

    #region Serialization Logic

    /// <summary>
    /// Refreshes the serialized enemy and interactable lists from the current children; missing
    /// folders leave them empty.
    /// </summary>
    public void OnBeforeSerialize()
    {
        if (enemies == null)
            enemies = new List<Enemy>();
        enemies.Clear();

        Transform enemyTrans = transform.Find("Enemies");
        if (enemyTrans != null)
        {
            Enemy[] foundEnemies = enemyTrans.GetComponentsInChildren<Enemy>();

            if (foundEnemies != null && foundEnemies.Length > 0)
                enemies.AddRange(foundEnemies);
        }

        if (interactables == null)
            interactables = new List<GameObject>();
        interactables.Clear(); 
        
        Transform interactablesTrans = transform.Find("Interactables");
        if (interactablesTrans == null)
            return;
        foreach (Transform child in interactablesTrans)
        {
            interactables.Add(child.gameObject);
        }
    }

    public void OnAfterDeserialize()
    {
    }
    #endregion

    // Attempts to load a tmx file and populate the tilegrid
    public void LoadTMXFile (string newTMXPath)
    {

        // Adds ".xml" when absent, so "room" and "room.xml" load the same file.
        if (!newTMXPath.EndsWith(".xml"))
        {
            newTMXPath += ".xml";
        }

        TMXFile newTMX = new TMXFile(newTMXPath);

        // On a failed parse the existing grid and connection info are kept.
        if (newTMX.ParseData())
        {
            tileGrid = new TileGrid(newTMX.tileMap);
            SetConnectionInfo();
        }
    }

    // Moves() all children of Tiles. Used to move everything around when a tilegrid is padded.
    public static void OffsetChildren(Transform parentTrans, Vector4 paddingOffset)
    {
        foreach (Transform parent in parentTrans)
        {
            // Generated mesh and collider folders are not moved.
            if (parent.gameObject.name == "Meshes" || parent.gameObject.name == "Colliders")
            {
                continue;
            }

            foreach (Transform child in parent.transform)
            {
                // needs to avoid meshes parent and geometry folder, and the parent object itself.
                if (child == parent || child.gameObject.name.Contains("(!)"))
                {
                    continue;
                }

                // Padding maps to x by its left amount (y) and down by its top amount (x); z and w
                // are not used.
                child.transform.position += new Vector3(paddingOffset.y, -paddingOffset.x, 0);
            }
        }
    }

    // Load an existing room. If room is instantiated, room is instantiated directly into the scene.
    public static Room Load(string name, bool instantiate = true, Transform parentTrans = null, Vector2? spawnPosition = null)
    {
        // Without instantiation, returns the Room component on the bundled prefab itself.
        if (!instantiate)
            return ChaosBundle.GetWithComponent<Room>(Room.prefabPath + name + ".prefab");

        Room newRoom = ChaosBundle.Get(Room.prefabPath + name + ".prefab").ChaosInst<Room>();

        if (parentTrans != null)
        {
            newRoom.transform.SetParent(parentTrans);
        }

        if (spawnPosition != null)
        {
            newRoom.transform.position = spawnPosition.Value;
        }

        return newRoom;
    }

    // Find and assign connection info.
    // Connection info has to be reassigned if the tilegrid is replaced.
    public void SetConnectionInfo()
    {
        // Leaves previous connection data untouched when there is no grid.
        if (tileGrid == null)
        {
            return;
        }

        RoomConnectionInfo connectionInfo = GetConnectionInfo(tileGrid);
        optionalConnections = connectionInfo.optionalConnections;
        requiredConnections = connectionInfo.requiredConnections;

        topConnections = connectionInfo.topConnections;
        bottomConnections = connectionInfo.bottomConnections;
        rightConnections = connectionInfo.rightConnections;
        leftConnections = connectionInfo.leftConnections;
        allConnections = connectionInfo.allConnections;
    }

    // Find where tiles that are connection points are and assign them to the class
    public static RoomConnectionInfo GetConnectionInfo(TileGrid tileGrid)
    {
        RoomConnectionInfo connectionInfo = new RoomConnectionInfo();

        // Scans every cell; tiles keep row-major order inside each direction list and in
        // allConnections.
        for (int row = 0; row < tileGrid.RowCount; ++row)
        {
            for (int col = 0; col < tileGrid.ColCount; ++col)
            {
                // Null cells and ConnectionType.None are skipped. Types not listed in the switch
                // are still added to allConnections.
                if (tileGrid[row, col] == null || tileGrid[row, col].connection == Tile.ConnectionType.None)
                    continue;

                connectionInfo.allConnections.Add(tileGrid[row, col]);
                switch (tileGrid[row, col].connection)
                {
                    case Tile.ConnectionType.TopOptional:
                        connectionInfo.optionalConnections |= MapDirections.North;
                        connectionInfo.topConnections.Add(tileGrid[row, col]);
                        tileGrid[row, col].connection = Tile.ConnectionType.TopOptional;
                        break;
                    case Tile.ConnectionType.BottomOptional:
                        connectionInfo.optionalConnections |= MapDirections.South;
                        connectionInfo.bottomConnections.Add(tileGrid[row, col]);
                        tileGrid[row, col].connection = Tile.ConnectionType.BottomOptional;
                        break;
                    case Tile.ConnectionType.RightOptional:
                        connectionInfo.optionalConnections |= MapDirections.East;
                        connectionInfo.rightConnections.Add(tileGrid[row, col]);
                        tileGrid[row, col].connection = Tile.ConnectionType.RightOptional;
                        break;
                    case Tile.ConnectionType.LeftOptional:
                        connectionInfo.optionalConnections |= MapDirections.West;
                        connectionInfo.leftConnections.Add(tileGrid[row, col]);
                        tileGrid[row, col].connection = Tile.ConnectionType.LeftOptional;
                        break;
                    case Tile.ConnectionType.TopRequired:
                        connectionInfo.requiredConnections |= MapDirections.North;
                        connectionInfo.topConnections.Add(tileGrid[row, col]);
                        tileGrid[row, col].connection = Tile.ConnectionType.TopRequired;
                        break;
                    case Tile.ConnectionType.BottomRequired:
                        connectionInfo.requiredConnections |= MapDirections.South;
                        connectionInfo.bottomConnections.Add(tileGrid[row, col]);
                        tileGrid[row, col].connection = Tile.ConnectionType.BottomRequired;
                        break;
                    case Tile.ConnectionType.RightRequired:
                        connectionInfo.requiredConnections |= MapDirections.East;
                        connectionInfo.rightConnections.Add(tileGrid[row, col]);
                        tileGrid[row, col].connection = Tile.ConnectionType.RightRequired;
                        break;
                    case Tile.ConnectionType.LeftRequired:
                        connectionInfo.requiredConnections |= MapDirections.West;
                        connectionInfo.leftConnections.Add(tileGrid[row, col]);
                        tileGrid[row, col].connection = Tile.ConnectionType.LeftRequired;
                        break;
                }
            }
        }

        return connectionInfo;
    }

    public Vector2 GetWorldOrigin(TileGrid tileGrid)
    {
        // Padding is inferred from the column difference: 4 is room padding (2+2), 16 is level
        // padding (8+8). Other non-zero values are logged and treated as zero.
        float widthPadding = tileGrid.ColCount - Width;
        Vector2 originPadding = Vector2.zero;
        if (widthPadding == 4)
        {
            originPadding = new Vector2(2, -4);
        }
        else if (widthPadding == 16)
        {
            originPadding = new Vector2(levelPadding.y, -levelPadding.x);
        }
        else if (widthPadding != 0)
        {
            Debug.Log(name + " has unknown width padding: " + widthPadding / 2 + ". decorator can't figure out how to place prefabs");
        }

        // Uses the Interactables folder position as the reference point for placing prefabs.
        return (Vector2)InteractablesTrans.position - originPadding;
    }

    // Shortcut for getting the enemies folder
    public Transform EnemiesTrans
    {
        get
        {
            if (enemiesTrans == null)
            {
                enemiesTrans = transform.Find("Enemies");
            }
            return enemiesTrans;
        }
    }

    // Shortcut for getting the interactables folder
    public Transform InteractablesTrans
    {
        get
        {
            if (interactablesTrans == null)
            {
                interactablesTrans = transform.Find("Interactables");
            }
            return interactablesTrans;
        }
    }
}

/// <summary>
/// Used to transfer information about a room's connection points.
/// </summary>
public class RoomConnectionInfo 
{
    public MapDirections optionalConnections;
    public MapDirections requiredConnections;

    public List<Tile> topConnections;
    public List<Tile> bottomConnections;
    public List<Tile> rightConnections;
    public List<Tile> leftConnections;
    public List<Tile> allConnections;

    /// <summary>
    /// All lists start empty so connection tiles can be added without null checks.
    /// </summary>
    public RoomConnectionInfo()
    {
        topConnections = new List<Tile>();
        bottomConnections = new List<Tile>();
        rightConnections = new List<Tile>();
        leftConnections = new List<Tile>();
        allConnections = new List<Tile>();
    }
}
