/*
 * Lays grate strips along hallways as FloorDoodad tiles only: it turns prefab spawning off, sets
 * dimensions to null and offers six grids. Three are vertical strips two columns wide and three
 * are horizontal strips two rows high. It then swaps the base's two-tile floor surround test for
 * the one-tile version and adds a Hallway room-stub test, keeping the base spacing and spawn
 * group.
 */
using UnityEngine;

public class AirFloorHallwayGrateDeco : AirFloorGrateBaseDeco {
	public AirFloorHallwayGrateDeco() : base() {
		dimensions = null;
		spawnChance = 0.2f;
		spawnPrefab = false;

		// Each vertical strip keeps {813,817} as its first row and {941,945} as its last, and
		// fills the rows between from the same pairs. This gives 11, 8 and 5 rows for groups 0, 1
		// and 2.
		gridDecoGroups.Add("AirFloorHallwayGrate0",new TileSetIDGridDecorator(new int[11,2]
		{
			{813,817},
			{845,849},
			{877,881},
			{877,881},
			{909,913},
			{845,849},
			{877,881},
			{845,849},
			{877,881},
			{877,881},
			{941,945}
		},
		new string[11,2]
		{
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"}
		}));

		gridDecoGroups.Add("AirFloorHallwayGrate1",new TileSetIDGridDecorator(new int[8,2]
		{
			{813,817},
			{845,849},
			{877,881},
			{877,881},
			{909,913},
			{845,849},
			{877,881},
			{941,945}
		},
		new string[8,2]
		{
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"}
		}));

		gridDecoGroups.Add("AirFloorHallwayGrate2",new TileSetIDGridDecorator(new int[5,2]
		{
			{813,817},
			{909,913},
			{845,849},
			{877,881},
			{941,945}
		},
		new string[5,2]
		{
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad"}
		}));

		// Horizontal strips grow by repeating the middle run 814,815,816 (942,943,944 in the
		// second row): 5 columns is 1+3+1, 8 is 1+3+3+1 and 11 is 1+3+3+3+1.
		gridDecoGroups.Add("AirFloorHallwayGrate3",new TileSetIDGridDecorator(new int[2,5]
		{
			{813,814,815,816,817},
			{941,942,943,944,945}
		},
		new string[2,5]
		{
			{"FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad"}
		}));

		gridDecoGroups.Add("AirFloorHallwayGrate4",new TileSetIDGridDecorator(new int[2,8]
		{
			{813,814,815,816,814,815,816,817},
			{941,942,943,944,942,943,944,945}
		},
		new string[2,8]
		{
			{"FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad"}
		}));

		gridDecoGroups.Add("AirFloorHallwayGrate5",new TileSetIDGridDecorator(new int[2,11]
		{
			{813,814,815,816,814,815,816,814,815,816,817},
			{941,942,943,944,942,943,944,942,943,944,945}
		},
		new string[2,11]
		{
			{"FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad"},
			{"FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad","FloorDoodad"}
		}));

		// The base constructor has already run, so both tests are in the list here; removal relies
		// on passing the same static members the base added.
		placementTests.Remove(HasDoodadTest.NoFloorSetTest);
		placementTests.Remove(AdjTileTest.FloorSurround2);
		placementTests.Add(AdjTileTest.FloorSurround);
		placementTests.Add(RoomStubTest.Hallway);
		// This is the same 1024 Floor AutoTiler that AirFloorGrateLargeDeco adds.
		autoTilers.Add(new AutoTiler(new int[1] {1024}, null, null, false, false, null, "Floor"));
	}
}
