/*
 * Adds two 2-by-2 floor tile grids to the inherited LargeFloorTileDecoration setup and sets the
 * spawn chance to 0.025. It also excludes tiles that already have a FloorDoodad2 doodad or an
 * obstacle.
 */
using UnityEngine;
	
public class AirLargeFloorTileDeco : LargeFloorTileDecoration {
	public AirLargeFloorTileDeco() : base() {
		spawnChance = 0.025f;

		gridDecoGroups.Add("LargeFloorTile3", decoTemplate.Factory(new int[2,2]
			{
				{284, 285},
				{316, 317}
			}));
		
		gridDecoGroups.Add("LargeFloorTile4", decoTemplate.Factory(new int[2,2]
			{
				{278, 279},
				{310, 311}
			}));
		
		placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
		placementTests.Add(ObstacleTest.IsNotObstacleTest);
	}
}
