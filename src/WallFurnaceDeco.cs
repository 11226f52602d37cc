/*
 * Sets up the large wall furnace prefab on 5-row by 4-column decorator grids: rows 0 to 2 must be
 * wall and rows 3 to 4 floor, with no listed doodads already set there. Three
 * HasDoodadGridDecorators name WallDoodad3, WallDoodad2 and WallDoodad on the wall rows. An
 * ObstacleGridDecorator covers the floor rows, and all four are added under "WallFurnace". The
 * prefab is loaded lazily into a static cache. InitAuxDecos builds eight aux decos from
 * AnvilAndHammerDeco, ForgeToolsWallDeco and WaterTankDeco.
 */
using UnityEngine;

public class WallFurnaceDeco : Decoration {
	/// <summary>
	/// Shared by every instance and filled by Prefab, so after a successful load later instances
	/// reuse the same object.
	/// </summary>
	private static GameObject _prefab;

	public WallFurnaceDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		spawnPrefab = true;
		spawnPrefabOnEveryTile = false;
		spawnChance = 0.7f;
		minDupeDistance = 6f;
		// WallFurnaceSmallDeco sets the same globalSpawnGroup, so both furnaces share one group.
		globalSpawnGroup = "WallFurnace";
		// Only this furnace sets shuffleAuxDecos; WallFurnaceSmallDeco leaves it at the base
		// value.
		shuffleAuxDecos = true;
		prefab = Prefab;
		prefabWorldOffsetX = 2f;
		prefabWorldOffsetY = 1f;

		gridDecoGroups.Add("WallFurnace", new HasDoodadGridDecorator(new bool[,] {
			{ false, false, false, false },
			{ false, false, false, false },
			{ false, false, false, false },
			{ false, false, false, false },
			{ false, false, false, false }
		}, string.Empty, new string[,] {
			{ "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
			{ "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
			{ "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
			{ "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
			{ "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
		}, true, false));

		gridDecoGroups.Add("WallFurnace", new HasDoodadGridDecorator(new bool[,] {
			{ false, false, false, false },
			{ false, false, false, false },
			{ false, false, false, false },
			{ false, false, false, false },
			{ false, false, false, false }
		}, string.Empty, new string[,] {
			{ "WallDoodad2", "WallDoodad2", "WallDoodad2", "WallDoodad2" },
			{ "WallDoodad2", "WallDoodad2", "WallDoodad2", "WallDoodad2" },
			{ "WallDoodad2", "WallDoodad2", "WallDoodad2", "WallDoodad2" },
			{ "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
			{ "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
		}, true, false));

		gridDecoGroups.Add("WallFurnace", new HasDoodadGridDecorator(new bool[,] {
			{ false, false, false, false },
			{ false, false, false, false },
			{ false, false, false, false },
			{ false, false, false, false },
			{ false, false, false, false }
		}, string.Empty, new string[,] {
			{ "WallDoodad", "WallDoodad", "WallDoodad", "WallDoodad" },
			{ "WallDoodad", "WallDoodad", "WallDoodad", "WallDoodad" },
			{ "WallDoodad", "WallDoodad", "WallDoodad", "WallDoodad" },
			{ "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
			{ "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
		}, true, false));

		// Only rows 3 and 4, the floor rows, are flagged true; the wall rows 0 to 2 stay false.
		gridDecoGroups.Add("WallFurnace", new ObstacleGridDecorator(new bool[,] {
			{ false, false, false, false },
			{ false, false, false, false },
			{ false, false, false, false },
			{ true, true, true, true },
			{ true, true, true, true }
		}));

		placementTests.Add(AdjTileTest.NoObstacleSurround2);
		placementTests.Add(RoomStubTest.NotHallway);

		placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall) { conditionalRows = new int[] { 0, 1, 2 } });
		placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor) { conditionalRows = new int[] { 3, 4 } });

		placementTests.Add(new AdjTileTest(AdjTileTest.WallEast) { conditionalRows = new int[] { 0, 1, 2 } });
		placementTests.Add(new AdjTileTest(AdjTileTest.WallWest) { conditionalRows = new int[] { 0, 1, 2 } });

		placementTests.Add(TerrainTypeTest.NotPit);
		placementTests.Add(AdjTileTest.NoPitSurround2);

		placementTests.Add(new HasDoodadTest(false, null, "WallDoodad") { conditionalRows = new int[] { 0, 1, 2 } });
		placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2") { conditionalRows = new int[] { 0, 1, 2 } });
		placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3") { conditionalRows = new int[] { 0, 1, 2 } });
		placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad") { conditionalRows = new int[] { 3, 4 } });

		// Applies only to row 4, the bottom floor row, with an OrdinalMagnitude of 3 on the
		// FloorSouth check.
		placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) { ordMag = new OrdinalMagnitude(3), conditionalRow = 4 });
	}

	public static GameObject Prefab {
		get {
			// Unity's == on UnityEngine.Object is also true for a destroyed object, so a destroyed
			// or null prefab is fetched from ChaosBundle again on the next read.
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/WallFurnace.prefab");
			}
			return _prefab;
		}
	}

	/// <summary>
	/// Builds a fresh array of new deco instances on every call, replacing any previous auxDecos.
	/// All eight entries pass 3 as the second argument and 0.75f as the last; only the third
	/// argument varies, from -3 to 5.
	/// </summary>
	public override void InitAuxDecos() {
		auxDecos = new AuxDeco[] {
			new AuxDeco(new AnvilAndHammerDeco(), 3, 4, 0.75f),
			new AuxDeco(new AnvilAndHammerDeco(), 3, -3, 0.75f),
			new AuxDeco(new ForgeToolsWallDeco(), 3, 4, 0.75f),
			new AuxDeco(new ForgeToolsWallDeco(), 3, 5, 0.75f),
			new AuxDeco(new ForgeToolsWallDeco(), 3, -1, 0.75f),
			new AuxDeco(new ForgeToolsWallDeco(), 3, -2, 0.75f),
			new AuxDeco(new WaterTankDeco(), 3, 4, 0.75f),
			new AuxDeco(new WaterTankDeco(), 3, -2, 0.75f)
		};

	}
}
