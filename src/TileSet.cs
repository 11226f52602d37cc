/*
 * Maps tile-map data (terrain, overlays and paths) to 1-based tile indices in a texture atlas,
 * then to atlas grid positions and UV coordinates. GetTileSet keeps one cached instance per name,
 * built by Factory as a named subclass; the constructor calls the virtual InitTileSetMappings,
 * then loads the material and derives the atlas size. GetTilePositionInGrid is the entry point: a
 * layer whose stored ID is zero is resolved through OverlayTypeToTileSetID or
 * TerrainTypeToTileSetID. Those dispatch to wall, floor, path and pit rules that inspect
 * neighbours through CheckAdjacentTiles and GetAdjacentTerrainDirs. Most of these methods come in
 * two overloads, one for TileGrid and one for a raw Tile[,], with small differences between them.
 * Choices are random, and some Tile fields (flip flags, path, SubFloor ID) are written as side
 * effects, so resolving the same tile twice can give different IDs.
 */
using Chaos;
using Chaos.ArrayExtensions;
using Chaos.EnumExtensions;
using Chaos.TileMapExtensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Unity's Serializable attribute covers the public instance fields only; static fields and the
/// Dictionary fields are not serialized by Unity's serializer.
/// </summary>
[System.Serializable]
public class TileSet {

	/// <summary>
	/// Ten names, each with a matching case in Factory; Factory also accepts Prison, Minimap,
	/// MetaData, Forest and Castle names that are not in this list.
	/// </summary>
	public static string[] tileSetNames = new string[] {
		"CastleBaseTileSet",
		"EarthTileSet",
		"IceTileSet",
		"FireTileSet",
		"HomeTileSet",
		"MuseumTileSet",
		"PlazaTileSet",
		"AirTileSet",
		"LightningTileSet",
		"FinalBossTileSet"
	};

	/// <summary>
	/// Name-to-instance cache, created lazily by GetTileSet and null until its first call.
	/// </summary>
	public static Dictionary<string, TileSet> tileSets;
	public static string defaultTileSetName = "CastleBaseTileSet";

	/// <summary>
	/// Keeps the string exactly as passed to the constructor, with any folder path and ".png"
	/// suffix still attached.
	/// </summary>
	public string name;
	/// <summary>
	/// Read only by the TileGrid overload of GetTilePositionInGrid, where true forces stored
	/// non-zero IDs to be resolved again.
	/// </summary>
	public bool processNonZeroTileSetIDs;

	/// <summary>
	/// Atlas image size divided by tiles per row or column; equals tileWidth and tileHeight
	/// whenever the divisions are exact.
	/// </summary>
	public int horizontalCellCount;
	public int verticalCellCount;

	/// <summary>
	/// Size of one tile as a fraction of the texture, in UV units: 16 px tiles on a 256 px texture
	/// give 0.0625.
	/// </summary>
	public float cellWidth;
	public float cellHeight;

	public int imageWidth;
	public int imageHeight;

	/// <summary>
	/// Tile size in atlas pixels; width, height and the cell sizes are all derived from these two
	/// values.
	/// </summary>
	public int tileWidth = 16; //pixels
	public int tileHeight = 16; //pixels

	/// <summary>
	/// A tenth of a pixel in UV units, used by GetUVFromTilePosition to inset each quad's UVs.
	/// </summary>
	private float pixelOffsetWidth;
	private float pixelOffsetHeight;

	/// <summary>
	/// Number of tiles per atlas row and column; width is the divisor that turns a 1-based tile ID
	/// into a grid row and column.
	/// </summary>
	public int width;  //TileSize in Width
	public int height; //TileSize in Height

	/// <summary>
	/// Chance that a fully surrounded floor tile uses a variation tile instead of a plain one: the
	/// roll Random.value &gt;= 0.97 succeeds about 3% of the time.
	/// </summary>
	public float floorVarChance = 0.03f;
	public int firstID = 1; //Usually the lowest ID, just to be sure

	/// <summary>
	/// Atlas material; its mainTexture gives the image size read by the constructor.
	/// </summary>
	public Material material;
	
	/// <summary>
	/// Created empty by the constructor; stays null if the material fails to load.
	/// </summary>
	public Dictionary<int, TileSetMetaData> metaData;

	/// <summary>
	/// Floor pieces used by FloorToTileSetID: arrays hold interchangeable choices picked at random,
	/// while single ints are fixed corner pieces.
	/// </summary>
	public int[] floorTiles;
	public int[] topFloorTiles;
	public int[] botFloorTiles;
	public int[] leftFloorTiles;
	public int[] rightFloorTiles;
	public int[] floorVarTiles;
	/// <summary>
	/// Outer corners, picked when two adjacent cardinal sides are not floor.
	/// </summary>
	public int topLeftFloorTile;
	public int topRightFloorTile;
	public int botLeftFloorTile;
	public int botRightFloorTile;
	/// <summary>
	/// Inner corners, picked when all four cardinal neighbours are floor but one diagonal is not.
	/// </summary>
	public int topLeftCornerFloorTile;
	public int topRightCornerFloorTile;
	public int botLeftCornerFloorTile;
	public int botRightCornerFloorTile;

	/// <summary>
	/// Records which stage produced the last FloorToTileSetID(TileGrid) result, with -1 meaning
	/// that stage found nothing. All three are reset at the start of each call and written only by
	/// that overload.
	/// </summary>
	private int curPitFloorTileSetID = -1;
	private int curPathFloorTileSetID = -1;
	private int curPitOverrideTileSetID = -1;

	/// <summary>
	/// Keyed by Tile.pathTileSetID; a key with "-pit" appended, if present, supplies the matching
	/// SubFloor piece.
	/// </summary>
	public Dictionary<string, PathTileSet> pathTileSets;

	/// <summary>
	/// Wall pieces, chosen by how many rows lie between a wall tile and the floor beneath it; the
	/// side and corner pieces serve OverlayTypeToTileSetID.
	/// </summary>
	public int[] wallTiles;
	public int[] lowerWallTiles;
	public int[] midWallTiles;
	public int[] topWallTiles;
	public int[] topWallOverlayTiles;
	public int[] botWallTiles;
	public int[] rightWallTiles;
	public int[] leftWallTiles;
	public int topLeftWallTile;
	public int topRightWallTile;
	public int bottomLeftWallTile;
	public int bottomRightWallTile;
	public int topLeftCornerTile;
	public int topRightCornerTile;
	public int bottomLeftCornerTile;
	public int bottomRightCornerTile;
	/// <summary>
	/// Fallback ID for unknown terrain and overlay values, and for layers that have nothing to
	/// draw.
	/// </summary>
	public int transparentTile;
	public int blackTile;

	/// <summary>
	/// Deep pit interior, used once a pit tile has three or more pit tiles stacked above it.
	/// </summary>
	public int[] pitTiles;
	public int[] overlayTiles;

	/// <summary>
	/// Floor pieces bordering a pit, chosen by PitFloorToTileSetID from which cardinal neighbours
	/// are pit.
	/// </summary>
	public int[] platformTopTiles;
	public int[] platformBotTiles;
	public int[] platformRightTiles;
	public int[] platformLeftTiles;

	public int platformTopLeftTile;
	public int platformTopRightTile;
	public int platformBotLeftTile;
	public int platformBotRightTile;

	/// <summary>
	/// Vertical face drawn down into a pit: top, middle and lower rows for the first three pit
	/// tiles below its upper edge.
	/// </summary>
	public int[] platformTopWallTiles;
	public int[] platformMidWallTiles;
	public int[] platformLowerWallTiles;

	/// <summary>
	/// Floor pieces for a pit that touches only diagonally (outer platform corners) or that meets a
	/// wall beside the floor tile.
	/// </summary>
	public int topLeftPlatformFloorTile;
	public int topRightPlatformFloorTile;
	public int botLeftPlatformFloorTile;
	public int botRightPlatformFloorTile;
	public int leftPlatformNorthWallTile;
	public int rightPlatformNorthWallTile;
	public int platformEastWallTile;
	public int platformWestWallTile;
	public int leftPlatformWallTile;
	public int rightPlatformWallTile;

	/// <summary>
	/// Any entry may be picked when a tile's pitOverrideType is set; the type's own value does not
	/// affect the choice.
	/// </summary>
	public int[] pitOverrideTiles;

	/// <summary>
	/// Used instead of platformTopWallTiles for the top pit row when AdjTileTest.WallNorth passes
	/// in PitToTileSetIDSubFunction.
	/// </summary>
	public int[] platformWallTransitionTiles;

