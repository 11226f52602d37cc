/*
 * Presents a rectangular window onto another TileGrid, reading and writing the array from its
 * GetGrid through indexes relative to rowOffset and colOffset.
 */
using UnityEngine;
using System;

// section of tile map with an x, y offset and defined width and height
public class TileGridSection:TileGrid {
	public int rowOffset;
	public int colOffset;
	/// <summary>
	/// Throws when the window's far corner, e.g. (5, 7) for offset (2, 3) and size 4x5, lies
	/// outside the source grid.
	/// </summary>
	public TileGridSection(TileGrid tileGrid, int rowOffset, int colOffset, int rowCount, int colCount):base() {
		this.rowOffset = rowOffset;
		this.colOffset = colOffset;
		_rowCount = rowCount;
		_colCount = colCount;
		grid = tileGrid.GetGrid();
		if(!tileGrid.InBounds(rowOffset + RowCount-1, colOffset+ ColCount-1)) {
			throw new IndexOutOfRangeException();	
		}
	}
	public int width {
		get{return _colCount;}	
	}
	public int height {
		get{return _rowCount;}	
	}
	
	public override Tile this[int x, int y] {
		get{
			if(!InBounds(x,y)){
				throw new IndexOutOfRangeException();	
			}
			return grid[rowOffset + x, colOffset + y];
		}
		set{
			if(!InBounds(x,y)){
				throw new IndexOutOfRangeException();	
			}
			grid[rowOffset+x, colOffset+y] = value;
		}
	}
}
