/*
 * Spawns the icicle prefab on a 2-by-2 floor footprint at a chance of 0.05, offset by 1 and 1.5
 * world units. It is placed only where there is no floor doodad, obstacle, enemy or connection.
 * These tests come after any that the base constructor adds.
 */
using UnityEngine;

public class IcicleDecoration : FloorDoodadAll2x2Deco
{
	public IcicleDecoration() : base()
	{
		this.dimensions = new GridDimensions(2, 2, 2, 2);
		this.spawnChance = 0.05f;
		this.spawnPrefab = true;
		this.minDupeDistance = 4f;
        this.prefabWorldOffsetX = 1f;
        this.prefabWorldOffsetY = 1.5f;
		this.prefab = Icicle.Prefab;

        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
        this.placementTests.Add(TerrainTypeTest.Floor);
		this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
        this.placementTests.Add(HasEnemyTest.NoEnemyTest);
		this.placementTests.Add(ConnectionTypeTest.None);

        this.autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);

		return;
	}
}
