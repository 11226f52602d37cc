/*
 * Weighted item holding tile-index arrays for the middle and edges of one tile style, single
 * indices for four corner tiles, a terrain material, and numeric limits with defaults.
 */
using UnityEngine;

public class PathTileSet : WeightedItem {
	public int[] pathTiles;

	public int[] topPathTiles;
	public int[] botPathTiles;
	public int[] leftPathTiles;
	public int[] rightPathTiles;
	public int[] botRightPathTile;
	public int[] botLeftPathTile;
	public int[] topRightPathTile;
	public int[] topLeftPathTile;
	public int botRightCornerPathTile;
	public int botLeftCornerPathTile;
	public int topRightCornerPathTile;
	public int topLeftCornerPathTile;
	public Tile.TerrainMaterial terrainMaterial;

	public int maxTileCount = 999;
	public int minTileCount;
	public int minPathDist;
	public float newPathSpawnChance = 0.01f;
	public float maxDistFromSeed = 999;

	/// <summary>
	/// Weight and name go to the base constructor and are then assigned again here; the material
	/// defaults to None.
	/// </summary>
	public PathTileSet(int newWeight, string newName, Tile.TerrainMaterial newTerrainMaterial = Tile.TerrainMaterial.None) : base(newWeight, newName) {
		weight = newWeight;
		name = newName;
		terrainMaterial = newTerrainMaterial;
	}
}
