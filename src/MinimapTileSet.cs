/*
 * Picks minimap tile indices for each grid cell from its terrain or overlay and from which
 * neighbouring cells are floor or pit. Wall cells take an edge or corner piece facing the nearest
 * floor, floor cells take one flat floor tile, and anything unmatched falls back to the inherited
 * transparent tile. Pit terrain is handed to the inherited PitToTileSetID, while
 * PitToTileSetIDSubFunction picks a pit edge or corner from the pit's neighbours and the pit row
 * counts it is given. Tile ids come from the fixed fields below plus inherited wall and corner
 * fields.
 */
using Chaos.EnumExtensions;

public class MinimapTileSet : CastleBaseTileSet {
	/// <summary>
	/// Fixed indices into the minimap tile material; the pit group gives one piece per edge and
	/// corner of a pit region plus a plain interior tile.
	/// </summary>
	private int floorTile = 163;
	private int leftWallTile = 33;
	private int rightWallTile = 44;
	private int topWallOverlayTile = 2;
	private int botWallTile = 354;
	private int pitTile = 578;
	private int rightPitTile = 458;
	private int leftPitTile = 459;
	private int botPitTile = 522;
	private int topPitTile = 554;
	private int topLeftPitTile = 524;
	private int topRightPitTile = 525;
	private int bottomLeftPitTile = 556;
	private int bottomRightPitTile = 557;

	public MinimapTileSet(string tileSetMaterialName) : base(tileSetMaterialName) {
		processNonZeroTileSetIDs = true;
	}

	/// <summary>
	/// Pit terrain returns at once; walls are then classified by floor to the south, east or west,
	/// and floors map straight to floorTile.
	/// </summary>
	public override int TerrainTypeToTileSetID (Tile.TerrainType terrain, int tileRow, int tileCol, TileGrid tileGrid) {
		bool floorEast = false;
		bool floorWest = false;
		bool floorSouth = false;
		if (terrain == Tile.TerrainType.Pit) {
			return PitToTileSetID(tileRow, tileCol, tileGrid);
		}
		if (terrain == Tile.TerrainType.Wall) {
			floorEast = AdjTileTest.FloorEast.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
			floorWest = AdjTileTest.FloorWest.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
			floorSouth = AdjTileTest.FloorSouth.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
			// Corner checks come before single-side checks, so a wall with floor south and east
			// becomes the bottom-right piece rather than leftWallTile.
			if (floorSouth && floorEast) {
				return bottomRightWallTile;
			}
			if (floorSouth && floorWest) {
				return bottomLeftWallTile;
			}
			// East is tested before west, so a wall with floor on both sides but not south takes
			// leftWallTile; a wall with floor only to the north, or none at all, reaches
			// transparentTile.
			if (floorEast) {
				return leftWallTile;
			}
			if (floorWest) {
				return rightWallTile;
			}
			if (floorSouth) {
				return topWallOverlayTile;
			}
		} else if (terrain == Tile.TerrainType.Floor) {
			return floorTile;
		}
		return transparentTile;
	}

	/// <summary>
	/// Adjacency decides first and the overlay kind is only a fallback; this reads tileGrid at
	/// once, so a grid has to be passed despite the null default.
	/// </summary>
	public override int OverlayTypeToTileSetID (Tile.OverlayType overlay, int tileRow = 0, int tileCol = 0, TileGrid tileGrid = null) {
		bool floorNorth;
		bool floorWest;
		bool floorEast;
		Tile tile = tileGrid[tileRow, tileCol];
		// An overlay lying over floor terrain is always drawn as plain floor.
		if (tile.terrain == Tile.TerrainType.Floor) {
			return floorTile;
		}
		// Unlike terrain walls, overlays look north, so floor above gives bottom or top-corner
		// pieces; e.g. floor north and west gives topLeftWallTile.
		floorEast = AdjTileTest.FloorEast.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
		floorWest = AdjTileTest.FloorWest.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
		floorNorth = AdjTileTest.FloorNorth.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
		if (floorNorth && floorEast) {
			return topRightWallTile;
		}
		if (floorNorth && floorWest) {
			return topLeftWallTile;
		}
		if (floorNorth) {
			return botWallTile;
		}
		if (floorEast) {
			return leftWallTile;
		}
		if (floorWest) {
			return rightWallTile;
		}
		// Reached only when no side neighbour is floor; several overlay kinds collapse to floor or
		// to the plain side walls on the minimap.
		switch (overlay) {
		case Tile.OverlayType.TopWall:
			return topWallOverlayTile;
		case Tile.OverlayType.BottomWall:
			return floorTile;
		case Tile.OverlayType.RightWall:
			return rightWallTile;
		case Tile.OverlayType.LeftWall:
			return leftWallTile;
		case Tile.OverlayType.TopLeftCorner:
			return topLeftCornerTile;
		case Tile.OverlayType.TopRightCorner:
			return topRightCornerTile;
		case Tile.OverlayType.BottomLeftCorner:
			return bottomLeftCornerTile;
		case Tile.OverlayType.BottomRightCorner:
			return bottomRightCornerTile;
		case Tile.OverlayType.TopLeftWall:
			return floorTile;
		case Tile.OverlayType.TopRightWall:
			return floorTile;
		case Tile.OverlayType.BottomLeftWall:
			return rightWallTile;
		case Tile.OverlayType.BottomRightWall:
			return leftWallTile;
		}
		return transparentTile;
	}

