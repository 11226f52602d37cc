/*
 * Assigns each grid cell an overlay type from which of its eight neighbours hold floor, wall or
 * pit terrain and whether the cell itself does. For each cell a neighbour mask is built (through
 * TileSet for a Tile[,], through GetOverlayAdjTerrainDirs for a TileGrid), and GetOverlayTypeBase
 * turns that mask plus the cell's terrain into one overlay kind. GenerateDirectionalOverlay
 * applies this to a whole array in one pass. The GenerateOverlay coroutine does the same on a
 * TileGrid, widens each edge and corner overlay with Complete tiles, and yields every few rows.
 * The static overlayGenerationInProgress flag is state shared by every caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Chaos;

using EnumExtension = Chaos.EnumExtensions.EnumExtension;

public class OverlayGenerator
{
	/// <summary>
	/// Terrain kinds that count as occupied neighbours on the Tile[,] path;
	/// GetOverlayAdjTerrainDirs tests the same three kinds inline, so changing this array does not
	/// affect the TileGrid path.
	/// </summary>
	public static Tile.TerrainType[] validTerrainTypes = new Tile.TerrainType[] { Tile.TerrainType.Floor, Tile.TerrainType.Wall, Tile.TerrainType.Pit };

	#region Public
	/// <summary>
	/// True from the start of GenerateOverlay until its scan ends; being one static flag,
	/// overlapping runs share it.
	/// </summary>
	public static bool overlayGenerationInProgress = false;

	/// <summary>
	/// One shared tile instance with no terrain and a Complete overlay; since it is a single static
	/// object, a change to its fields is seen by every holder.
	/// </summary>
	public static readonly Tile overlayCompleteTile = new Tile(Tile.TerrainType.None, Tile.OverlayType.Complete, 0, Tile.ConnectionType.None);
	/// <summary>
	/// Reused by every yield in GenerateOverlay rather than creating a new wait object each time.
	/// </summary>
	private static WaitForFixedUpdate fixedWait = new WaitForFixedUpdate();

	public OverlayGenerator()
	{

	}

	/// <summary>
	/// Array overload: the neighbour mask comes from TileSet.GetAdjacentTerrainDirs with
	/// validTerrainTypes; row and col must lie inside the array or indexing throws.
	/// </summary>
	public static Tile.OverlayType GetOverlayType(int row, int col, Tile[,] tileMap)
	{
		return GetOverlayTypeBase(tileMap[row, col], TileSet.GetAdjacentTerrainDirs(row, col, tileMap, validTerrainTypes));
	}

	/// <summary>
	/// TileGrid overload: the same decision as the array version, but the mask is built by
	/// GetOverlayAdjTerrainDirs.
	/// </summary>
	public static Tile.OverlayType GetOverlayType(int row, int col, TileGrid tileGrid)
	{
		return GetOverlayTypeBase(tileGrid[row, col], GetOverlayAdjTerrainDirs(row, col, tileGrid));
	}

	/// <summary>
	/// Builds an eight-direction mask where row + 1 is South, row - 1 North, col - 1 West and col +
	/// 1 East, with diagonals combining them. A neighbour outside the grid or null adds nothing,
	/// and only Floor, Pit or Wall terrain sets its bit. Example: at row 0, col 0 with floor at
	/// (1,0) and (1,1), the result is South | SouthEast.
	/// </summary>
	public static MapOrdinalDirections GetOverlayAdjTerrainDirs(int tileRow, int tileCol, TileGrid tileGrid)
	{
		MapOrdinalDirections dirs = MapOrdinalDirections.None;

		int cols = tileGrid.ColCount;
		int rows = tileGrid.RowCount;

		if (tileRow < rows - 1)
		{
			if (tileGrid[tileRow + 1, tileCol] != null)
			{
				if (tileGrid[tileRow + 1, tileCol].terrain == Tile.TerrainType.Floor ||
					tileGrid[tileRow + 1, tileCol].terrain == Tile.TerrainType.Pit ||
					tileGrid[tileRow + 1, tileCol].terrain == Tile.TerrainType.Wall)
				{
					dirs |= MapOrdinalDirections.South;
				}
			}
		}

		if(tileRow > 0)
		{
			if (tileGrid[tileRow - 1, tileCol] != null)
			{
				if (tileGrid[tileRow - 1, tileCol].terrain == Tile.TerrainType.Floor ||
				   tileGrid[tileRow - 1, tileCol].terrain == Tile.TerrainType.Pit ||
				   tileGrid[tileRow - 1, tileCol].terrain == Tile.TerrainType.Wall)
				{
					dirs |= MapOrdinalDirections.North;
				}
			}
		}

		if(tileCol > 0)
		{
			if (tileGrid[tileRow, tileCol - 1] != null)
			{
				if (tileGrid[tileRow, tileCol - 1].terrain == Tile.TerrainType.Floor ||
				   tileGrid[tileRow, tileCol - 1].terrain == Tile.TerrainType.Pit ||
				   tileGrid[tileRow, tileCol - 1].terrain == Tile.TerrainType.Wall)
				{
					dirs |= MapOrdinalDirections.West;
				}
			}
		}

		if(tileCol < cols - 1)
		{
			if (tileGrid[tileRow, tileCol + 1] != null)
			{
				if (tileGrid[tileRow, tileCol + 1].terrain == Tile.TerrainType.Floor ||
				   tileGrid[tileRow, tileCol + 1].terrain == Tile.TerrainType.Pit ||
				   tileGrid[tileRow, tileCol + 1].terrain == Tile.TerrainType.Wall)
				{
					dirs |= MapOrdinalDirections.East;
				}
			}
		}

		// Diagonals need one bounds check per axis.
		if(tileRow < rows - 1 && tileCol > 0)
		{
			if (tileGrid[tileRow + 1, tileCol - 1] != null)
			{
				if (tileGrid[tileRow + 1, tileCol - 1].terrain == Tile.TerrainType.Floor ||
				   tileGrid[tileRow + 1, tileCol - 1].terrain == Tile.TerrainType.Pit ||
				   tileGrid[tileRow + 1, tileCol - 1].terrain == Tile.TerrainType.Wall)
				{
					dirs |= MapOrdinalDirections.SouthWest;
				}
			}
		}

		if(tileRow < rows - 1 && tileCol < cols - 1)
		{
			if (tileGrid[tileRow + 1, tileCol + 1] != null)
			{
				if (tileGrid[tileRow + 1, tileCol + 1].terrain == Tile.TerrainType.Floor ||
				   tileGrid[tileRow + 1, tileCol + 1].terrain == Tile.TerrainType.Pit ||
				   tileGrid[tileRow + 1, tileCol + 1].terrain == Tile.TerrainType.Wall)
				{
					dirs |= MapOrdinalDirections.SouthEast;
				}
			}
		}

		if(tileRow > 0 && tileCol > 0)
		{
			if (tileGrid[tileRow - 1, tileCol - 1] != null)
			{
				if (tileGrid[tileRow - 1, tileCol - 1].terrain == Tile.TerrainType.Floor ||
				   tileGrid[tileRow - 1, tileCol - 1].terrain == Tile.TerrainType.Pit ||
				   tileGrid[tileRow - 1, tileCol - 1].terrain == Tile.TerrainType.Wall)
				{
					dirs |= MapOrdinalDirections.NorthWest;
				}
			}
		}

		if(tileRow > 0 && tileCol < cols - 1)
		{
			if (tileGrid[tileRow - 1, tileCol + 1] != null)
			{
				if (tileGrid[tileRow - 1, tileCol + 1].terrain == Tile.TerrainType.Floor ||
				   tileGrid[tileRow - 1, tileCol + 1].terrain == Tile.TerrainType.Pit ||
				   tileGrid[tileRow - 1, tileCol + 1].terrain == Tile.TerrainType.Wall)
				{
					dirs |= MapOrdinalDirections.NorthEast;
				}
			}
		}

		return dirs;

	}

	/// <summary>
	/// Picks one overlay from the mask and the cell's own terrain by testing rules in a fixed
	/// order; the first match wins, so reordering the blocks changes results. isFloorOrWall is also
	/// true for Pit, and stays false for a null cell or any other terrain.
	/// </summary>
	public static Tile.OverlayType GetOverlayTypeBase(Tile curTile, MapOrdinalDirections validDirs)
	{
		bool isFloorOrWall = false;
		bool adjHorzWall = EnumExtension.HasFlag(validDirs, MapOrdinalDirections.East) || EnumExtension.HasFlag(validDirs, MapOrdinalDirections.West);

		if (curTile != null)
			isFloorOrWall = curTile.terrain == Tile.TerrainType.Floor || curTile.terrain == Tile.TerrainType.Wall || curTile.terrain == Tile.TerrainType.Pit;
		else
		{
			// A null cell with no occupied neighbour needs nothing; a non-null cell with an empty
			// mask still goes through the rules, so a lone floor tile ends up as BottomWall.
			if (validDirs == MapOrdinalDirections.None)
				return Tile.OverlayType.None;
		}

		// South Walls
		if (EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South))
		{
			// Occupied below plus a lower diagonal, with nothing east or west: an empty cell with
			// mask South | SouthWest becomes TopWall. This test ignores the cell's own terrain, so
			// floor cells can match it too.
			if (EnumExtension.HasFlag(validDirs, MapOrdinalDirections.SouthEast) || EnumExtension.HasFlag(validDirs, MapOrdinalDirections.SouthWest))
			{
				if (!adjHorzWall)
				{
					return Tile.OverlayType.TopWall;
				}
			}
		}

		// A non-floor cell with East and SouthEast occupied but South open, such as mask East |
		// SouthEast, becomes LeftWall; the next test mirrors this for the west side.
		if (!isFloorOrWall && EnumExtension.HasFlag(validDirs, MapOrdinalDirections.East) && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South) &&
		   EnumExtension.HasFlag(validDirs, MapOrdinalDirections.SouthEast))
		{
			return Tile.OverlayType.LeftWall;
		}

		if (!isFloorOrWall && EnumExtension.HasFlag(validDirs, MapOrdinalDirections.West) && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South) &&
		   EnumExtension.HasFlag(validDirs, MapOrdinalDirections.SouthWest))
		{
			return Tile.OverlayType.RightWall;
		}

		// A floor, wall or pit cell with none of the three southern neighbours occupied.
		if (isFloorOrWall && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South) &&
		   !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.SouthEast) && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.SouthWest))
		{
			return Tile.OverlayType.BottomWall;
		}

		// Top normal corners
		if (EnumExtension.HasFlag(validDirs, MapOrdinalDirections.SouthEast) && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.East) &&
		   !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South))
		{
			return Tile.OverlayType.TopLeftCorner;
		}

		if (EnumExtension.HasFlag(validDirs, MapOrdinalDirections.SouthWest) && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.West) &&
		   !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South))
		{
			return Tile.OverlayType.TopRightCorner;
		}

		// Bottom normal corners
		if (validDirs == (MapOrdinalDirections.East | MapOrdinalDirections.North | MapOrdinalDirections.NorthEast) ||
		   (!isFloorOrWall && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South) && 
			EnumExtension.HasFlag(validDirs, MapOrdinalDirections.East)))
		{
			return Tile.OverlayType.BottomLeftCorner;
		}

		if (validDirs == (MapOrdinalDirections.West | MapOrdinalDirections.North | MapOrdinalDirections.NorthWest) ||
		   (!isFloorOrWall && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South) &&
			EnumExtension.HasFlag(validDirs, MapOrdinalDirections.West)))
		{
			return Tile.OverlayType.BottomRightCorner;
		}

		// Horiz corners
		if (!isFloorOrWall && EnumExtension.HasFlag(validDirs, MapOrdinalDirections.East) && EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South))
		{
			return Tile.OverlayType.BottomRightWall;
		}

		if (!isFloorOrWall && EnumExtension.HasFlag(validDirs, MapOrdinalDirections.West) && EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South))
		{
			return Tile.OverlayType.BottomLeftWall;
		}

		// Remaining floor-type cells with nothing directly below: no SouthWest gives TopRightWall,
		// otherwise no SouthEast gives TopLeftWall. Example: a floor cell with East and SouthEast
		// occupied only becomes TopRightWall.
		if (isFloorOrWall && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South) && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.SouthWest))
		{
			return Tile.OverlayType.TopRightWall;
		}

		if (isFloorOrWall && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.South) && !EnumExtension.HasFlag(validDirs, MapOrdinalDirections.SouthEast))
		{
			return Tile.OverlayType.TopLeftWall;
		}

		// Cells matching no rule get no overlay, for example a floor cell with South and East
		// occupied.
		return Tile.OverlayType.None;
	}

	/// <summary>
	/// Single pass over a Tile[,] that overwrites every existing tile's overlay, setting None where
	/// no rule matches, and creates a terrain-None tile only for a null cell that needs an overlay.
	/// The overlay is computed before the cell is filled.
	/// </summary>
	public static void GenerateDirectionalOverlay(Tile[,] tileMap)
	{
		int rows = tileMap.GetLength(0);
		int cols = tileMap.GetLength(1);

		for (int rowIndex = 0; rowIndex < rows; rowIndex++)
		{
			for (int colIndex = 0; colIndex < cols; colIndex++)
			{
				Tile.OverlayType overlayType = GetOverlayType(rowIndex, colIndex, tileMap);
				Tile curTile = tileMap[rowIndex, colIndex];
				if (curTile == null)
				{
					if (overlayType != Tile.OverlayType.None)
					{
						tileMap[rowIndex, colIndex] = new Tile(Tile.TerrainType.None, Tile.OverlayType.None, 0, Tile.ConnectionType.None);
						curTile = tileMap[rowIndex, colIndex];
					}
					else
					{
						continue;
					}
				}
				curTile.overlay = overlayType;
			}
		}
	}

	/// <summary>
	/// Coroutine that sets overlays on a TileGrid and then widens edge and corner overlays by
	/// thickness cells. The scan keeps a margin of thickness - 1 cells on each side so every fill
	/// offset stays inside the grid: with 10 rows and thickness 3, heightComparison is 8 and rows 2
	/// through 7 are scanned. A computed None leaves the cell's existing overlay untouched.
	/// </summary>
	public static IEnumerator GenerateOverlay(TileGrid tileGrid, int thickness, int yieldInterval = 64)
	{
		overlayGenerationInProgress = true;

		int heightComparison = tileGrid.RowCount - thickness + 1;
		int widthComparison = tileGrid.ColCount - thickness + 1;

		bool yIsZero = false;
		bool yIsNeg = false;
		bool xIsZero = false;
		bool xIsNeg = false;
		bool tileIsValid = false;

		// Top down, left to right
		for (int rowIndex = thickness - 1; rowIndex < heightComparison; rowIndex++)
		{
			for (int colIndex = thickness - 1; colIndex < widthComparison; colIndex++)
			{
				Tile.OverlayType currentOverlay = GetOverlayType(rowIndex, colIndex, tileGrid);
				if (currentOverlay == Tile.OverlayType.None)
				{
					continue;
				}
				else
				{
					if (tileGrid[rowIndex, colIndex] == null)
					{
						tileGrid[rowIndex, colIndex] = new Tile(Tile.TerrainType.None, currentOverlay, 0, Tile.ConnectionType.None);
					}
					else
					{
						// An existing overlay is replaced unless the new value is Complete and the
						// cell already has an overlay.
						if (currentOverlay != Tile.OverlayType.Complete || tileGrid[rowIndex, colIndex].overlay == Tile.OverlayType.None)
						{
							tileGrid[rowIndex, colIndex].overlay = currentOverlay;
						}
					}
				}
				Tile currentTile = tileGrid[rowIndex, colIndex];

				tileIsValid = false;
				// Reads the stored overlay rather than currentOverlay and maps each of the eight
				// listed kinds to a fill direction, where yIsNeg means rows upward and xIsNeg
				// means columns leftward. Every case sets all four flags, so values left from the
				// previous cell never carry over; TopLeftWall, TopRightWall, BottomLeftWall,
				// BottomRightWall and any other value leave tileIsValid false and skip the fill.
				switch (currentTile.overlay)
				{
					case Tile.OverlayType.TopWall:
						yIsZero = false;
						yIsNeg = true;
						xIsZero = true;
						xIsNeg = false;
						tileIsValid = true;
						break;
					case Tile.OverlayType.LeftWall:
						yIsZero = true;
						yIsNeg = false;
						xIsZero = false;
						xIsNeg = true;
						tileIsValid = true;
						break;
					case Tile.OverlayType.RightWall:
						yIsZero = true;
						yIsNeg = false;
						xIsZero = false;
						xIsNeg = false;
						tileIsValid = true;
						break;
					case Tile.OverlayType.BottomWall:
						yIsZero = false;
						yIsNeg = false;
						xIsZero = true;
						xIsNeg = false;
						tileIsValid = true;
						break;
					case Tile.OverlayType.TopLeftCorner:
						yIsZero = false;
						yIsNeg = true;
						xIsZero = false;
						xIsNeg = true;
						tileIsValid = true;
						break;
					case Tile.OverlayType.TopRightCorner:
						yIsZero = false;
						yIsNeg = true;
						xIsZero = false;
						xIsNeg = false;
						tileIsValid = true;
						break;
					case Tile.OverlayType.BottomLeftCorner:
						yIsZero = false;
						yIsNeg = false;
						xIsZero = false;
						xIsNeg = true;
						tileIsValid = true;
						break;
					case Tile.OverlayType.BottomRightCorner:
						yIsZero = false;
						yIsNeg = false;
						xIsZero = false;
						xIsNeg = false;
						tileIsValid = true;
						break;
				}

				if (!tileIsValid)
				{
					continue;
				}

				// Walks a thickness by thickness block anchored at the cell, skipping the cell
				// itself. A zero axis collapses that offset to 0, so a straight wall reaches
				// thickness - 1 cells in a line and revisits them, which changes nothing the
				// second time. Example: TopLeftCorner at (5,5) with thickness 2 fills (5,4), (4,5)
				// and (4,4).
				for (int heightOffset = 0; heightOffset < thickness; heightOffset++)
				{
					for (int widthOffset = 0; widthOffset < thickness; widthOffset++)
					{
						if (heightOffset == 0 && widthOffset == 0)
						{
							continue;
						}

						int innerHeight = yIsZero ? 0 : (yIsNeg ? -heightOffset : heightOffset);
						int innerWidth = xIsZero ? 0 : (xIsNeg ? -widthOffset : widthOffset);

						Tile innerTile = tileGrid[rowIndex + innerHeight, colIndex + innerWidth];

						// Empty cells become new Complete tiles; an existing tile keeps any
						// overlay it has, and only one with terrain None or Impassable and no
						// overlay is marked Complete, so floor, wall and pit cells stay as they
						// are here.
						if (innerTile == null)
						{
							tileGrid[rowIndex + innerHeight, colIndex + innerWidth] = new Tile(Tile.TerrainType.None,
								Tile.OverlayType.Complete, 0, Tile.ConnectionType.None);
						}
						else
						{
							if (innerTile.overlay != Tile.OverlayType.None)
							{
								continue;
							}

							if (innerTile.terrain == Tile.TerrainType.None || innerTile.terrain == Tile.TerrainType.Impassable)
							{
								innerTile.overlay = Tile.OverlayType.Complete;
							}
						}
					}
				}
			}
			// After each row, waits one fixed update when the row index is a multiple of
			// yieldInterval; 0 or less turns waiting off. With the default 64 and thickness 1, the
			// waits follow rows 0, 64 and 128.
			if (yieldInterval > 0 && rowIndex % yieldInterval == 0)
			{
				yield return fixedWait;
			}
		}

		overlayGenerationInProgress = false;
		yield break;
	}
	#endregion Public
}