	/// <summary>
	/// Expects the atlas name, optionally with a folder prefix and ".png"; the material is looked
	/// up under Assets/Materials/TileSets by its bare name.
	/// </summary>
	public TileSet(string tileSetMaterialName) {
		// Created before InitTileSetMappings runs, so an override can add path sets to it.
		this.pathTileSets = new Dictionary<string, PathTileSet>();
		// A virtual call from a constructor runs the most derived override before the subclass
		// constructor body, so overrides must not rely on subclass fields set in that body or on
		// the material loaded below.
		this.InitTileSetMappings();

		this.name = tileSetMaterialName;
		// Example: "Tiles/EarthTileSet.png" loses its extension and then its folder, leaving
		// "EarthTileSet".
		tileSetMaterialName = tileSetMaterialName.Replace(".png", string.Empty);
		if (tileSetMaterialName.Contains("/")) {
			tileSetMaterialName = tileSetMaterialName.Substring(tileSetMaterialName.LastIndexOf("/") + 1);
		}

		this.material = ChaosBundle.Get<Material>("Assets/Materials/TileSets/" + tileSetMaterialName + ".mat");
		// On failure the constructor returns early, so width, height, the cell sizes and the pixel
		// offsets keep their zero defaults and metaData stays null.
		if (this.material == null) {
			UnityEngine.Debug.Log("Unable to load TileSet material: " + tileSetMaterialName);
			return;
		}

		this.imageWidth = this.material.mainTexture.width;
		this.imageHeight = this.material.mainTexture.height;

		// Integer division: a 256x128 image with 16 px tiles gives width 16 and height 8, and any
		// leftover pixels that do not fill a whole tile are ignored.
		this.width = this.imageWidth / this.tileWidth;
		this.height = this.imageHeight / this.tileHeight;

		this.metaData = new Dictionary<int, TileSetMetaData>();

		//Calculate this data once
		this.horizontalCellCount = this.imageWidth / this.width;
		// Continuing the 256x128 example: horizontalCellCount = 256 / 16 = 16 and
		// verticalCellCount = 128 / 8 = 16.
		this.verticalCellCount = this.imageHeight / this.height;

		// The cast to float avoids integer division, which would make both values zero.
		this.cellWidth = this.tileWidth / (float)(this.imageWidth);
		this.cellHeight = this.tileHeight / (float)(this.imageHeight);

		//offset texture size, solves an extra pixel bleeding bug
		this.pixelOffsetWidth = 0.1f / this.imageWidth;
		// With a 256 px texture the inset is 0.1 / 256, about 0.00039 UV, keeping samples just
		// inside the tile so neighbouring tiles do not bleed in.
		this.pixelOffsetHeight = 0.1f / this.imageHeight;
	}

	/// <summary>
	/// Returns the cached instance for a name, building it on the first request. The cache is a
	/// static dictionary with no locking.
	/// </summary>
	public static TileSet GetTileSet(string tileSetName) {
		if (TileSet.tileSets == null) {
			TileSet.tileSets = new Dictionary<string, TileSet>();
		}
		// Factory returns null for an unknown name, and that null is cached as well, so later
		// calls return null without trying again.
		if (!TileSet.tileSets.ContainsKey(tileSetName)) {
			TileSet.tileSets[tileSetName] = TileSet.Factory(tileSetName);
		}
		return tileSets[tileSetName];
	}

	/// <summary>
	/// Maps an atlas name to the subclass that owns its tile mappings; any name without a case
	/// returns null.
	/// </summary>
	public static TileSet Factory(string tileSetMaterialName) {
		TileSet tileSet = null;
		switch (tileSetMaterialName) {
			case "PrisonTileSet":
				tileSet = new PrisonTileSet(tileSetMaterialName);
				break;
			case "MinimapTileSet":
				tileSet = new MinimapTileSet(tileSetMaterialName);
				break;
			case "MetaDataTileSet":
				// The metadata atlas alone takes an extra argument, a display mode fixed here to
				// Doodad.
				tileSet = new MetaDataTileSet(tileSetMaterialName, MetaDataTileSet.DisplayMode.Doodad);
				break;
			case "ForestTileSet":
				tileSet = new ForestTileSet(tileSetMaterialName);
				break;
			// The "CastleTileSet" name also builds a PrisonTileSet; only the name passed in, and
			// so the material loaded, differs from the "PrisonTileSet" case.
			case "CastleTileSet":
				tileSet = new PrisonTileSet(tileSetMaterialName);
				break;
			case "CastleBaseTileSet":
				tileSet = new CastleBaseTileSet(tileSetMaterialName);
				break;
			case "EarthTileSet":
				tileSet = new EarthTileSet(tileSetMaterialName);
				break;
			case "IceTileSet":
				tileSet = new IceTileSet(tileSetMaterialName);
				break;
			case "FireTileSet":
				tileSet = new FireTileSet(tileSetMaterialName);
				break;
			case "HomeTileSet":
				tileSet = new HomeTileSet(tileSetMaterialName);
				break;
			case "MuseumTileSet":
				tileSet = new MuseumTileSet(tileSetMaterialName);
				break;
			case "PlazaTileSet":
				tileSet = new PlazaTileSet(tileSetMaterialName);
				break;
			case "AirTileSet":
				tileSet = new AirTileSet(tileSetMaterialName);
				break;
			case "LightningTileSet":
				tileSet = new LightningTileSet(tileSetMaterialName);
				break;
			case "FinalBossTileSet":
				tileSet = new FinalBossTileSet(tileSetMaterialName);
				break;
		}

		return tileSet;
	}

	/// <summary>
	/// Base mappings: wallTiles becomes IDs 66 to 71 (Range(66, 6)), and every other tile array
	/// stays null unless an override assigns it.
	/// </summary>
	public virtual void InitTileSetMappings() {
		this.wallTiles = Enumerable.Range(66, 6).ToArray<int>();
		// Assigns the same array object, not a copy, so writing into the elements of one changes
		// the other.
		this.platformWallTransitionTiles = this.wallTiles;
	}

	/// <summary>
	/// Classifies a tile by which neighbours satisfy comparisonFunc, giving one of the edge, corner
	/// or Center floor types; a position outside the grid gives None.
	/// </summary>
	public static Tile.FloorType GetFloorType(TileGrid tileGrid, int row, int col, Func<Tile, bool> comparisonFunc) {
		if (!tileGrid.IsValidTile(row, col)) {
			return Tile.FloorType.None;
		}

		MapOrdinalDirections adjacentOrdinalDirs = TileSet.CheckAdjacentTiles(row, col, tileGrid, comparisonFunc);
		MapDirections adjacentDirs = Globals.OrdinalToCardinalDir(adjacentOrdinalDirs);
		// Relies on each Tile.FloorType value equalling the matching MapDirections flag
		// combination, so the cardinal set of matching neighbours converts directly into a shape.
		Tile.FloorType mapType = (Tile.FloorType)adjacentDirs;

		// A tile whose cardinal combination maps to Center becomes an inner corner when a diagonal
		// neighbour fails the test. Diagonals are checked NW, NE, SW, SE, and the first missing
		// one wins.
		if (mapType == Tile.FloorType.Center) {
			if (!adjacentOrdinalDirs.HasFlag(MapOrdinalDirections.NorthWest)) {
				return Tile.FloorType.TopLeftCorner;
			} else if (!adjacentOrdinalDirs.HasFlag(MapOrdinalDirections.NorthEast)) {
				return Tile.FloorType.TopRightCorner;
			} else if (!adjacentOrdinalDirs.HasFlag(MapOrdinalDirections.SouthWest)) {
				return Tile.FloorType.BotLeftCorner;
			} else if (!adjacentOrdinalDirs.HasFlag(MapOrdinalDirections.SouthEast)) {
				return Tile.FloorType.BotRightCorner;
			}
		}

		return mapType;
	}

	/// <summary>
	/// Unions the single-terrain results: with { Pit, Wall }, a direction is set if that neighbour
	/// is either terrain.
	/// </summary>
	public static MapOrdinalDirections GetAdjacentTerrainDirs(int tileRow, int tileCol, TileGrid tileGrid, Tile.TerrainType[] targetTerrains) {
		MapOrdinalDirections result = MapOrdinalDirections.None;
		for(int i=0; i<targetTerrains.Length; i++) {
			result |= TileSet.GetAdjacentTerrainDirs(tileRow, tileCol, tileGrid, targetTerrains[i]);
		}

		return result;
	}

