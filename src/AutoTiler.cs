/*
 * Holds a reusable recipe for writing to one grid tile: which tile set IDs and layers to set,
 * which flags to raise, flip settings and an optional terrain. The constructor turns null arrays
 * into empty ones and a null test group into a new one, so Apply can read them without checks.
 * Apply runs the test group first and writes to the tile only if it passes. Static properties
 * lazily build shared presets that each touch one flag, layer or terrain.
 */
using UnityEngine;

using System;

using Chaos.ArrayExtensions;
using System.Xml.Serialization;
using Rewired.Data;

public class AutoTiler
{
    
    public int[] tileSetIDs = null; //what tiles to choose from, eg 5,6,8 for Corridor
    public int[] tileSetIDWeights = null;
    public string tileSetName; // by name instead of ID
    public string[] tileLayerNames = null; //either this or tilelayerName are required
    public bool markAsDoodad;

    public bool markAsObstacle;
    public bool markAsEnemy;

    /// <summary>
    /// The constructor replaces null with a new empty group, and Apply writes nothing unless this
    /// group's Test passes.
    /// </summary>
    public GridTestGroup<TileGrid, Tile> testGroup; //null is fine
    public bool flipX;

    public bool flipY;
    public float flipXChance = 1f;
    public float flipYChance = 1f;
    /// <summary>
    /// Null means Apply leaves the tile's terrain as it is.
    /// </summary>
    public Tile.TerrainType? terrain = null;

    public AutoTiler(int[] tileSetIDs = null, string[] tileLayerNames = null,
        int[] tileSetIDWeights = null, bool markAsDoodad = false, bool markAsObstacle = false,
        GridTestGroup<TileGrid, Tile> testGroup = null, string tileLayerName = "",
        bool markAsEnemy = false, string tileSetName = "", bool flipX = false, bool flipY = false,
        float flipXChance = 1f, float flipYChance = 1f, Tile.TerrainType? terrain = null,
        bool includeHallways = true)
    {
        this.tileSetIDs = tileSetIDs;
        this.tileSetIDWeights = tileSetIDWeights;

        if (tileSetIDs == null)
        {
            this.tileSetIDs = new int[0];
        }
        this.tileLayerNames = tileLayerNames;

        if (tileLayerNames == null)
        {
            this.tileLayerNames = new string[0];
        }

        this.markAsDoodad = markAsDoodad;
        this.markAsObstacle = markAsObstacle;
        this.markAsEnemy = markAsEnemy;

        this.flipX = flipX;
        this.flipY = flipY;

        this.flipXChance = flipXChance;
        this.flipYChance = flipYChance;

        this.tileSetName = tileSetName;

        // When includeHallways is false, NotHallway is added to this group object, which is the
        // caller's own group when one was passed in.
        this.testGroup = testGroup;
        if (testGroup == null)
        {
            this.testGroup = new GridTestGroup<TileGrid, Tile>();
        }

        // The single tileLayerName is only a fallback: with tileLayerNames {"A"} and tileLayerName
        // "B", the tiler still writes only layer A, and an empty name adds no layer.
        if (tileLayerName != string.Empty && this.tileLayerNames.Length == 0)
        {
            this.tileLayerNames = new string[] { tileLayerName };
        }

        if (terrain != null)
            this.terrain = terrain;

        // A tiler that excludes hallways only applies where the tile is not in a hallway.
        if (!includeHallways)
            this.testGroup.Add(RoomStubTest.NotHallway);
    }   
    /// <summary>
    /// The offsets and counts are only passed on to the test group; the tile written is always
    /// tileGrid[row, col].
    /// </summary>
    public void Apply( TileGrid tileGrid, int row, int col,
            int rowOffset=0, int colOffset=0,
            int rowCount=0, int colCount=0 )
    {
        if (!testGroup.Test( tileGrid, 
            row, col,
            rowOffset, colOffset,
            rowCount, colCount )  )
        {
            return;
        }

        Tile tile = tileGrid[row, col];

        // Flags are only ever set to true here and never cleared, so applying several tilers to
        // one tile accumulates them.
        if (markAsEnemy)
        {
            tile.hasEnemy = true;
        }

        if(markAsObstacle)
            tile.obstacle = true;

        if(terrain != null)
            tile.terrain = terrain.Value;

        // With no layer names, only the flags and terrain above are written.
        for( int i = 0; i < tileLayerNames.Length; ++i )
        {

            if( tileSetIDs != null && tileSetIDs.Length > 0 )
            {
                tile.layers[tileLayerNames[i]].tileSetID=
                    tileSetIDs.GetRandomValue();

                // The name is written only together with an ID, so a tiler with no IDs never
                // changes a layer's tile set name.
                if( tileSetName != string.Empty )
                {
                    tile.layers[tileLayerNames[i]].tileSetName = tileSetName;
                }
            }
 
                // Both flips are always assigned, so even a tiler with flipX and flipY false
                // resets a previously flipped layer to unflipped.
                tile.layers[tileLayerNames[i]].flipX = flipX;

            
                tile.layers[tileLayerNames[i]].flipY = flipY;

            // The chance decides whether the flip is kept. With flipX true and flipXChance 0.25, a
            // Random.value of 0.6 exceeds it and turns the flip back off, while 0.2 keeps it. At
            // 1, or above 1 where this check is skipped, the flip always stays. Each layer rolls
            // on its own, so layers of one tile can differ.
            if (flipX && flipXChance <= 1 && UnityEngine.Random.value > flipXChance)
            {
                tile.layers[tileLayerNames[i]].flipX = !flipX;              
            }
            
            if (flipY && flipYChance <= 1 && UnityEngine.Random.value > flipYChance)
            {
                tile.layers[tileLayerNames[i]].flipY = !flipY;
            }

            
            if( markAsDoodad )
                tile.layers[tileLayerNames[i]].hasDoodad =
                    true;
        }
    }