	/// <summary>
	/// Classifies one pit cell by its row in a pit column (pitTilesAbove, pitTilesBelow) and
	/// whether the east and west neighbours are pit; a missing cell yields transparentTile.
	/// </summary>
	public override int PitToTileSetIDSubFunction (TileGrid tileGrid, int tileRow, int tileCol, int pitTilesAbove = 0, int pitTilesBelow = 0) {
		Tile tile = tileGrid[tileRow, tileCol];
		if (tile == null) {
			return transparentTile;
		}
		bool floorEast = AdjTileTest.FloorEast.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
		bool floorWest = AdjTileTest.FloorWest.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
		bool wallEast = floorEast || AdjTileTest.WallOrOverlayEast.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
		bool wallWest = floorWest || AdjTileTest.WallOrOverlayWest.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
		bool wallSouth = AdjTileTest.FloorSouth.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0) || AdjTileTest.WallOrOverlaySouth.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
		bool wallNorth = AdjTileTest.FloorNorth.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0) || AdjTileTest.WallOrOverlayNorth.Test(tileGrid, tileRow, tileCol, 0, 0, 0, 0);
		// Returns flags for the neighbours that satisfy the pit test, read below through HasFlag
		// for East and West.
		MapOrdinalDirections mapOrdinalDirections = TileSet.CheckAdjacentTiles(tileRow, tileCol, tileGrid, (Tile t) => t.terrain == Tile.TerrainType.Pit);
		// Top row of a pit: pits on both sides give botPitTile, no pit east gives topRightPitTile,
		// otherwise topLeftPitTile; e.g. pitTilesAbove 0 with pit only to the west gives
		// topRightPitTile.
		if (pitTilesAbove == 0) {
			if (mapOrdinalDirections.HasFlag(MapOrdinalDirections.East) && mapOrdinalDirections.HasFlag(MapOrdinalDirections.West)) {
				return botPitTile;
			}
			if (!mapOrdinalDirections.HasFlag(MapOrdinalDirections.East)) {
				return topRightPitTile;
			}
			return topLeftPitTile;
		} else {
			// Bottom row: same east/west test, mapping to topPitTile, bottomRightPitTile or
			// bottomLeftPitTile.
			if (pitTilesBelow == 0) {
				if (mapOrdinalDirections.HasFlag(MapOrdinalDirections.East) && mapOrdinalDirections.HasFlag(MapOrdinalDirections.West)) {
					return topPitTile;
				}
				if (!mapOrdinalDirections.HasFlag(MapOrdinalDirections.East)) {
					return bottomRightPitTile;
				}
				return bottomLeftPitTile;
			}
			// Interior rows: a cell with no pit on either side takes leftPitTile because east is
			// checked first; pits on both sides give pitTile.
			if (!mapOrdinalDirections.HasFlag(MapOrdinalDirections.East)) {
				return leftPitTile;
			}
			if (!mapOrdinalDirections.HasFlag(MapOrdinalDirections.West)) {
				return rightPitTile;
			}
			return pitTile;
		}
	}
}