	/// <summary>
	/// Sets one MapOrdinalDirections flag for each of the eight neighbours whose terrain equals
	/// targetTerrain. Neighbours outside the grid and null tiles count as not matching, so edge
	/// tiles never report outward directions.
	/// </summary>
	public static MapOrdinalDirections GetAdjacentTerrainDirs(int tileRow, int tileCol, TileGrid tileGrid, Tile.TerrainType targetTerrain = Tile.TerrainType.Floor) {
		MapOrdinalDirections adjacentDirs = MapOrdinalDirections.None;
		int columns = tileGrid.ColCount;
		int rows = tileGrid.RowCount;

		//South
		if (tileRow < rows - 1 && tileGrid[tileRow + 1, tileCol] != null && tileGrid[tileRow + 1, tileCol].terrain == targetTerrain) {
			adjacentDirs |= MapOrdinalDirections.South;
		}

		//North
		if (tileRow > 0 && tileGrid[tileRow - 1, tileCol] != null && tileGrid[tileRow - 1, tileCol].terrain == targetTerrain) {
			adjacentDirs |= MapOrdinalDirections.North;
		}

		//West
		if (tileCol > 0 && tileGrid[tileRow, tileCol - 1] != null && tileGrid[tileRow, tileCol - 1].terrain == targetTerrain) {
			adjacentDirs |= MapOrdinalDirections.West;
		}

		//East
		if (tileCol < columns - 1 && tileGrid[tileRow, tileCol + 1] != null && tileGrid[tileRow, tileCol + 1].terrain == targetTerrain) {
			adjacentDirs |= MapOrdinalDirections.East;
		}

		//southwest
		if (tileRow < rows - 1 && tileCol > 0 && tileGrid[tileRow + 1, tileCol - 1] != null && tileGrid[tileRow + 1, tileCol - 1].terrain == targetTerrain) {
			adjacentDirs |= MapOrdinalDirections.SouthWest;
		}

		//southeast
		if (tileRow < rows - 1 && tileCol < columns - 1 && tileGrid[tileRow + 1, tileCol + 1] != null && tileGrid[tileRow + 1, tileCol + 1].terrain == targetTerrain) {
			adjacentDirs |= MapOrdinalDirections.SouthEast;
		}

		//northwest
		if (tileRow > 0 && tileCol > 0 && tileGrid[tileRow - 1, tileCol - 1] != null && tileGrid[tileRow - 1, tileCol - 1].terrain == targetTerrain) {
			adjacentDirs |= MapOrdinalDirections.NorthWest;
		}

		//northeast
		if (tileRow > 0 && tileCol < columns - 1 && tileGrid[tileRow - 1, tileCol + 1] != null && tileGrid[tileRow - 1, tileCol + 1].terrain == targetTerrain) {
			adjacentDirs |= MapOrdinalDirections.NorthEast;
		}

		return adjacentDirs;
	}

