/*
 * Holds Tile references in a row-by-column grid and adds terrain finishing, per-layer vertex
 * building, counting helpers and Unity serialization. Writing through the indexer stamps each
 * tile's row and col, which also restores those non-serialized fields after loading.
 * OnBeforeSerialize flattens non-null tiles into the parallel tiles and tilePos arrays, and
 * OnAfterDeserialize rebuilds the grid from them. InitLayerVertices creates one LayerVertexData
 * per layer name and calls InitVertices for each. InitVertices uses SkipTile to choose which tiles
 * get a quad and records where each tile set's quads start.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

// acts as a container for a 2D array of Tiles
// or the default 2D data structure for representing
// the environment in our RPG
[Serializable]
public class TileGrid : Grid<Tile>, ISerializationCallbackReceiver {
  /// <summary>
  /// Filled only in OnBeforeSerialize; tilePos[i] holds the row and column of tiles[i] as x and y.
  /// </summary>
  public Tile[] tiles;
  public Vector2[] tilePos;
  /// <summary>
  /// Null until InitLayerVertices runs; after that it is rebuilt only when that method is forced.
  /// </summary>
  [NonSerialized]
  public Dictionary<string, LayerVertexData> layerVertexData;
  protected TileGrid() {}
  public TileGrid(int row, int col) {
    InitTileArray(row, col, true);
  }
  /// <summary>
  /// Each tile is cloned with the Tile copy constructor, so the two grids do not share tiles; null
  /// cells stay null.
  /// </summary>
  public TileGrid(TileGrid incomingTileGrid) {
    InitTileArray(incomingTileGrid.RowCount, incomingTileGrid.ColCount, true);
    for(int row = 0; row < RowCount; row++) {
      for(int col = 0; col < ColCount; col++) {
        if (incomingTileGrid[row, col] == null) { continue; }
        this[row, col] = new Tile(incomingTileGrid[row, col]);
      }
    }
  }
  
  /// <summary>
  /// Dimension 0 is rows and 1 is columns, matching TMXFile's tileMap[height, width].
  /// </summary>
  public TileGrid(Tile[,] tileMap) {
    InitTileArray(tileMap.GetLength(0), tileMap.GetLength(1), true);
    for(int row = 0; row < RowCount; row++) {
      for(int col = 0; col < ColCount; col++) {
        if (tileMap[row, col] == null) { continue; }
        this[row, col] = new Tile(tileMap[row, col]);
      }
    }
  }
  public int ValidTileCount {
    get{ return GetValidTileCount(); }
  }

  /// <summary>
  /// x is the row and y the column. A non-null value gets its row and col overwritten, even if the
  /// same tile also sits in another grid.
  /// </summary>
  public override Tile this[int x, int y] {
    get {
      return grid[x,y];
    }
    set {
      grid[x,y] = value;
      if (value != null) {
        grid[x,y].row = x;
        grid[x,y].col = y;
      }
    }
  }
  /// <summary>
  /// Replaces the grid with an all-null array of the given size. Deserialization passes false so
  /// tiles and tilePos survive long enough to be read back.
  /// </summary>
  private void InitTileArray(int row, int col, bool clearSerializedArrays = true) {
    _rowCount = row;
    _colCount = col;
    grid = new Tile[row,col];
    if (clearSerializedArrays) {
      tilePos = null;
      tiles = null;
    }
  }
  public bool IsValidTile(int row, int col) {
    if (InBounds(row, col) && this[row, col] != null) { return true; }
    return false;
  }
  /// <summary>
  /// Returns true when a tile has nothing to draw on the named layer: Overlay needs an overlay,
  /// Wall, Pit and Floor need that terrain, and the doodad, SubFloor and Debug layers need a
  /// nonzero tileSetID. For example, a Floor tile is skipped on Wall and drawn on Floor.
  /// </summary>
  public static bool SkipTile(Tile curTile, string tileLayerName) {
    if (curTile == null || curTile.layers == null || curTile.layers.ContainsKey(tileLayerName) == false) {
      return true;
    } 
    if (tileLayerName == "Overlay" && curTile.overlay == Tile.OverlayType.None) { return true; }
    if (tileLayerName == "Wall" && curTile.terrain != Tile.TerrainType.Wall) { 
      return true; 
    }
    if (tileLayerName == "Pit" && curTile.terrain != Tile.TerrainType.Pit) { return true; }
    if (tileLayerName == "Floor" && curTile.terrain != Tile.TerrainType.Floor) { 
      return true; 
    }
    if (tileLayerName == "SubFloor" || tileLayerName == "WallDoodad" || tileLayerName == "WallDoodad2" || tileLayerName == "WallDoodad3" || tileLayerName == "WallDoodad4" || tileLayerName == "FloorDoodad" || tileLayerName == "FloorDoodad2" || tileLayerName == "FloorDoodad3" || tileLayerName == "Debug" || tileLayerName == "OverlayDoodad" ) {
      if (curTile.layers[tileLayerName].tileSetID == 0) { return true; }
    }
    return false;
  }

  /// <summary>
  /// Example: a 3x4 grid with top 1 and left 2 becomes 4x6, and old (0,0) lands at (1,2); new cells
  /// stay null. Tiles are moved, not cloned, so their row and col now give padded positions even
  /// when read through this grid.
  /// </summary>
  public TileGrid Padd(int topPadding = 0, int rightPadding = 0, int botPadding = 0, int leftPadding = 0) {
    int oldRowCount = RowCount;
    int oldColCount = ColCount;
    int newRowCount = oldRowCount + topPadding + botPadding;
    int newColCount = oldColCount + leftPadding + rightPadding;
    TileGrid paddedTileGrid = new TileGrid(newRowCount, newColCount);
    for(int r = 0; r < oldRowCount; r++) {
      for(int c = 0; c < oldColCount; c++) {
        paddedTileGrid[r + topPadding, c + leftPadding] = this[r, c];
      }
    }
    return paddedTileGrid;
  }

  /// <summary>
  /// Scans Floor and Pit tiles from row wallHeight downward, looking up to wallHeight + 1 rows
  /// above each for another Floor or Pit. If none is found, the wallHeight rows directly above
  /// become Wall. If one is found past at least one other row, every row up to wallHeight + 1 above
  /// becomes Floor. Example with wallHeight 2 and a floor at row 5: no floor in rows 4, 3, 2 makes
  /// rows 4 and 3 Wall; a floor at row 3 makes rows 4, 3 and 2 Floor.
  /// </summary>
  public void FinalizeTerrain() {
    Tile curTile, checkTile;
    int tileStart = WallGenerator.wallHeight;
    int adjacentTiles;
    bool wall;
    for(int row = tileStart; row < RowCount; row++) {
        for(int col = 0; col < ColCount; col++) {
            curTile = this[row, col];
            if (curTile==null || (curTile.terrain!= Tile.TerrainType.Floor && curTile.terrain != Tile.TerrainType.Pit)) { continue; }

            wall = true;
            adjacentTiles = 0;
            for(int checkrow = 1; checkrow < WallGenerator.wallHeight + 2 && row - checkrow >= 0; checkrow++) {
              // For rows between wallHeight and wallHeight + 1, the lookup stops at row 0.
              checkTile = this[row - checkrow, col];
              if (checkTile != null) {
                if (checkTile.terrain == Tile.TerrainType.Floor || checkTile.terrain == Tile.TerrainType.Pit) {
                    wall = false;
                    break;
                }
              }
              adjacentTiles++;
            }
            
            // Row minus wallHeight is never negative here because the scan starts at row
            // wallHeight.
            if (wall == true) { 
              for(int padding = 1; padding < WallGenerator.wallHeight + 1; padding++) {
                  if (this[row-padding, col] == null) { this[row-padding, col] = new Tile(Tile.TerrainType.Wall); }
                  else { this[row-padding, col].terrain = Tile.TerrainType.Wall; } 
              }

            }
            else if (adjacentTiles > 0) {
              for(int padding = 1; padding < WallGenerator.wallHeight + 2 && row - padding >= 0; padding++) {
                  if (this[row-padding, col] == null) { this[row-padding, col] = new Tile(Tile.TerrainType.Floor); }
                  else { this[row-padding, col].terrain = Tile.TerrainType.Floor; }
                  
              }
            }
        }
    }
  }

    // forceTileSet overrides tile properties to use one tile set default tile set per tile layer
    // forceVertexUpdate rebuilds each tile instance's vertices
  public void InitLayerVertices(bool forceVertexUpdate = false, string forceTileSet = "") {
    // Returns early once built unless forceVertexUpdate is set. Clearing first means every layer
    // gets a new LayerVertexData, so tile set names and start indices never carry over from a
    // previous build.
    if (layerVertexData != null && !forceVertexUpdate) { return; }
        if (layerVertexData == null) { layerVertexData = new Dictionary<string, LayerVertexData>(); }
        layerVertexData.Clear();

        for(int i = 0; i < Tile.tileLayerNames.Length; i++) {
          if (!layerVertexData.ContainsKey(Tile.tileLayerNames[i] )) { layerVertexData[Tile.tileLayerNames[i] ] = new LayerVertexData(); }
          string tileLayerName = Tile.tileLayerNames[i];
          // The entry must exist before InitVertices runs, because InitVertices writes tile set
          // names and start indices into it.
          layerVertexData[tileLayerName].vertices = InitVertices(tileLayerName, forceTileSet);
        }
        return;
    }

    /// <summary>
    /// Builds the layer's vertex array with four vertices per drawn tile, in row-major order.
    /// subMeshIndices maps each tile set name to the first vertex index of each of its quads.
    /// </summary>
    public Vector3[] InitVertices(string tileLayerName, string forceTileSet = "") {
        List<Vector3> verticesList = new List<Vector3>();

        int subMeshOffset = 0;
        
        for(int row = 0; row < RowCount; row++) {
            for(int col = 0; col < ColCount; col++) {
                if (SkipTile(this[row, col], tileLayerName)) { continue; }
                // Corners go top-right, bottom-right, top-left, bottom-left with y = -row, so the
                // tile at row 2, col 3 gives (4,-2), (4,-3), (3,-2), (3,-3).
                Vector3[] testVert = new Vector3[]{new Vector3(col+1, -row, 0),
                new Vector3(col+1, -row+-1, 0),
                new Vector3(col, -row, 0),
                new Vector3(col, -row+-1, 0)};
                verticesList.AddRange(testVert);
                // Each layer overwrites this, so after a full rebuild a tile keeps the quad from
                // the last layer in tileLayerNames that drew it.
                this[row, col].vertices = testVert;

                string tileSetName;
                if (forceTileSet != string.Empty) { tileSetName = forceTileSet;}
                else { tileSetName = this[row, col].layers[tileLayerName].tileSetName; }
                layerVertexData[tileLayerName].tileSetNames.Add(tileSetName);
                // init index into dictionary
                if (!layerVertexData[tileLayerName].subMeshIndices.ContainsKey(tileSetName)) { layerVertexData[tileLayerName].subMeshIndices[tileSetName] = new List<int>();}
                // Only drawn tiles are counted, so the third drawn quad starts at vertex 8
                // whatever its grid position.
                layerVertexData[tileLayerName].subMeshIndices[tileSetName].Add(subMeshOffset * 4);
                subMeshOffset++;
            }
        }
        
        return verticesList.ToArray();
    }
    public void OnBeforeSerialize() {
      List<Vector2> tempTilePos = new List<Vector2>();
      List<Tile> tempTiles = new List<Tile>();
    for(int row = 0; row < _rowCount; row++) {
      for(int col = 0; col < _colCount; col++) {
        if(this[row, col] != null) {
          tempTilePos.Add(new Vector2(row,col));
          tempTiles.Add(this[row,col]);
        }
      }
    }
    tiles = tempTiles.ToArray();
    tilePos = tempTilePos.ToArray();
  
    }

    public void OnAfterDeserialize() {
      // Assigning through the indexer restores each tile's non-serialized row and col.
      InitTileArray(_rowCount, _colCount, false);
      for(int i = 0; i < tiles.Length; i++) {
        this[(int)tilePos[i].x, (int)tilePos[i].y] = tiles[i];
      }
  

    }
  
  public static void AssignRoomToTiles(TileGrid curTileGrid, Room room) {
  }
  
  /// <summary>
  /// Writes one character per cell, '-' for null, using the enum's integer value, or x where the
  /// chosen flag is set. An unknown option logs and returns without printing. The hasdoodad option
  /// with a layer name and the tilesetid option index layers directly, so that name must be a key.
  /// </summary>
  public void Print(string layerName = "terrain", string tileLayerName = "") {
    if (grid == null) {
      Debug.Log("Null TileGrid");
      return;
    }
    string output = string.Empty;
    for(int row = 0; row < RowCount; row++) {
      for(int col = 0; col < ColCount; col++) {

        if (this[row, col] == null) {
          output += "-";
          continue;
        }

        switch(layerName.ToLower()) {
          //options for visual output of TileGrid

          case "terrain" : 
            output += ((int)this[row, col].terrain);
            break;
          case "connection" : 
            output += ((int)this[row, col].connection);
            break;
          case "overlay" : 
            output += ((int)this[row, col].overlay);
            break;
          case "obstacle" :
            if (!this[row, col].obstacle) { output += ((int)this[row, col].terrain); }
            else { output += "x"; }
            break;
          case "hasenemy" :
            bool hasEnemy = false;
            hasEnemy = this[row, col].hasEnemy;
            
            if(hasEnemy) { output += "x";}
            else { output += ((int)this[row, col].terrain); }
            break;
          case "hasdoodad" :
            bool hasDoodad = false;
            if (tileLayerName != string.Empty) {
              hasDoodad = this[row,col].layers[tileLayerName].hasDoodad;
            } else { hasDoodad = this[row, col].hasDoodad; }

            if(hasDoodad) { output += "x";}
            else { output += ((int)this[row, col].terrain); }
            break;
          case "tilesetid" :
            output+=Convert.ToInt32(this[row, col].layers[tileLayerName].tileSetID);
            break;
          default :
            Debug.Log("Invalid tileGrid print option");
            return;
        }
      }
      output += "\n";
    }
    Debug.Log(output);

  }

  public void PrintTileCount(string layerName = "terrain") {
    if (grid == null) {
      Debug.Log("Null TileGrid");
      return;
    }
    int validTiles = 0;
    for(int row = 0; row < RowCount; row++) {
      for(int col = 0; col < ColCount; col++) {

        if (this[row, col] == null) {
          continue;
        }
        validTiles++;
      }
    }
    Debug.Log("Non null tile count: "+validTiles);
  }
  
  /// <summary>
  /// &amp;&amp; binds tighter than ||, so an empty grid returns 0 early only when both counts are
  /// zero.
  /// </summary>
  public int GetValidTileCount() {
    if (grid == null || RowCount == 0 && ColCount == 0) {
      return 0;
    }
    int validTiles = 0;
    for(int row = 0; row < RowCount; row++) {
      for(int col = 0; col < ColCount; col++) {
        
        if (this[row, col] == null) {
          continue;
        }
        validTiles++;
      }
    }
    return validTiles;
  }

  /// <summary>
  /// Step i reaches the tile i offsets away, adding offset.x to the row and offset.y to the column;
  /// step 0 is the start tile, skipped by default. With endOnFailure the count stops at the first
  /// missing tile or failed test, giving the run length. Otherwise it counts all matches within
  /// maxTiles steps, which is 39 tiles by default when the start is excluded.
  /// </summary>
  public int CountTilesInDir(int row, int col, Func<Tile, bool> comparisonFunc, MapOrdinalDirections dir, bool excludeFirstTile = true, int maxTiles = 40, bool endOnFailure = true) {
    int tileCount = 0;
    Vector2 dirOffset = Globals.GetDirectionalOffset(dir);
    for(int i = 0; i < maxTiles; i++) {
      if (i == 0 && excludeFirstTile) { continue; }
      Vector2 offset = i * dirOffset;
      int rowOffset =  (int)(row + offset.x);
      int colOffset = (int)(col + offset.y);
      if (!IsValidTile(rowOffset, colOffset)) {
        if (endOnFailure) { return tileCount; }
        continue;
      }
      if(!comparisonFunc(this[rowOffset, colOffset])) {
        if (endOnFailure) { return tileCount; }
        continue;
      }
      tileCount++;
    }
    return tileCount;
  }
}