    static internal AutoTiler _markAsEnemy;
    /// <summary>
    /// Created on first access and then shared, so changing a public field on the returned tiler
    /// changes it for every caller of this property.
    /// </summary>
    static public AutoTiler MarkAsEnemy
    {
        get 
        {
            if( _markAsEnemy == null )
            {
                // The eighth argument sets markAsEnemy. With no layers or IDs, Apply on this tiler
                // sets only hasEnemy.
                _markAsEnemy = new AutoTiler( 
                    null, null, null, false, false, null, string.Empty, true, string.Empty );
            }
            return _markAsEnemy;
        }
    }	

    static internal AutoTiler _markAsObstacle;
    static public AutoTiler MarkAsObstacle
    {
        get 
        {
            if( _markAsObstacle == null )
            {
                _markAsObstacle = new AutoTiler( 
                    null, null, null, false, true );
            }
            return _markAsObstacle;
        }
    }

    
	
    static internal AutoTiler _markFloorAsHasDoodad;
    static public AutoTiler MarkFloorAsHasDoodad
    {
        get
        {
            if( _markFloorAsHasDoodad == null )
            {
                // Passes markAsDoodad and the layer name "Floor". Apply sets hasDoodad on that
                // layer and, through the flip assignments, also sets its flipX and flipY to false.
                // The later layer presets follow the same pattern.
                _markFloorAsHasDoodad = new AutoTiler( 
                    null, null, null, true, false, null, "Floor", false, string.Empty );
            }
            return _markFloorAsHasDoodad;
        }
    }

    static internal AutoTiler _markFloorDoodadAsHasDoodad;
    static public AutoTiler MarkFloorDoodadAsHasDoodad
    {
        get
        {
            if( _markFloorDoodadAsHasDoodad == null )
            {
                _markFloorDoodadAsHasDoodad = new AutoTiler( 
                    null, null, null, true, false, null, "FloorDoodad", false, string.Empty );
            }
            return _markFloorDoodadAsHasDoodad;
        }
    }
    

    static internal AutoTiler _markFloorDoodad2AsHasDoodad;
    static public AutoTiler MarkFloorDoodad2AsHasDoodad
    {
        get
        {
            if( _markFloorDoodad2AsHasDoodad == null )
            {
                _markFloorDoodad2AsHasDoodad = new AutoTiler( 
                    null, null, null, true, false, null, "FloorDoodad2", false, string.Empty );
            }
            return _markFloorDoodad2AsHasDoodad;
        }
    }
    

    static internal AutoTiler _markFloorDoodad3AsHasDoodad;
    static public AutoTiler MarkFloorDoodad3AsHasDoodad
    {
        get
        {
            if( _markFloorDoodad3AsHasDoodad == null )
            {
                _markFloorDoodad3AsHasDoodad = new AutoTiler( 
                    null, null, null, true, false, null, "FloorDoodad3", false, string.Empty );
            }
            return _markFloorDoodad3AsHasDoodad;
        }
    }

    static internal AutoTiler _WallDoodad;
    static public AutoTiler WallDoodad
    {
        get
        {
            if (_WallDoodad == null)
            {
                _WallDoodad = new AutoTiler(
                    null, null, null, true, false, null, "WallDoodad", false, string.Empty);
            }
            return _WallDoodad;
        }
    }

    static internal AutoTiler _WallDoodad2;

    static public AutoTiler WallDoodad2
    {
        get
        {
            if (_WallDoodad2 == null)
            {
                _WallDoodad2 = new AutoTiler(
                    null, null, null, true, false, null, "WallDoodad2", false, string.Empty);
            }
            return _WallDoodad2;
        }
    }

    static internal AutoTiler _WallDoodad3;
    static public AutoTiler WallDoodad3
    {
        get
        {
            if (_WallDoodad3 == null)
            {
                _WallDoodad3 = new AutoTiler(
                    null, null, null, true, false, null, "WallDoodad3", false, string.Empty);
            }
            return _WallDoodad3;
        }
    }

    static internal AutoTiler _markWallDoodad4AsHasDoodad;
    static public AutoTiler MarkWallDoodad4AsHasDoodad
    {
        get
        {
            if (_markWallDoodad4AsHasDoodad == null)
            {
                _markWallDoodad4AsHasDoodad = new AutoTiler(
                    null, null, null, true, false, null, "WallDoodad4", false, string.Empty);
            }
            return _markWallDoodad4AsHasDoodad;
        }
    }

    static internal AutoTiler _pit;
    static public AutoTiler Pit
    {
        get
        {
            if( _pit == null )
            {
                // Only the terrain argument is set, so Apply writes tile.terrain as Pit and
                // touches no layer.
                _pit = new AutoTiler(
                    null, null, null, false, false, null, string.Empty, false, string.Empty,
                    false, false, 1f, 1f, Tile.TerrainType.Pit );
            }
            return _pit;
        }
    }   

}