	/// <summary>
	/// Chooses an atlas ID for a tile's base terrain. Walls are chosen here, floor and pit are
	/// passed on to their own rules, and any other terrain gives transparentTile.
	/// </summary>
	public virtual int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, TileGrid tileGrid) {
		switch (terrain) {
			case Tile.TerrainType.Wall:
				// The random horizontal flip is rolled only while flipX is false and the tile has
				// no doodad, so once true it stays true, while a false result is rolled again on
				// the next call.
				if (!tileGrid[tileRow, tileCol].layers["Wall"].hasDoodad && !tileGrid[tileRow, tileCol].layers["Wall"].flipX) {
					tileGrid[tileRow, tileCol].layers["Wall"].flipX = UnityEngine.Random.value < 0.5f;
				}

				// Chooses by distance to the floor or pit below. Example: wall rows 4 to 6 above
				// floor at row 7 get a top piece (row 4), a mid piece (row 5) and a lower piece
				// (row 6). The first check accepts only Floor; the second and third also accept
				// Pit.
				if (tileRow < tileGrid.RowCount - 1 && tileGrid[tileRow + 1, tileCol] != null && tileGrid[tileRow + 1, tileCol].terrain == Tile.TerrainType.Floor) {
					return this.lowerWallTiles.GetRandomValue();
				}
				if (tileRow < tileGrid.RowCount - 2 && tileGrid[tileRow + 2, tileCol] != null && (tileGrid[tileRow + 2, tileCol].terrain == Tile.TerrainType.Floor || tileGrid[tileRow + 2, tileCol].terrain == Tile.TerrainType.Pit)) {
					return this.midWallTiles.GetRandomValue();
				}
				if (tileRow < tileGrid.RowCount - 3 && tileGrid[tileRow + 3, tileCol] != null && (tileGrid[tileRow + 3, tileCol].terrain == Tile.TerrainType.Floor || tileGrid[tileRow + 3, tileCol].terrain == Tile.TerrainType.Pit)) {
					return this.topWallTiles.GetRandomValue();
				}
				// Walls three or more rows from any floor or pit below use the plain wall set.
				return this.wallTiles.GetRandomValue();
			case Tile.TerrainType.Floor:
				return this.FloorToTileSetID(tileRow, tileCol, tileGrid);
			case Tile.TerrainType.Pit:
				// Calls the non-virtual TileGrid overload, which hands the counting result to the
				// virtual PitToTileSetIDSubFunction.
				return PitToTileSetID(tileRow, tileCol, tileGrid);
			default:
				return this.transparentTile;
		}
	}

	/// <summary>
	/// Returns -1 when the tile draws no path, which tells FloorToTileSetID to try its next stage.
	/// Also writes flip flags and possibly the SubFloor layer ID on the tile.
	/// </summary>
	public int PathFloorToTileSetID(int tileRow, int tileCol, TileGrid tileGrid) {
		int floorTileSetID = -1;
		int subFloorTileSetID = -1;
		// The tile at (tileRow, tileCol) must exist; its path value, not its neighbours, already
		// holds the path shape.
		if (this.pathTileSets == null || tileGrid[tileRow, tileCol].path == Tile.FloorType.None) {
			return floorTileSetID;
		}

		Tile curTile = tileGrid[tileRow, tileCol];

		string pathTileSetID = curTile.pathTileSetID;
		// The "-pit" variant gives the piece drawn under the path on the SubFloor layer, for
		// example "stone" and "stone-pit".
		string pitPathTileSetID = pathTileSetID + "-pit";

		// Clears the tile's path when its set is unknown, so later calls skip the lookup and the
		// tile falls back to ordinary floor rules.
		if (!this.pathTileSets.ContainsKey(pathTileSetID)) {
			curTile.path = Tile.FloorType.None;
			return floorTileSetID;
		}

		PathTileSet pathTileSet = this.pathTileSets[pathTileSetID];
		PathTileSet pitPathTileSet = null;
		if (this.pathTileSets.ContainsKey(pitPathTileSetID)) {
			pitPathTileSet = this.pathTileSets[pitPathTileSetID];
		}
		// Edge shapes pick at random from their arrays, and the four inner corners use a single
		// fixed ID. Path values without a case leave floorTileSetID at -1.
		switch (curTile.path) {
			case Tile.FloorType.Top:
				floorTileSetID = pathTileSet.topPathTiles.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.topPathTiles.GetRandomValue();
				break;
			case Tile.FloorType.TopLeft:
				floorTileSetID = pathTileSet.topLeftPathTile.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.topLeftPathTile.GetRandomValue();
				break;
			case Tile.FloorType.TopRight:
				floorTileSetID = pathTileSet.topRightPathTile.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.topRightPathTile.GetRandomValue();
				break;
			case Tile.FloorType.Left:
				floorTileSetID = pathTileSet.leftPathTiles.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.leftPathTiles.GetRandomValue();
				break;
			case Tile.FloorType.Center:
				floorTileSetID = pathTileSet.pathTiles.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.pathTiles.GetRandomValue();
				break;
			case Tile.FloorType.Right:
				floorTileSetID = pathTileSet.rightPathTiles.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.rightPathTiles.GetRandomValue();
				break;
			case Tile.FloorType.Bottom:
				floorTileSetID = pathTileSet.botPathTiles.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.botPathTiles.GetRandomValue();
				break;
			case Tile.FloorType.BottomLeft:
				floorTileSetID = pathTileSet.botLeftPathTile.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.botLeftPathTile.GetRandomValue();
				break;
			case Tile.FloorType.BottomRight:
				floorTileSetID = pathTileSet.botRightPathTile.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.botRightPathTile.GetRandomValue();
				break;
			case Tile.FloorType.TopLeftCorner:
				floorTileSetID = pathTileSet.topLeftCornerPathTile;
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.topLeftCornerPathTile;
				break;
			case Tile.FloorType.TopRightCorner:
				floorTileSetID = pathTileSet.topRightCornerPathTile;
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.topRightCornerPathTile;
				break;
			case Tile.FloorType.BotLeftCorner:
				floorTileSetID = pathTileSet.botLeftCornerPathTile;
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.botLeftCornerPathTile;
				break;
			case Tile.FloorType.BotRightCorner:
				floorTileSetID = pathTileSet.botRightCornerPathTile;
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.botRightCornerPathTile;
				break;
		}

		// Horizontal runs and centre pieces get a random horizontal flip; left and right edges get
		// a random vertical flip instead.
		if (curTile.path == Tile.FloorType.Bottom || curTile.path == Tile.FloorType.Top || curTile.path == Tile.FloorType.Center) {
			curTile.layers["Floor"].flipX = UnityEngine.Random.value < 0.5f;
		} else if (curTile.path == Tile.FloorType.Left || curTile.path == Tile.FloorType.Right || curTile.path == Tile.FloorType.Center) {
			curTile.layers["Floor"].flipY = UnityEngine.Random.value < 0.5f;
		}

		// SubFloor is written only for positive IDs, so with no "-pit" set (-1) any SubFloor ID
		// already on the tile is kept.
		if (subFloorTileSetID > 0) {
			curTile.layers["SubFloor"].tileSetID = subFloorTileSetID;
		}

		return floorTileSetID;
	}

	/// <summary>
	/// Picks a floor ID in priority order: pit edge, then path, then pit override, then the shape
	/// from neighbouring floor tiles. The first stage that returns something other than -1 wins.
	/// </summary>
	public virtual int FloorToTileSetID(int tileRow, int tileCol, TileGrid tileGrid) {
		// Reset before the null check so the fields never keep values from an earlier tile.
		this.curPitFloorTileSetID = -1;
		this.curPathFloorTileSetID = -1;
		this.curPitOverrideTileSetID = -1;

		// With no grid the neighbours cannot be read, so a random plain floor tile is returned.
		if (tileGrid == null) {
			return this.GetDefaultFloorTile();
		}

		// Pit edges come first, so a path tile next to a pit is drawn as a platform edge and
		// PathFloorToTileSetID is not called for it, leaving its flags and SubFloor untouched.
		this.curPitFloorTileSetID = this.PitFloorToTileSetID(tileRow, tileCol, tileGrid);
		if (this.curPitFloorTileSetID != -1) {
			return this.curPitFloorTileSetID;
		}

		this.curPathFloorTileSetID = this.PathFloorToTileSetID(tileRow, tileCol, tileGrid);
		if (this.curPathFloorTileSetID != -1) {
			return this.curPathFloorTileSetID;
		}

		this.curPitOverrideTileSetID = this.PitOverrideToTileSetID(tileRow, tileCol, tileGrid);
		if (this.curPitOverrideTileSetID != -1) {
			return this.curPitOverrideTileSetID;
		}

		// Reached only when no pit edge, path or override applies; only Floor neighbours shape the
		// tile, so walls and pits both count as open sides.
		Tile.FloorType floorType = TileSet.GetFloorType(tileGrid, tileRow, tileCol, t => t.terrain == Tile.TerrainType.Floor);

		switch (floorType) {
			case Tile.FloorType.Top:
				return this.topFloorTiles.GetRandomValue();
			case Tile.FloorType.TopLeft:
				return this.topLeftFloorTile;
			case Tile.FloorType.TopRight:
				return this.topRightFloorTile;
			case Tile.FloorType.Left:
				return this.leftFloorTiles.GetRandomValue();
			case Tile.FloorType.Center:
				// Each call gives a fully surrounded tile a new random horizontal flip.
				tileGrid[tileRow, tileCol].layers["Floor"].flipX = UnityEngine.Random.value < 0.5f;
				// Example: with floorVarChance 0.03 the threshold is 0.97, so a roll of 0.98 picks
				// a variation tile and 0.5 picks a plain floor tile.
				if (UnityEngine.Random.value >= 1 - floorVarChance) {
					return this.floorVarTiles.GetRandomValue();
				}
				return this.GetDefaultFloorTile();
			case Tile.FloorType.Right:
				return this.rightFloorTiles.GetRandomValue();
			case Tile.FloorType.Bottom:
				return this.botFloorTiles.GetRandomValue();
			case Tile.FloorType.BottomLeft:
				return this.botLeftFloorTile;
			case Tile.FloorType.BottomRight:
				return this.botRightFloorTile;
			case Tile.FloorType.TopLeftCorner:
				return this.topLeftCornerFloorTile;
			case Tile.FloorType.TopRightCorner:
				return this.topRightCornerFloorTile;
			case Tile.FloorType.BotLeftCorner:
				return this.botLeftCornerFloorTile;
			case Tile.FloorType.BotRightCorner:
				return this.botRightCornerFloorTile;
			default:
				return this.GetDefaultFloorTile();
		}
	}

	/// <summary>
	/// Returns a random override tile when the tile's pitOverrideType is set, or -1 when the type
	/// is None or no override tiles are configured.
	/// </summary>
	public int PitOverrideToTileSetID(int tileRow, int tileCol, TileGrid tileGrid) {
		if (this.pitOverrideTiles == null || this.pitOverrideTiles.Length == 0 || tileGrid[tileRow, tileCol].pitOverrideType == Tile.FloorType.None) {
			return -1;
		}

		return this.pitOverrideTiles.GetRandomValue();
	}

	/// <summary>
	/// Returns the platform piece for a floor tile that borders a pit, or -1 when none of the
	/// checks match. The checks run in a fixed order and the first match wins.
	/// </summary>
	public virtual int PitFloorToTileSetID(int tileRow, int tileCol, TileGrid tileGrid) {
		MapOrdinalDirections adjacentPitOrdinalDirs = TileSet.GetAdjacentTerrainDirs(tileRow, tileCol, tileGrid, Tile.TerrainType.Pit);
		MapDirections adjacentPitDirs = Globals.OrdinalToCardinalDir(adjacentPitOrdinalDirs);
		MapDirections adjacentWallDirs = Globals.OrdinalToCardinalDir(TileSet.GetAdjacentTerrainDirs(tileRow, tileCol, tileGrid, Tile.TerrainType.Wall));

		// Outer corners: a pit only diagonally. Example: pit at SE but not at E or S makes this
		// tile the top-left corner of the floor around that pit.
		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.SouthEast) == MapOrdinalDirections.SouthEast && (adjacentPitOrdinalDirs & MapOrdinalDirections.East) != MapOrdinalDirections.East && (adjacentPitOrdinalDirs & MapOrdinalDirections.South) != MapOrdinalDirections.South) {
			return this.topLeftPlatformFloorTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.SouthWest) == MapOrdinalDirections.SouthWest && (adjacentPitOrdinalDirs & MapOrdinalDirections.West) != MapOrdinalDirections.West && (adjacentPitOrdinalDirs & MapOrdinalDirections.South) != MapOrdinalDirections.South) {
			return this.topRightPlatformFloorTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.NorthEast) == MapOrdinalDirections.NorthEast && (adjacentPitOrdinalDirs & MapOrdinalDirections.East) != MapOrdinalDirections.East && (adjacentPitOrdinalDirs & MapOrdinalDirections.North) != MapOrdinalDirections.North) {
			return this.botLeftPlatformFloorTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.NorthWest) == MapOrdinalDirections.NorthWest && (adjacentPitOrdinalDirs & MapOrdinalDirections.West) != MapOrdinalDirections.West && (adjacentPitOrdinalDirs & MapOrdinalDirections.North) != MapOrdinalDirections.North) {
			return this.botRightPlatformFloorTile;
		}

		// Pit on one side and wall on another. Example: pit to the east with walls north and west
		// returns leftPlatformNorthWallTile, because the north-wall check comes before the
		// west-wall check.
		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.East) == MapOrdinalDirections.East && (adjacentWallDirs & MapDirections.North) == MapDirections.North) {
			return this.leftPlatformNorthWallTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.West) == MapOrdinalDirections.West && (adjacentWallDirs & MapDirections.North) == MapDirections.North) {
			return this.rightPlatformNorthWallTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.West) == MapOrdinalDirections.West && (adjacentWallDirs & MapDirections.East) == MapDirections.East) {
			return this.rightPlatformWallTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.East) == MapOrdinalDirections.East && (adjacentWallDirs & MapDirections.West) == MapDirections.West) {
			return this.leftPlatformWallTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.South) == MapOrdinalDirections.South && (adjacentWallDirs & MapDirections.East) == MapDirections.East) {
			return this.platformEastWallTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.South) == MapOrdinalDirections.South && (adjacentWallDirs & MapDirections.West) == MapDirections.West) {
			return this.platformWestWallTile;
		}

		// Plain edges. North is tested before south, and a pit on both north and south takes the
		// north branch, so that tile gets a top piece.
		if ((adjacentPitDirs & MapDirections.North) == MapDirections.North) {
			if ((adjacentPitDirs & MapDirections.East) == MapDirections.East) {
				return this.platformTopRightTile;
			} else if ((adjacentPitDirs & MapDirections.West) == MapDirections.West) {
				return this.platformTopLeftTile;
			} else {
				return this.platformTopTiles.GetRandomValue();
			}
		} else if ((adjacentPitDirs & MapDirections.South) == MapDirections.South) {
			if ((adjacentPitDirs & MapDirections.East) == MapDirections.East) {
				return this.platformBotRightTile;
			} else if ((adjacentPitDirs & MapDirections.West) == MapDirections.West) {
				return this.platformBotLeftTile;
			} else {
				return this.platformBotTiles.GetRandomValue();
			}
		} else if ((adjacentPitDirs & MapDirections.East) == MapDirections.East) {
			return this.platformRightTiles.GetRandomValue();
		} else if ((adjacentPitDirs & MapDirections.West) == MapDirections.West) {
			return this.platformLeftTiles.GetRandomValue();
		}

		// No pit rule applied; FloorToTileSetID moves on to paths.
		return -1;
	}

	/// <summary>
	/// Same eight-neighbour scan as GetAdjacentTerrainDirs, but with a caller-supplied test.
	/// Neighbours outside the grid and null tiles never match.
	/// </summary>
	public static MapOrdinalDirections CheckAdjacentTiles(int tileRow, int tileCol, TileGrid tileGrid, Func<Tile, bool> comparisonFunc, bool cardinalOnly = false) {
		int columns = tileGrid.ColCount;
		int rows = tileGrid.RowCount;
		MapOrdinalDirections adjacentTiles = MapOrdinalDirections.None;

		//South
		if (tileRow < rows - 1 && tileGrid[tileRow + 1, tileCol] != null && comparisonFunc(tileGrid[tileRow + 1, tileCol])) {
			adjacentTiles |= MapOrdinalDirections.South;
		}

		//North
		if (tileRow > 0 && tileGrid[tileRow - 1, tileCol] != null && comparisonFunc(tileGrid[tileRow - 1, tileCol])) {
			adjacentTiles |= MapOrdinalDirections.North;
		}

		//West
		if (tileCol > 0 && tileGrid[tileRow, tileCol - 1] != null && comparisonFunc(tileGrid[tileRow, tileCol - 1])) {
			adjacentTiles |= MapOrdinalDirections.West;
		}

		//East
		if (tileCol < columns - 1 && tileGrid[tileRow, tileCol + 1] != null && comparisonFunc(tileGrid[tileRow, tileCol + 1])) {
			adjacentTiles |= MapOrdinalDirections.East;
		}

		// With cardinalOnly the diagonal flags are never set, so callers get at most N, S, E and
		// W.
		if (cardinalOnly) return adjacentTiles;

		//southwest
		if (tileRow < rows - 1 && tileCol > 0 && tileGrid[tileRow + 1, tileCol - 1] != null && comparisonFunc(tileGrid[tileRow + 1, tileCol - 1])) {
			adjacentTiles |= MapOrdinalDirections.SouthWest;
		}

		//southeast
		if (tileRow < rows - 1 && tileCol < columns - 1 && tileGrid[tileRow + 1, tileCol + 1] != null && comparisonFunc(tileGrid[tileRow + 1, tileCol + 1])) {
			adjacentTiles |= MapOrdinalDirections.SouthEast;
		}

		//northwest
		if (tileRow > 0 && tileCol > 0 && tileGrid[tileRow - 1, tileCol - 1] != null && comparisonFunc(tileGrid[tileRow - 1, tileCol - 1])) {
			adjacentTiles |= MapOrdinalDirections.NorthWest;
		}

		//northeast
		if (tileRow > 0 && tileCol < columns - 1 && tileGrid[tileRow - 1, tileCol + 1] != null && comparisonFunc(tileGrid[tileRow - 1, tileCol + 1])) {
			adjacentTiles |= MapOrdinalDirections.NorthEast;
		}

		return adjacentTiles;
	}

	/// <summary>
	/// Maps an overlay type to its piece. The position and grid parameters are ignored here and
	/// serve only overrides.
	/// </summary>
	public virtual int OverlayTypeToTileSetID(Tile.OverlayType overlay, int tileRow = 0, int tileCol = 0, TileGrid tileGrid = null) {
		switch (overlay) {
			case Tile.OverlayType.Complete:
				return this.overlayTiles.GetRandomValue();
			case Tile.OverlayType.TopWall:
				// TopWall takes its own overlay set rather than topWallTiles, while BottomWall,
				// RightWall and LeftWall reuse the wall edge arrays.
				return this.topWallOverlayTiles.GetRandomValue();
			case Tile.OverlayType.BottomWall:
				return this.botWallTiles.GetRandomValue();
			case Tile.OverlayType.RightWall:
				return this.rightWallTiles.GetRandomValue();
			case Tile.OverlayType.LeftWall:
				return this.leftWallTiles.GetRandomValue();
			case Tile.OverlayType.TopLeftCorner:
				return this.topLeftCornerTile;
			case Tile.OverlayType.TopRightCorner:
				return this.topRightCornerTile;
			case Tile.OverlayType.BottomLeftCorner:
				return this.bottomLeftCornerTile;
			case Tile.OverlayType.BottomRightCorner:
				return this.bottomRightCornerTile;
			case Tile.OverlayType.TopLeftWall:
				return this.topLeftWallTile;
			case Tile.OverlayType.TopRightWall:
				return this.topRightWallTile;
			case Tile.OverlayType.BottomLeftWall:
				return this.bottomLeftWallTile;
			case Tile.OverlayType.BottomRightWall:
				return this.bottomRightWallTile;
			default:
				// Overlay None and any value without a case draw nothing.
				return this.transparentTile;
		}
	}

	/// <summary>
	/// Counts the unbroken pit run above and below the tile, then leaves the choice to the virtual
	/// PitToTileSetIDSubFunction so subclasses can change it.
	/// </summary>
	public int PitToTileSetID(int tileRow, int tileCol, TileGrid tileGrid) {
		int pitTilesAbove = 0;
		int pitTilesBelow = 0;

		// The extra arguments to CountTilesInDir are passed through unchanged; the two counts only
		// ever feed PitToTileSetIDSubFunction.
		pitTilesAbove = tileGrid.CountTilesInDir(tileRow, tileCol, t => t.terrain == Tile.TerrainType.Pit, MapOrdinalDirections.North, true, 40, true);
		pitTilesBelow = tileGrid.CountTilesInDir(tileRow, tileCol, t => t.terrain == Tile.TerrainType.Pit, MapOrdinalDirections.South, true, 40, true);

		return this.PitToTileSetIDSubFunction(tileGrid, tileRow, tileCol, pitTilesAbove, pitTilesBelow);
	}

	/// <summary>
	/// Draws a pit column as a wall face falling into darkness: the first three rows below the
	/// pit's upper edge get top, mid and lower pieces, and deeper rows get pit tiles.
	/// </summary>
	public virtual int PitToTileSetIDSubFunction(TileGrid tileGrid, int tileRow, int tileCol, int pitTilesAbove = 0, int pitTilesBelow = 0) {
		// A single pit tile with no pit above or below gets a mid-wall piece.
		if (pitTilesAbove == 0 && pitTilesBelow == 0) {
			return this.platformMidWallTiles.GetRandomValue();
		}

		// Only pitTilesAbove decides beyond the isolated case. Example: pit rows 10 to 14 give row
		// 10 a top piece, row 11 a mid piece, row 12 a lower piece, and rows 13 and 14 pit tiles.
		switch (pitTilesAbove) {
		case 0:
			// For the top pit row, a passing WallNorth test picks the transition pieces instead of
			// the normal top face.
			if (AdjTileTest.WallNorth.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0)) {
				return this.platformWallTransitionTiles.GetRandomValue();
			}

			return this.platformTopWallTiles.GetRandomValue();
		case 1:
			return this.platformMidWallTiles.GetRandomValue();
		case 2:
			return this.platformLowerWallTiles.GetRandomValue();
		default:
			return this.pitTiles.GetRandomValue();
		}
	}

	/// <summary>
	/// Tile[,] counterpart: it counts by hand with no limit on the run length and makes its choice
	/// inline, so overrides of PitToTileSetIDSubFunction and the transition pieces have no effect
	/// here.
	/// </summary>
	public int PitToTileSetID(int tileRow, int tileCol, Tile[,] tileMap) {
		int pitTilesAbove = 0;
		int pitTilesBelow = 0;

		// Each loop stops at the first neighbour that is null or not a pit, so only the unbroken
		// run next to the tile counts.
		for (int rowIndex = tileRow; rowIndex < tileMap.GetLength(0) - 1; rowIndex++) {
			if (tileMap[rowIndex + 1, tileCol] != null && tileMap[rowIndex + 1, tileCol].terrain == Tile.TerrainType.Pit) {
				pitTilesBelow++;
			} else {
				break;
			}
		}

		for (int rowIndex = tileRow; rowIndex > 0; rowIndex--) {
			if (tileMap[rowIndex - 1, tileCol] != null && tileMap[rowIndex - 1, tileCol].terrain == Tile.TerrainType.Pit) {
				pitTilesAbove++;
			} else {
				break;
			}
		}

		if (pitTilesAbove == 0 && pitTilesBelow == 0) {
			return this.platformMidWallTiles.GetRandomValue();
		}

		// Same table as PitToTileSetIDSubFunction except that the top row always uses
		// platformTopWallTiles.
		switch (pitTilesAbove) {
		case 0:
			return this.platformTopWallTiles.GetRandomValue();
		case 1:
			return this.platformMidWallTiles.GetRandomValue();
		case 2:
			return this.platformLowerWallTiles.GetRandomValue();
		default:
			return this.pitTiles.GetRandomValue();
		}
	}
      
	/// <summary>
	/// Tile[,] counterpart of the multi-terrain union; the result is the OR of one scan per listed
	/// terrain.
	/// </summary>
	public static MapOrdinalDirections GetAdjacentTerrainDirs(int tileRow, int tileCol, Tile[,] tileMap, Tile.TerrainType[] targetTerrains) {
		MapOrdinalDirections result = MapOrdinalDirections.None;
		foreach (Tile.TerrainType terrain in targetTerrains) {
			result |= TileSet.GetAdjacentTerrainDirs(tileRow, tileCol, tileMap, terrain);
		}

		return result;
	}

	/// <summary>
	/// Tile[,] counterpart of CheckAdjacentTiles; the grid bounds come from GetLength(0) for rows
	/// and GetLength(1) for columns.
	/// </summary>
	public static MapOrdinalDirections CheckAdjacentTiles(int tileRow, int tileCol, Tile[,] tileMap, Func<Tile, bool> comparisonFunc, bool cardinalOnly = false) {
		int columns = tileMap.GetLength(1);
		int rows = tileMap.GetLength(0);
		MapOrdinalDirections adjacentTiles = MapOrdinalDirections.None;

		//South
		if (tileRow < rows - 1 && tileMap[tileRow + 1, tileCol] != null && comparisonFunc(tileMap[tileRow + 1, tileCol])) {
			adjacentTiles |= MapOrdinalDirections.South;
		}

		//North
		if (tileRow > 0 && tileMap[tileRow - 1, tileCol] != null && comparisonFunc(tileMap[tileRow - 1, tileCol])) {
			adjacentTiles |= MapOrdinalDirections.North;
		}

		//West
		if (tileCol > 0 && tileMap[tileRow, tileCol - 1] != null && comparisonFunc(tileMap[tileRow, tileCol - 1])) {
			adjacentTiles |= MapOrdinalDirections.West;
		}

		//East
		if (tileCol < columns - 1 && tileMap[tileRow, tileCol + 1] != null && comparisonFunc(tileMap[tileRow, tileCol + 1])) {
			adjacentTiles |= MapOrdinalDirections.East;
		}

		if (cardinalOnly) return adjacentTiles;

		//southwest
		if (tileRow < rows - 1 && tileCol > 0 && tileMap[tileRow + 1, tileCol - 1] != null && comparisonFunc(tileMap[tileRow + 1, tileCol - 1])) {
			adjacentTiles |= MapOrdinalDirections.SouthWest;
		}

		//southeast
		if (tileRow < rows - 1 && tileCol < columns - 1 && tileMap[tileRow + 1, tileCol + 1] != null && comparisonFunc(tileMap[tileRow + 1, tileCol + 1])) {
			adjacentTiles |= MapOrdinalDirections.SouthEast;
		}

		//northwest
		if (tileRow > 0 && tileCol > 0 && tileMap[tileRow - 1, tileCol - 1] != null && comparisonFunc(tileMap[tileRow - 1, tileCol - 1])) {
			adjacentTiles |= MapOrdinalDirections.NorthWest;
		}

		//northeast
		if (tileRow > 0 && tileCol < columns - 1 && tileMap[tileRow - 1, tileCol + 1] != null && comparisonFunc(tileMap[tileRow - 1, tileCol + 1])) {
			adjacentTiles |= MapOrdinalDirections.NorthEast;
		}

		return adjacentTiles;
	}

	/// <summary>
	/// Tile[,] counterpart of the single-terrain scan, with the same rules for the grid edge and
	/// for null tiles.
	/// </summary>
	public static MapOrdinalDirections GetAdjacentTerrainDirs(int tileRow, int tileCol, Tile[,] tileMap, Tile.TerrainType targetTerrain = Tile.TerrainType.Floor) {
		MapOrdinalDirections adjacentTiles = MapOrdinalDirections.None;
		int columns = tileMap.GetLength(1);
		int rows = tileMap.GetLength(0);

		//South
		if (tileRow < rows - 1 && tileMap[tileRow + 1, tileCol] != null && tileMap[tileRow + 1, tileCol].terrain == targetTerrain) {
			adjacentTiles |= MapOrdinalDirections.South;
		}

		//North
		if (tileRow > 0 && tileMap[tileRow - 1, tileCol] != null && tileMap[tileRow - 1, tileCol].terrain == targetTerrain) {
			adjacentTiles |= MapOrdinalDirections.North;
		}

		//West
		if (tileCol > 0 && tileMap[tileRow, tileCol - 1] != null && tileMap[tileRow, tileCol - 1].terrain == targetTerrain) {
			adjacentTiles |= MapOrdinalDirections.West;
		}

		//East
		if (tileCol < columns - 1 && tileMap[tileRow, tileCol + 1] != null && tileMap[tileRow, tileCol + 1].terrain == targetTerrain) {
			adjacentTiles |= MapOrdinalDirections.East;
		}

		//southwest
		if (tileRow < rows - 1 && tileCol > 0 && tileMap[tileRow + 1, tileCol - 1] != null && tileMap[tileRow + 1, tileCol - 1].terrain == targetTerrain) {
			adjacentTiles |= MapOrdinalDirections.SouthWest;
		}

		//southeast
		if (tileRow < rows - 1 && tileCol < columns - 1 && tileMap[tileRow + 1, tileCol + 1] != null && tileMap[tileRow + 1, tileCol + 1].terrain == targetTerrain) {
			adjacentTiles |= MapOrdinalDirections.SouthEast;
		}

		//northwest
		if (tileRow > 0 && tileCol > 0 && tileMap[tileRow - 1, tileCol - 1] != null && tileMap[tileRow - 1, tileCol - 1].terrain == targetTerrain) {
			adjacentTiles |= MapOrdinalDirections.NorthWest;
		}

		//northeast
		if (tileRow > 0 && tileCol < columns - 1 && tileMap[tileRow - 1, tileCol + 1] != null && tileMap[tileRow - 1, tileCol + 1].terrain == targetTerrain) {
			adjacentTiles |= MapOrdinalDirections.NorthEast;
		}

		return adjacentTiles;
	}

	/// <summary>
	/// Non-virtual Tile[,] counterpart of PitFloorToTileSetID; its checks and their order match the
	/// TileGrid version, so changes need to be made in both.
	/// </summary>
	public int PitFloorToTileSetID(int tileRow, int tileCol, Tile[,] tileMap) {
		MapOrdinalDirections adjacentPitOrdinalDirs = TileSet.GetAdjacentTerrainDirs(tileRow, tileCol, tileMap, Tile.TerrainType.Pit);
		MapDirections adjacentPitDirs = Globals.OrdinalToCardinalDir(adjacentPitOrdinalDirs);
		MapDirections adjacentWallDirs = Globals.OrdinalToCardinalDir(TileSet.GetAdjacentTerrainDirs(tileRow, tileCol, tileMap, Tile.TerrainType.Wall));

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.SouthEast) == MapOrdinalDirections.SouthEast && (adjacentPitOrdinalDirs & MapOrdinalDirections.East) != MapOrdinalDirections.East && (adjacentPitOrdinalDirs & MapOrdinalDirections.South) != MapOrdinalDirections.South) {
			return this.topLeftPlatformFloorTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.SouthWest) == MapOrdinalDirections.SouthWest && (adjacentPitOrdinalDirs & MapOrdinalDirections.West) != MapOrdinalDirections.West && (adjacentPitOrdinalDirs & MapOrdinalDirections.South) != MapOrdinalDirections.South) {
			return this.topRightPlatformFloorTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.NorthEast) == MapOrdinalDirections.NorthEast && (adjacentPitOrdinalDirs & MapOrdinalDirections.East) != MapOrdinalDirections.East && (adjacentPitOrdinalDirs & MapOrdinalDirections.North) != MapOrdinalDirections.North) {
			return this.botLeftPlatformFloorTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.NorthWest) == MapOrdinalDirections.NorthWest && (adjacentPitOrdinalDirs & MapOrdinalDirections.West) != MapOrdinalDirections.West && (adjacentPitOrdinalDirs & MapOrdinalDirections.North) != MapOrdinalDirections.North) {
			return this.botRightPlatformFloorTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.East) == MapOrdinalDirections.East && (adjacentWallDirs & MapDirections.North) == MapDirections.North) {
			return this.leftPlatformNorthWallTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.West) == MapOrdinalDirections.West && (adjacentWallDirs & MapDirections.North) == MapDirections.North) {
			return this.rightPlatformNorthWallTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.West) == MapOrdinalDirections.West && (adjacentWallDirs & MapDirections.East) == MapDirections.East) {
			return this.rightPlatformWallTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.East) == MapOrdinalDirections.East && (adjacentWallDirs & MapDirections.West) == MapDirections.West) {
			return this.leftPlatformWallTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.South) == MapOrdinalDirections.South && (adjacentWallDirs & MapDirections.East) == MapDirections.East) {
			return this.platformEastWallTile;
		}

		if ((adjacentPitOrdinalDirs & MapOrdinalDirections.South) == MapOrdinalDirections.South && (adjacentWallDirs & MapDirections.West) == MapDirections.West) {
			return this.platformWestWallTile;
		}

		if ((adjacentPitDirs & MapDirections.North) == MapDirections.North) {
			if ((adjacentPitDirs & MapDirections.East) == MapDirections.East) {
				return this.platformTopRightTile;
			} else if ((adjacentPitDirs & MapDirections.West) == MapDirections.West) {
				return this.platformTopLeftTile;
			} else {
				return this.platformTopTiles.GetRandomValue();
			}
		} else if ((adjacentPitDirs & MapDirections.South) == MapDirections.South) {
			if ((adjacentPitDirs & MapDirections.East) == MapDirections.East) {
				return this.platformBotRightTile;
			} else if ((adjacentPitDirs & MapDirections.West) == MapDirections.West) {
				return this.platformBotLeftTile;
			} else {
				return this.platformBotTiles.GetRandomValue();
			}
		} else if ((adjacentPitDirs & MapDirections.East) == MapDirections.East) {
			return this.platformRightTiles.GetRandomValue();
		} else if ((adjacentPitDirs & MapDirections.West) == MapDirections.West) {
			return this.platformLeftTiles.GetRandomValue();
		}

		return -1;
	}

	/// <summary>
	/// Tile[,] counterpart of PathFloorToTileSetID with the same side effects: it clears the path
	/// on an unknown set, sets flip flags and writes a positive SubFloor ID.
	/// </summary>
	public int PathFloorToTileSetID(int tileRow, int tileCol, Tile[,] tileMap) {
		int floorTileSetID = -1;
		int subFloorTileSetID = -1;
		if (this.pathTileSets == null || tileMap[tileRow, tileCol].path == Tile.FloorType.None) {
			return floorTileSetID;
		}

		Tile curTile = tileMap[tileRow, tileCol];

		string pathTileSetID = curTile.pathTileSetID;
		string pitPathTileSetID = pathTileSetID + "-pit";

		if (!this.pathTileSets.ContainsKey(pathTileSetID)) {
			curTile.path = Tile.FloorType.None;
			return floorTileSetID;
		}

		PathTileSet pathTileSet = this.pathTileSets[pathTileSetID];
		PathTileSet pitPathTileSet = null;
		if (this.pathTileSets.ContainsKey(pitPathTileSetID)) {
			pitPathTileSet = this.pathTileSets[pitPathTileSetID];
		}
		switch (curTile.path) {
			case Tile.FloorType.Top:
				floorTileSetID = pathTileSet.topPathTiles.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.topPathTiles.GetRandomValue();
				break;
			case Tile.FloorType.TopLeft:
				floorTileSetID = pathTileSet.topLeftPathTile.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.topLeftPathTile.GetRandomValue();
				break;
			case Tile.FloorType.TopRight:
				floorTileSetID = pathTileSet.topRightPathTile.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.topRightPathTile.GetRandomValue();
				break;
			case Tile.FloorType.Left:
				floorTileSetID = pathTileSet.leftPathTiles.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.leftPathTiles.GetRandomValue();
				break;
			case Tile.FloorType.Center:
				floorTileSetID = pathTileSet.pathTiles.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.pathTiles.GetRandomValue();
				break;
			case Tile.FloorType.Right:
				floorTileSetID = pathTileSet.rightPathTiles.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.rightPathTiles.GetRandomValue();
				break;
			case Tile.FloorType.Bottom:
				floorTileSetID = pathTileSet.botPathTiles.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.botPathTiles.GetRandomValue();
				break;
			case Tile.FloorType.BottomLeft:
				floorTileSetID = pathTileSet.botLeftPathTile.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.botLeftPathTile.GetRandomValue();
				break;
			case Tile.FloorType.BottomRight:
				floorTileSetID = pathTileSet.botRightPathTile.GetRandomValue();
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.botRightPathTile.GetRandomValue();
				break;
			case Tile.FloorType.TopLeftCorner:
				floorTileSetID = pathTileSet.topLeftCornerPathTile;
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.topLeftCornerPathTile;
				break;
			case Tile.FloorType.TopRightCorner:
				floorTileSetID = pathTileSet.topRightCornerPathTile;
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.topRightCornerPathTile;
				break;
			case Tile.FloorType.BotLeftCorner:
				floorTileSetID = pathTileSet.botLeftCornerPathTile;
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.botLeftCornerPathTile;
				break;
			case Tile.FloorType.BotRightCorner:
				floorTileSetID = pathTileSet.botRightCornerPathTile;
				subFloorTileSetID = pitPathTileSet == null ? -1 : pitPathTileSet.botRightCornerPathTile;
				break;
		}

		if (curTile.path == Tile.FloorType.Bottom || curTile.path == Tile.FloorType.Top || curTile.path == Tile.FloorType.Center) {
			curTile.layers["Floor"].flipX = UnityEngine.Random.value < 0.5f;
		} else if (curTile.path == Tile.FloorType.Left || curTile.path == Tile.FloorType.Right || curTile.path == Tile.FloorType.Center) {
			curTile.layers["Floor"].flipY = UnityEngine.Random.value < 0.5f;
		}

		if (subFloorTileSetID > 0) {
			curTile.layers["SubFloor"].tileSetID = subFloorTileSetID;
		}

		return floorTileSetID;
	}

	/// <summary>
	/// Tile[,] counterpart of GetFloorType; validity is checked by the IsValidTile extension on the
	/// array.
	/// </summary>
	public static Tile.FloorType GetFloorType(Tile[,] tileMap, int row, int col, Func<Tile, bool> comparisonFunc) {
		if (!tileMap.IsValidTile(row, col)) {
			return Tile.FloorType.None;
		}

		MapOrdinalDirections adjacentOrdinalDirs = TileSet.CheckAdjacentTiles(row, col, tileMap, comparisonFunc);
		MapDirections adjacentDirs = Globals.OrdinalToCardinalDir(adjacentOrdinalDirs);
		Tile.FloorType mapType = (Tile.FloorType)adjacentDirs;

		if (mapType == Tile.FloorType.Center) {
			if (!adjacentOrdinalDirs.HasFlag(MapOrdinalDirections.NorthWest)) {
				return Tile.FloorType.TopLeftCorner;
			} else if (!adjacentOrdinalDirs.HasFlag(MapOrdinalDirections.NorthEast)) {
				return Tile.FloorType.TopRightCorner;
			} else if (!adjacentOrdinalDirs.HasFlag(MapOrdinalDirections.SouthWest)) {
				return Tile.FloorType.BotLeftCorner;
			} else if (!adjacentOrdinalDirs.HasFlag(MapOrdinalDirections.SouthEast)) {
				return Tile.FloorType.BotRightCorner;
			}
		}

		return mapType;
	}

	/// <summary>
	/// Tile[,] counterpart of FloorToTileSetID. It is not virtual, has no pit-override stage and
	/// does not update the cur* fields.
	/// </summary>
	public int FloorToTileSetID(int tileRow, int tileCol, Tile[,] tileMap) {
		if (tileMap == null) {
			return this.GetDefaultFloorTile();
		}
		// Pit edges still take priority over paths, as in the TileGrid version.
		int pitFloorTileSetID = this.PitFloorToTileSetID(tileRow, tileCol, tileMap);
		if (pitFloorTileSetID != -1) {
			return pitFloorTileSetID;
		}
		int pathFloorTileSetID = this.PathFloorToTileSetID(tileRow, tileCol, tileMap);
		if (pathFloorTileSetID != -1) {
			return pathFloorTileSetID;
		}
		// Floor-only neighbour test, so walls and pits both count as open sides.
		Tile.FloorType floorType = TileSet.GetFloorType(tileMap, tileRow, tileCol, t => t.terrain == Tile.TerrainType.Floor);

		switch (floorType) {
			case Tile.FloorType.Top:
				return this.topFloorTiles.GetRandomValue();
			case Tile.FloorType.TopLeft:
				return this.topLeftFloorTile;
			case Tile.FloorType.TopRight:
				return this.topRightFloorTile;
			case Tile.FloorType.Left:
				return this.leftFloorTiles.GetRandomValue();
			case Tile.FloorType.Center:
				tileMap[tileRow, tileCol].layers["Floor"].flipX = UnityEngine.Random.value < 0.5f;
				if (UnityEngine.Random.value >= 1 - floorVarChance) {
					return this.floorVarTiles.GetRandomValue();
				}
				return this.GetDefaultFloorTile();
			case Tile.FloorType.Right:
				return this.rightFloorTiles.GetRandomValue();
			case Tile.FloorType.Bottom:
				return this.botFloorTiles.GetRandomValue();
			case Tile.FloorType.BottomLeft:
				return this.botLeftFloorTile;
			case Tile.FloorType.BottomRight:
				return this.botRightFloorTile;
			case Tile.FloorType.TopLeftCorner:
				return this.topLeftCornerFloorTile;
			case Tile.FloorType.TopRightCorner:
				return this.topRightCornerFloorTile;
			case Tile.FloorType.BotLeftCorner:
				return this.botLeftCornerFloorTile;
			case Tile.FloorType.BotRightCorner:
				return this.botRightCornerFloorTile;
			default:
				return this.GetDefaultFloorTile();
		}
	}

	/// <summary>
	/// Random plain floor piece; also the fallback for a missing grid and for shapes with no case.
	/// </summary>
	public int GetDefaultFloorTile() {
		return this.floorTiles.GetRandomValue();
	}

	/// <summary>
	/// Tile[,] counterpart of the overlay mapping, with the same table and transparentTile
	/// fallback.
	/// </summary>
	public virtual int OverlayTypeToTileSetID(Tile.OverlayType overlay, int tileRow = 0, int tileCol = 0, Tile[,] tileMap = null) {
		switch (overlay) {
			case Tile.OverlayType.Complete:
				return this.overlayTiles.GetRandomValue();
			case Tile.OverlayType.TopWall:
				return this.topWallOverlayTiles.GetRandomValue();
			case Tile.OverlayType.BottomWall:
				return this.botWallTiles.GetRandomValue();
			case Tile.OverlayType.RightWall:
				return this.rightWallTiles.GetRandomValue();
			case Tile.OverlayType.LeftWall:
				return this.leftWallTiles.GetRandomValue();
			case Tile.OverlayType.TopLeftCorner:
				return this.topLeftCornerTile;
			case Tile.OverlayType.TopRightCorner:
				return this.topRightCornerTile;
			case Tile.OverlayType.BottomLeftCorner:
				return this.bottomLeftCornerTile;
			case Tile.OverlayType.BottomRightCorner:
				return this.bottomRightCornerTile;
			case Tile.OverlayType.TopLeftWall:
				return this.topLeftWallTile;
			case Tile.OverlayType.TopRightWall:
				return this.topRightWallTile;
			case Tile.OverlayType.BottomLeftWall:
				return this.bottomLeftWallTile;
			case Tile.OverlayType.BottomRightWall:
				return this.bottomRightWallTile;
			default:
				return this.transparentTile;
		}
	}

	/// <summary>
	/// Tile[,] counterpart of the terrain mapping. Unlike the TileGrid version, the mid and top
	/// wall checks here look only for Floor, so a wall above a pit gets the plain wall set.
	/// </summary>
	public virtual int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, Tile[,] tileMap) {
		switch (terrain) {
			case Tile.TerrainType.Wall:
				if (!tileMap[tileRow, tileCol].layers["Wall"].hasDoodad && !tileMap[tileRow, tileCol].layers["Wall"].flipX) {
					tileMap[tileRow, tileCol].layers["Wall"].flipX = UnityEngine.Random.value < 0.5f;
				}
				// Row count comes from GetLength(0); a tile in the last rows fails the range
				// checks and falls through to the plain wall set.
				int rowCount = tileMap.GetLength(0);
				if (tileRow < rowCount - 1 && tileMap[tileRow + 1, tileCol] != null && tileMap[tileRow + 1, tileCol].terrain == Tile.TerrainType.Floor) {
					return this.lowerWallTiles.GetRandomValue();
				}
				if (tileRow < rowCount - 2 && tileMap[tileRow + 2, tileCol] != null && tileMap[tileRow + 2, tileCol].terrain == Tile.TerrainType.Floor) {
					return this.midWallTiles.GetRandomValue();
				}
				if (tileRow < rowCount - 3 && tileMap[tileRow + 3, tileCol] != null && tileMap[tileRow + 3, tileCol].terrain == Tile.TerrainType.Floor) {
					return this.topWallTiles.GetRandomValue();
				}
				return this.wallTiles.GetRandomValue();
			case Tile.TerrainType.Floor:
				return this.FloorToTileSetID(tileRow, tileCol, tileMap);
			case Tile.TerrainType.Pit:
				return this.PitToTileSetID(tileRow, tileCol, tileMap);
			default:
				return this.transparentTile;
		}
	}

	/// <summary>
	/// Builds UVs for the tile at grid column x and row y, with row 0 at the top of the texture.
	/// Example: 256 px texture, tile (2, 2): xMin = 0.125 and yMin = 1 - 0.125 = 0.875. Each corner
	/// is then inset by about 0.00039.
	/// </summary>
	public Vector2[] GetUVFromTilePosition(Vector2 tilePos) {
		float xMin = this.cellWidth * tilePos.x;
		// UV v runs upward, so the row is subtracted from 1 to reach the top edge of the cell.
		float yMin = 1f - this.cellHeight * tilePos.y;
		// Corner order is right-top, right-bottom, left-top, left-bottom; the mesh that uses these
		// UVs must list its vertices in the same order.
		Vector2[] uvArr = new Vector2[] {
			new Vector2(xMin + this.cellWidth - this.pixelOffsetWidth, yMin - this.pixelOffsetHeight),
			new Vector2(xMin + this.cellWidth - this.pixelOffsetWidth, yMin - this.cellHeight + this.pixelOffsetHeight),
			new Vector2(xMin + this.pixelOffsetWidth, yMin - this.pixelOffsetHeight),
			new Vector2(xMin + this.pixelOffsetWidth, yMin - this.cellHeight + this.pixelOffsetHeight)
		};
		return uvArr;
	}

	/// <summary>
	/// Resolves a layer's atlas ID and converts it to a (column, row) grid position. A stored ID of
	/// zero means unassigned and is worked out from the tile's overlay or terrain.
	/// </summary>
	public virtual Vector2 GetTilePositionInGrid(Tile tile, string tileLayerName, int tileRow = 0, int tileCol = 0, Tile[,] tileMap = null, bool writeTileSetIDToTile = false) {
		int tileSetID = tile.layers[tileLayerName].tileSetID;
		if (tileSetID == 0) {
			if (tileLayerName == "Overlay" && tile.overlay != Tile.OverlayType.None) {
				tileSetID = this.OverlayTypeToTileSetID(tile.overlay, tileRow, tileCol, tileMap);
			} else if (tileLayerName == "Wall" && (tile.terrain == Tile.TerrainType.Wall || tile.layers[tileLayerName].tileSetID == 0 && tile.terrain != Tile.TerrainType.None)) {
				tileSetID = this.TerrainTypeToTileSetID(tile.terrain, tileRow, tileCol, tileMap);
			} else if (tileLayerName == "Floor" && tile.terrain == Tile.TerrainType.Floor) {
				tileSetID = this.TerrainTypeToTileSetID(tile.terrain, tileRow, tileCol, tileMap);
			} else if (tileLayerName == "Pit" && tile.terrain == Tile.TerrainType.Pit) {
				tileSetID = this.TerrainTypeToTileSetID(tile.terrain, tileRow, tileCol, tileMap);
			} else {
				// Layers that have nothing of their own to draw, such as Pit on a floor tile, get
				// transparentTile.
				tileSetID = this.transparentTile;
			}
		}
		// IDs are 1-based and row-major. Example with width 16: ID 35 gives row = 34 / 16 = 2 and
		// col = 34 - 32 = 2, so the position is (2, 2).
		int row = (tileSetID - 1) / this.width;
		int col = tileSetID - 1 - row * this.width;
		// Writing the result back makes later calls reuse this ID instead of rolling new random
		// choices.
		if (writeTileSetIDToTile) {
			tile.layers[tileLayerName].tileSetID = tileSetID;
		}
		return new Vector2(col, row);
	}

	/// <summary>
	/// TileGrid overload: same conversion, plus the processNonZeroTileSetIDs option.
	/// </summary>
	public virtual Vector2 GetTilePositionInGrid(Tile tile, string tileLayerName, int tileRow = 0, int tileCol = 0, TileGrid tileGrid = null, bool writeTileSetIDToTile = false) {
		int tileSetID = tile.layers[tileLayerName].tileSetID;
		// With processNonZeroTileSetIDs set, stored IDs are recomputed as well. The Wall branch
		// still reads the stored value, so a non-wall tile with a non-zero stored Wall ID falls
		// through to transparentTile.
		if (tileSetID == 0 || this.processNonZeroTileSetIDs) {
			if (tileLayerName == "Overlay" && tile.overlay != Tile.OverlayType.None) {
				tileSetID = this.OverlayTypeToTileSetID(tile.overlay, tileRow, tileCol, tileGrid);
			} else if (tileLayerName == "Wall" && (tile.terrain == Tile.TerrainType.Wall || tile.layers[tileLayerName].tileSetID == 0 && tile.terrain != Tile.TerrainType.None)) {
				tileSetID = this.TerrainTypeToTileSetID(tile.terrain, tileRow, tileCol, tileGrid);
			} else if (tileLayerName == "Floor" && tile.terrain == Tile.TerrainType.Floor) {
				tileSetID = this.TerrainTypeToTileSetID(tile.terrain, tileRow, tileCol, tileGrid);
			} else if (tileLayerName == "Pit" && tile.terrain == Tile.TerrainType.Pit) {
				tileSetID = this.TerrainTypeToTileSetID(tile.terrain, tileRow, tileCol, tileGrid);
			} else {
				tileSetID = this.transparentTile;
			}
		}
		int row = (tileSetID - 1) / this.width;
		int col = tileSetID - 1 - row * this.width;
		if (writeTileSetIDToTile) {
			tile.layers[tileLayerName].tileSetID = tileSetID;
		}
		return new Vector2(col, row);
	}
}
