/*
 * Grid of terrain types, sized empty or built from an existing matrix.
 */
using UnityEngine;
using System;

[Serializable]
public class TerrainGrid:Grid<Tile.TerrainType> {
    public TerrainGrid(int row, int col) : base(row, col) {
	}

    public TerrainGrid(Tile.TerrainType[,] newMatrix) : base(newMatrix) {
	}
}
