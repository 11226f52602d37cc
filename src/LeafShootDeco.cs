/*
 * Spawns the LeafShoot prefab on single floor tiles that are against a wall and have no floor
 * doodad, raised one world unit on Y. It marks the floor doodad through a shared auto tiler, and
 * the horizontal and vertical variants extend it.
 */
using UnityEngine;

public class LeafShootDeco : Decoration
{
    public LeafShootDeco() : base()
    {
        dimensions = new GridDimensions(1, 1, 1, 1);
        prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Earth/LeafShoot.prefab");
        spawnChance = .05f;
        spawnPrefab = true;
        prefabWorldOffsetX = 0;
        prefabWorldOffsetY = 1;
        minDupeDistance = 8;
        placementTests.Add(AdjTileTest.AgainstWall);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(TerrainTypeTest.Floor);

        autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);

    }
}
