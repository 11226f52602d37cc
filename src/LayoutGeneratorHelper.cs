/*
 * Prepares room and hallway tile grids for the map and tests where they fit. GetAdjustedTileGrid
 * stamps each tile with its room stub and collects connection tiles into a dictionary keyed by
 * grid coordinate; for rooms it first wraps the grid in an impassable border. PaveConnectionPaths
 * then clears the tiles beyond each connection and drops those origin-side connections that are
 * not part of a run spaced four apart. CanPlaceGrid scores a grid against the map at an offset.
 * Loop counters and scratch values are static fields shared by these methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class LayoutGeneratorHelper
{
	private static Tile tempTile;
	/// <summary>
	/// Shared by GetAdjustedTileGrid and CanPlaceGrid; neither calls the other, so the reuse stays
	/// sequential.
	/// </summary>
	private static int rowIter, colIter;
	private static TileGrid adjGrid;

	private static Tile.ConnectionType originConnType, foundConnType;
	private static IntVec2 placeRoomMax;
	private static int placeRoomState;

	public static void GetAdjustedTileGrid(ref TileGrid givenGrid, RoomStub givenStub, ref Dictionary<IntVec2, Tile> givenConnectionDict, bool isRoom)
	{
		// Rows get the full padding on each side and columns half of it: a 10x6 room becomes
		// 18x10, with the original at rows 4-13 and columns 2-7.
		int roomPadding = 4;
		int halfPadding = roomPadding / 2;

		if(isRoom) {
			adjGrid = new TileGrid(givenGrid.RowCount + 2 * roomPadding, givenGrid.ColCount + 2 * halfPadding);
			// These are exclusive bounds: the first padded row and column after the copied
			// interior, 14 and 8 in the 10x6 example.
			adjustedMax.x = adjGrid.RowCount - roomPadding;
			adjustedMax.y = adjGrid.ColCount - halfPadding;
			for(rowIter = 0; rowIter < adjGrid.RowCount; rowIter++) {
				for(colIter = 0; colIter < adjGrid.ColCount; colIter++) {
					if(rowIter < roomPadding || colIter < halfPadding || rowIter >= adjustedMax.x || colIter >= adjustedMax.y) {
						adjGrid[rowIter, colIter] = new Tile(Tile.TerrainType.Impassable, Tile.OverlayType.None, 0, Tile.ConnectionType.None);
					} else {
						// Interior cells map back to the source by subtracting the padding
						// offsets.
						tempTile = givenGrid[rowIter - roomPadding, colIter - halfPadding];
						if(tempTile == null) {
							adjGrid[rowIter, colIter] = new Tile(Tile.TerrainType.Impassable, Tile.OverlayType.None, 0, Tile.ConnectionType.None);
						} else {
							adjGrid[rowIter, colIter] = new Tile(tempTile);

							// Connection keys are recorded in padded coordinates, matching the
							// grid that replaces givenGrid; Dictionary.Add throws if the key is
							// already present, so the dictionary must not already hold these
							// coordinates.
							if(adjGrid[rowIter, colIter].connection != Tile.ConnectionType.None)
								givenConnectionDict.Add(new IntVec2(rowIter, colIter), adjGrid[rowIter, colIter]);
						}
					}

					// Every cell, border included, gets the stub, which CanPlaceTile needs to be
					// non-null.
					adjGrid[rowIter, colIter].roomStub = givenStub;
				}
			}
			// The caller's grid is replaced by the padded one through the ref parameter.
			givenGrid = adjGrid;
		} else {
			// Other grids keep their size; null cells are skipped and so get no stub.
			for(rowIter = 0; rowIter < givenGrid.RowCount; rowIter++) {
				for(colIter = 0; colIter < givenGrid.ColCount; colIter++) {
					if(givenGrid[rowIter, colIter] == null) continue;
					if(givenGrid[rowIter, colIter].connection != Tile.ConnectionType.None)
						givenConnectionDict.Add(new IntVec2(rowIter, colIter), givenGrid[rowIter, colIter]);
					givenGrid[rowIter, colIter].roomStub = givenStub;
				}
			}
		}
	}

	// only call this on a modifiable copy of the tilegrid; not on a grid you intend to modify directly

	private static Vector2 adjustedMax = Vector2.zero;
	private static IntVec2 foundConnCoord = new IntVec2();

	public static void PaveConnectionPaths(ref TileGrid givenGrid, MapDirections givenDirection, ref Dictionary<IntVec2, Tile> givenConnectionDict, ref List<IntVec2> givenConnectionList)
	{
		List<IntVec2> originConnList = new List<IntVec2>();

		// ignore required connections
		switch(givenDirection) {
			case MapDirections.North:
				originConnType = Tile.ConnectionType.TopOptional;
				break;
			case MapDirections.South:
				originConnType = Tile.ConnectionType.BottomOptional;
				break;
			case MapDirections.East:
				originConnType = Tile.ConnectionType.RightOptional;
				break;
			case MapDirections.West:
				originConnType = Tile.ConnectionType.LeftOptional;
				break;
			default:
				originConnType = Tile.ConnectionType.None;
				break;
		}

		// create paths determined immediately by connections
		foreach(KeyValuePair<IntVec2, Tile> entry in givenConnectionDict) {
			foundConnCoord = entry.Key;
			foundConnType = Tile.ConnectionType.None;

			// Each connection clears every tile from its cell out to the grid edge in the
			// direction it faces; the connection tile itself is kept.
			if(entry.Value.connection == Tile.ConnectionType.TopOptional || entry.Value.connection == Tile.ConnectionType.TopRequired) {
				// Required and optional connections on the same side fold into the Optional value
				// so they can be compared with originConnType.
				foundConnType = Tile.ConnectionType.TopOptional;
				for(int i = foundConnCoord.x - 1; i >= 0; i--) {
					givenGrid[i, foundConnCoord.y] = null;
				}
			} else if(entry.Value.connection == Tile.ConnectionType.BottomOptional || entry.Value.connection == Tile.ConnectionType.BottomRequired) {
				foundConnType = Tile.ConnectionType.BottomOptional;
				for(int i = foundConnCoord.x + 1; i < givenGrid.RowCount; i++) {
					givenGrid[i, foundConnCoord.y] = null;
				}
			} else if(entry.Value.connection == Tile.ConnectionType.RightOptional || entry.Value.connection == Tile.ConnectionType.RightRequired) {
				foundConnType = Tile.ConnectionType.RightOptional;
				for(int i = foundConnCoord.y + 1; i < givenGrid.ColCount; i++) {
					givenGrid[foundConnCoord.x, i] = null;
				}
			} else if(entry.Value.connection == Tile.ConnectionType.LeftOptional || entry.Value.connection == Tile.ConnectionType.LeftRequired) {
				foundConnType = Tile.ConnectionType.LeftOptional;
				for(int i = foundConnCoord.y - 1; i >= 0; i--) {
					givenGrid[foundConnCoord.x, i] = null;
				}
			}

			if(foundConnType == originConnType)
				originConnList.Add(foundConnCoord);
		}

		// build new connection list by ensuring connection continuity
		IntVec2 perpXVec = (givenDirection == MapDirections.North || givenDirection == MapDirections.South ? new IntVec2(0, 1) : new IntVec2(1, 0));
		int hallWidth = 4;

		// find initial position in connection path
		for(int i = 0; i < originConnList.Count; i++) {
			// A run starts at any origin connection that has no neighbour one step back along the
			// edge.
			if(!originConnList.Contains(originConnList[i] - perpXVec))
				givenConnectionList.Add(originConnList[i]);
		}

		IntVec2 checkCoord;

		// find adjacent connection positions to the right or down to form a connected path
		for(int i = 0; i < givenConnectionList.Count; i++) {
			checkCoord = givenConnectionList[i] + perpXVec * (float)hallWidth;
			if(originConnList.Contains(checkCoord)) {
				givenConnectionList.Add(checkCoord);
			}
		}

		// remove any disconnected paths
		for(int i = 0; i < originConnList.Count; i++) {
			if(!givenConnectionList.Contains(originConnList[i])) {
				givenConnectionDict.Remove(originConnList[i]);
			}
		}
	}

	/// <summary>
	/// Returns the worst CanPlaceTile result over all non-null room tiles, stopping at the first 2;
	/// null room cells fit anywhere.
	/// </summary>
	public static int CanPlaceGrid(TileGrid givenRoomGrid, TileGrid givenMapGrid, IntVec2 givenStart)
	{
		placeRoomMax = new IntVec2(givenRoomGrid.RowCount, givenRoomGrid.ColCount);
		placeRoomState = 0;

		for(rowIter = 0; rowIter < placeRoomMax.x; rowIter++) {
			for(colIter = 0; colIter < placeRoomMax.y; colIter++) {
				// if map tile doesn't exist, room tile is impassable, or rows and columns go out of bounds
				tempTile = givenRoomGrid[rowIter, colIter];
				if(tempTile != null) {
					placeRoomState = Mathf.Max(placeRoomState, CanPlaceTile(givenStart.x + rowIter, givenStart.y + colIter, givenMapGrid, tempTile));
				}

				// if state is 2, then its completely impassable
				if(placeRoomState == 2) return 2;
			}
		}

		return placeRoomState;
	}

	// 0 = placeable, 1 = placeable w/ hall overlap, 2 = not placeable
	private static int CanPlaceTile(int givenX, int givenY, TileGrid givenMapGrid, Tile givenCheckTile)
	{

		// An empty in-bounds map cell accepts anything; an occupied one only accepts hallway on
		// hallway, and every other case, including out of bounds, gives 2.
		if(IsValidPosition(givenX, givenY)) {
			if(givenMapGrid[givenX, givenY] == null) {
				return 0;
			}

			if(givenMapGrid[givenX, givenY].terrain == Tile.TerrainType.Impassable) {
				return 2;
			}

			if(givenMapGrid[givenX, givenY].roomStub == null) {
				Debug.Log("Existing tile room stub shouldn't be null.");
				return 2;
			}

			if(givenCheckTile.roomStub == null) {
				Debug.Log("Given tile room stub shouldn't be null.");
				return 2;
			}

			if(givenMapGrid[givenX, givenY].roomStub.type == RoomType.Hallway && givenCheckTile.roomStub.type == RoomType.Hallway) {
				return 1;
			}
		}

		return 2;
	}

	private static bool IsValidPosition(int givenX, int givenY)
	{
		// Coordinates below 8, or at or past LayoutGenerator.mapSizePadded, count as out of
		// bounds.
		return (
			givenX >= 8 && givenX < LayoutGenerator.mapSizePadded.x &&
			givenY >= 8 && givenY < LayoutGenerator.mapSizePadded.y
		);
	}
}
