/*
 * Places an ice window prefab over a 3-by-2 block of wall, at a chance of 0.12 and at least 8
 * apart from another copy. Every cell of the block is claimed on the WallDoodad3 layer. The tests
 * require wall with no wall doodads, wall on both sides of rows 0 to 2, and no pits nearby. They
 * also require floor south of row 2, no obstacle within three tiles south, and an overlay within
 * four tiles north of row 0.
 */
using UnityEngine;

public class IceWindowDeco : Decoration
{
	public IceWindowDeco() : base()
	{
		this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Ice/IceWindow.prefab");
		this.spawnChance = 0.12f;
		this.spawnPrefab = true;
        this.prefabWorldOffsetX = 0f;
        this.prefabWorldOffsetY = 0f;
		this.minDupeDistance = 8f;

        // The bool grid and the name grid are both 3 rows by 2 columns and must keep the same
        // shape.
        this.gridDecoGroups.Add("IceWindow", new HasDoodadGridDecorator(new bool[,] { { true, true }, { true, true }, { true, true } },
            string.Empty, new string[,] { { "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3" } }, false, false));

		this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall));
        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3"));
        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2"));
        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad"));
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallEast) { conditionalRows = new int[] { 0, 1, 2 } });
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallWest) { conditionalRows = new int[] { 0, 1, 2 } });
        this.placementTests.Add(TerrainTypeTest.NotPit);
        this.placementTests.Add(AdjTileTest.NoPitSurround2);
        this.placementTests.Add(AdjTileTest.NoObstacleSouth3);
        this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) { conditionalRow = 2 });
        this.placementTests.Add(new AdjTileTest(t => t.overlay != Tile.OverlayType.None, MapOrdinalDirections.North, new OrdinalMagnitude(4)) { conditionalRow = 0 });

        return;
	}
}
