/*
 * Sets up the weapon rack prefab at a 0.07 chance on floor with a wall north of row 0, away from
 * pits, enemies, connections and obstacles. Its 2 by 2 HasDoodadGridDecorator, registered as
 * "ArmorDisplayDeco", names FloorDoodad for every cell.
 */
using System;

public class WeaponRackDeco : Decoration {
	public WeaponRackDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Store/WeaponRack.prefab");
		spawnChance = 0.07f;
		spawnPrefab = true;
		prefabWorldOffsetX = 1f;
		prefabWorldOffsetY = 1.5f;
		minDupeDistance = 2f;
		
		gridDecoGroups.Add("ArmorDisplayDeco", new HasDoodadGridDecorator(new bool[,] {
			{ false, false },
			{ false, false }
		}, string.Empty, new string[,] {
			{ "FloorDoodad", "FloorDoodad" },
			{ "FloorDoodad", "FloorDoodad" }
		}, true, false));

		placementTests.Add(TerrainTypeTest.Floor);
		placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
		placementTests.Add(ObstacleTest.IsNotObstacleTest);
		placementTests.Add(ConnectionTypeTest.None);
		placementTests.Add(AdjTileTest.WallNorthRow0);
		placementTests.Add(AdjTileTest.NoPitSurround2);
		placementTests.Add(HasEnemyTest.NoEnemyTest);
	}
}
