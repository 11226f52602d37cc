/*
 * Sets up a square wooden basket prefab on top of HorWallDoodadLineDecoration's setup with
 * argument 0. It adds a one-cell HasDoodadGridDecorator for "FloorDoodad" and tests that no floor
 * doodad layer is already set.
 */
using System;

public class WoodenBasketDeco : HorWallDoodadLineDecoration {
	public WoodenBasketDeco() : base(0) {
		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/WoodenBasketSquare.prefab");
		spawnChance = 0.04f;
		spawnPrefab = true;
		prefabWorldOffsetX = 0.5f;
		prefabWorldOffsetY = 1f;
		minDupeDistance = 6f;

		gridDecoGroups.Add("HorDeco1", new HasDoodadGridDecorator(new bool[,] {
			{ true }
		}, "FloorDoodad", null, false, false));

		placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
		placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
		placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
		placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
	}
}
