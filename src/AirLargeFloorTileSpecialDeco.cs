/*
 * Special large floor tiles. The inherited tests stay, but every inherited grid group is cleared
 * and replaced by three 2-by-2 grids, and the decoration joins the AirFloorDoodadLarge group with
 * 10-unit spacing.
 */
using UnityEngine;
	
public class AirLargeFloorTileSpecialDeco : AirLargeFloorTileDeco {
	public AirLargeFloorTileSpecialDeco() : base() {
		spawnChance = 0.025f;
		minDupeDistance = 10f;
		globalSpawnGroup = "AirFloorDoodadLarge";
		
		// Without this Clear, LargeFloorTile3 and LargeFloorTile4 from the parent constructor
		// would remain alongside the new groups.
		gridDecoGroups.groups.Clear();
		gridDecoGroups.Add("LargeFloorTile0", decoTemplate.Factory(new int[2,2]
			{
				{216, 217},
				{248, 249}
			}));
		
		gridDecoGroups.Add("LargeFloorTile1", decoTemplate.Factory(new int[2,2]
			{
				{218, 219},
				{250, 251}
			}));
		
		gridDecoGroups.Add("LargeFloorTile2", decoTemplate.Factory(new int[2,2]
			{
				{220, 221},
				{252, 253}
			}));

		autoTilers.Add(new AutoTiler(null, null, null, true, false, null, "FloorDoodad"));
	}
}
