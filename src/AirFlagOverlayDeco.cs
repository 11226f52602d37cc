/*
 * Spawns the AirFlagOverlay prefab on a single tile that passes the MajorCorner overlay test,
 * provided neither that tile nor its surroundings already hold an overlay doodad.
 */
using UnityEngine;

public class AirFlagOverlayDeco : Decoration {
	public AirFlagOverlayDeco() : base(0,0,MapOrdinalDirections.SouthEast) {
		dimensions = new GridDimensions(1,1,1,1);
		spawnPrefab = true;
		spawnChance = 0.2f;
		minDupeDistance = 4f;
		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirFlagOverlay.prefab");
		prefabWorldOffsetX = 0f;
		prefabWorldOffsetY = 0f;

		placementTests.Add(OverlayTypeTest.MajorCorner);
		placementTests.Add(HasDoodadTest.NoOverlayDoodadSetTest);
		placementTests.Add(AdjTileTest.NoOverlayDoodadSurround);
	}
}
