/*
 * Models one map cell: its terrain, connection, overlay and path shapes, obstacle and enemy flags,
 * and per-layer drawing data keyed by tileLayerNames. The layers dictionary is built lazily on
 * first access, so reading layers, hasDoodad or Print on a fresh or copied tile fills in default
 * entries. The row/col constructor chains into the terrain-first one. The copy constructor copies
 * gameplay fields only, so a copy starts with default layers and no vertices.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.Linq;

//Represents a location on a map
[Serializable]
public class Tile {
    /// <summary>
    /// Center (15) has all four low bits set and each edge name clears one: Top 7 clears 8, Bottom
    /// 11 clears 4, Right 13 clears 2, Left 14 clears 1. Two-edge names clear both bits, e.g.
    /// TopLeft 6 = 15 - 8 - 1. The corner values 16 to 19 do not follow this pattern.
    /// </summary>
    [Flags]
    public enum FloorType {
        None = 0,
        Top = 7,
        TopLeft = 6,
        TopRight = 5,
        Left = 14,
        Center = 15,
        Right = 13,
        BottomLeft = 10,
        Bottom = 11,
        BottomRight = 9, //walls above the tile

        TopLeftCorner = 16,
        TopRightCorner = 17,
        BotLeftCorner = 18,
        BotRightCorner = 19
    }

    [NonSerialized]
    public FloorType path; //Used for the special outdoor "paths" that connect rooms, not used for the floor of a room
    [NonSerialized]
    public FloorType pitOverrideType;

    /// <summary>
    /// These integers are what TileGrid.Print writes in its terrain view (Floor 1, Wall 2, Pit 4).
    /// TMXFile parses members by name, so renaming one changes which TerrainType property values
    /// load.
    /// </summary>
    public enum TerrainType : int {
        None = 0,
        Floor,
        Wall,
        Impassable,
        Pit, //not sure about this one
        Blocked
    }

    public TerrainType terrain;

    /// <summary>
    /// This order sets the order in which InitLayersDict creates entries and InitLayerVertices
    /// builds layers; the names are compared literally in TileGrid.SkipTile.
    /// </summary>
    public static string[] tileLayerNames = new string[]{ "Overlay", "Wall", "WallDoodad", "WallDoodad2", "WallDoodad3", "WallDoodad4", "FloorDoodad", "FloorDoodad2", "FloorDoodad3", "OverlayDoodad", "Floor", "SubFloor", "Pit", "Debug" };

    [NonSerialized]
    public OverlayType overlay; // overlays draw over third person camera walls

    public ConnectionType connection;

    /// <summary>
    /// Parsed by member name from ConnectionType tile properties in TMXFile.ParseTileProperties.
    /// </summary>
    public enum ConnectionType : int {
        None = 0,
        TopOptional,
        BottomOptional,
        RightOptional,
        LeftOptional,
        TopRequired,
        BottomRequired,
        RightRequired,
        LeftRequired
    }

    public enum OverlayType : int {
        None = 0,
        Complete, // roofs should go here
        TopWall,
        BottomWall,
        RightWall,
        LeftWall,
        TopRightWall,
        TopLeftWall,
        BottomRightWall,
        BottomLeftWall,
        TopRightCorner,
        TopLeftCorner,
        BottomRightCorner,
        BottomLeftCorner
    }

    [NonSerialized]
    public TerrainMaterial terrainMaterial;

    public enum TerrainMaterial : int {
        None = 0,
        Stone,
        Dirt,
        Grass,
        Water
    }

    [NonSerialized]
    public int row; //row location in tile grid, row of tile number 0, 1, 2, 
    [NonSerialized]
    public int col; // col location in tile grid

    /// <summary>
    /// Stored as an int; the obstacle property reads any positive value as true and writes only 0
    /// or 1. _hasEnemy works the same way through hasEnemy.
    /// </summary>
    public int _obstacle; // obstacles block attack and movement, typically boxes
    public int _hasEnemy;

    [NonSerialized]
    public RoomStub roomStub;

    /// <summary>
    /// Set by TileGrid.InitVertices to this tile's four quad corners.
    /// </summary>
    [NonSerialized]
    public Vector3[] vertices; // vertices may be shared across layers but not tiles (unless in same direction)
    private Dictionary<string, TileLayerData> _layers;
    [NonSerialized]
    public string pathTileSetID = string.Empty;

    /// <summary>
    /// A null argument leaves every field at its default. Layers, vertices, pitOverrideType and
    /// hasEnemy are not copied, so the copy builds default layers on first access.
    /// </summary>
    public Tile(Tile tile) { //copy constructor
        if (tile == null) { return; }
        row = tile.row;
        col = tile.col;
        terrain = tile.terrain;
        terrainMaterial = tile.terrainMaterial;
        path = tile.path;
        overlay = tile.overlay;
        connection = tile.connection;
        obstacle = tile.obstacle;
        roomStub = tile.roomStub;
    }
    
    public Tile(TerrainType newTerrain = TerrainType.None, OverlayType newOverlay = OverlayType.None, int newTileSetID = 0, ConnectionType newConnection = ConnectionType.None) {
        terrain = newTerrain;
        overlay = newOverlay;
        connection = newConnection;
        obstacle = false;
        path = FloorType.None;
    }
    /// <summary>
    /// new Tile(Tile.TerrainType.Wall) binds to the terrain-first constructor above, since an enum
    /// member does not convert implicitly to this int parameter.
    /// </summary>
    public Tile(int newTileSetID = 0, TerrainType newTerrain = TerrainType.None, OverlayType newOverlay = OverlayType.None): this(newTerrain, newOverlay, newTileSetID, ConnectionType.None) {
        
    }
    public Tile(int newRow, int newCol, TerrainType newTerrain = TerrainType.None, OverlayType newOverlay = OverlayType.None, int newTileSetID = 0, ConnectionType newConnection = ConnectionType.None): this(newTerrain, newOverlay, newTileSetID, newConnection) {
        row = newRow;
        col = newCol;
    }
    
    public bool obstacle {
        get { return _obstacle > 0; }
        set {
            if (value == true) { 
                _obstacle = 1;
            }
            else {
                _obstacle = 0;
            }
            
        }
    }
    public bool hasEnemy {
        get { return _hasEnemy > 0; }
        set {
            if (value == true) { 
                _hasEnemy = 1;
            }
            else {
                _hasEnemy = 0;
            }
        
        }
    }
    public bool hasDoodad {
      get {
        return layers.Where((l) => {
        bool cond = true;
        return l.Value.hasDoodad == cond;}).Count() > 0;
      }
    }

    /// <summary>
    /// The setter accepts null; the next get then builds a fresh default dictionary.
    /// </summary>
    public Dictionary<string, TileLayerData> layers {
        get {
            if (_layers == null) { 
                // for fully default tiles define layers dictionary
                _layers = new Dictionary<string, TileLayerData>();
                InitLayersDict();
            }
            return _layers; 
        }
        set {
            _layers = value;
        }
    }

    /// <summary>
    /// Needs _layers to be non-null. Without clearValues, existing TileLayerData objects are reused
    /// and only flips, tile set name and id are reset, so hasDoodad and keys outside tileLayerNames
    /// survive. The empty tileSetName makes that getter fall back to the level or default name.
    /// </summary>
    public void InitLayersDict(bool clearValues = false) {
        if (clearValues) { _layers.Clear(); }

        for(int i = 0; i < tileLayerNames.Length; i++) {
            if (!_layers.ContainsKey(tileLayerNames[i] )) { _layers[tileLayerNames[i] ] = new TileLayerData(); }
            _layers[tileLayerNames[i] ].flipX = false;
            _layers[tileLayerNames[i] ].flipY = false;
            _layers[tileLayerNames[i] ].tileSetName = string.Empty;
            _layers[tileLayerNames[i] ].tileSetID = 0;
        }
    }

    /// <summary>
    /// Null tiles never match. With no list only Floor matches; passing TerrainNoneImpassable
    /// matches None or Impassable.
    /// </summary>
    public static bool CheckTerrainType(Tile tile, Tile.TerrainType[] terrainTypes = null) {
        if (tile == null) { return false; }
        if (terrainTypes == null) { terrainTypes = new Tile.TerrainType[] { Tile.TerrainType.Floor }; }
        foreach(Tile.TerrainType terrainType in terrainTypes) {
            if (terrainType == tile.terrain) {
                return true;
            }
        }
        return false;
    }

    public static readonly Tile.TerrainType[] TerrainNoneImpassable = new Tile.TerrainType[] {Tile.TerrainType.None, Tile.TerrainType.Impassable};

    public void Print() { // equivalent of PrintTile
        string layerStr = string.Empty;
        foreach(KeyValuePair<string, TileLayerData> k in layers) {
            layerStr += " "+ k.Key + "\n   tileSetName: " + k.Value.tileSetName+"\n   tileSetID: " + k.Value.tileSetID + "\n   flipX: " + k.Value.flipX + "\n   flipY: " + k.Value.flipY + "\n   hasDoodad: " + k.Value.hasDoodad + "\n";
        }

        Debug.Log("Room Pos: "+row+", "+col+"\nTerrain: " + terrain + "\nOverlay: " + overlay+"\nConnection: " + connection + 
            "\nHas Doodad: " + hasDoodad + "\nObstacle: " + obstacle+ "\nLayers: \n"+ layerStr);
    }
    
}
