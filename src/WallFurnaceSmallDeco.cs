/*
 * Sets up the small wall furnace with the same wall-over-floor grids, placement tests and three
 * HasDoodadGridDecorators as WallFurnaceDeco. Unlike the large furnace, it uses the group name
 * "WallFurnaceSmall", adds no ObstacleGridDecorator, does not set shuffleAuxDecos and uses a
 * prefab Y offset of 3 instead of 1. It shares globalSpawnGroup "WallFurnace" with the large
 * furnace but keeps its own static prefab cache.
 */
using UnityEngine;

public class WallFurnaceSmallDeco : Decoration {
	/// <summary>
	/// This is separate from WallFurnaceDeco._prefab because a static field belongs to its
	/// declaring class; it holds the small furnace prefab.
	/// </summary>
	private static GameObject _prefab;

	public WallFurnaceSmallDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		spawnPrefab = true;
		spawnPrefabOnEveryTile = false;
		spawnChance = 0.7f;
		minDupeDistance = 6f;
		globalSpawnGroup = "WallFurnace";
		prefab = Prefab;
		prefabWorldOffsetX = 2f;
		prefabWorldOffsetY = 3f;

		// Rows 0 to 2 name WallDoodad3 here, then WallDoodad2 and WallDoodad in the next two
		// decorators; rows 3 and 4 name FloorDoodad in all three.
		gridDecoGroups.Add("WallFurnaceSmall", new HasDoodadGridDecorator(new bool[,] {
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

		gridDecoGroups.Add("WallFurnaceSmall", new HasDoodadGridDecorator(new bool[,] {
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

		gridDecoGroups.Add("WallFurnaceSmall", new HasDoodadGridDecorator(new bool[,] {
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

		placementTests.Add(AdjTileTest.NoObstacleSurround2);
		placementTests.Add(RoomStubTest.NotHallway);

		// The row split matches the decorator grids: wall tests on rows 0 to 2 and floor tests on
		// rows 3 and 4.
		placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall) { conditionalRows = new int[] { 0, 1, 2 } });
		placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor) { conditionalRows = new int[] { 3, 4 } });

		placementTests.Add(new AdjTileTest(AdjTileTest.WallEast) { conditionalRows = new int[] { 0, 1, 2 } });
		placementTests.Add(new AdjTileTest(AdjTileTest.WallWest) { conditionalRows = new int[] { 0, 1, 2 } });

		placementTests.Add(TerrainTypeTest.NotPit);
		placementTests.Add(AdjTileTest.NoPitSurround2);

		// Checks, row by row, each layer name that the decorators above list for those rows.
		placementTests.Add(new HasDoodadTest(false, null, "WallDoodad") { conditionalRows = new int[] { 0, 1, 2 } });
		placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2") { conditionalRows = new int[] { 0, 1, 2 } });
		placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3") { conditionalRows = new int[] { 0, 1, 2 } });
		placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad") { conditionalRows = new int[] { 3, 4 } });

		placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) { ordMag = new OrdinalMagnitude(3), conditionalRow = 4 });
	}

	public static GameObject Prefab {
		get {
			// Same lazy load as WallFurnaceDeco.Prefab, reading WallFurnaceSmall.prefab; a null or
			// destroyed object triggers another ChaosBundle.Get on the next read.
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/WallFurnaceSmall.prefab");
			}
			return _prefab;
		}
	}

	/// <summary>
	/// Same eight-entry layout as the large furnace, but the anvil and tool entries use third
	/// arguments from -2 to 4, e.g. the anvils at 2 and -2 instead of 4 and -3. The water tanks
	/// keep 4 and -2.
	/// </summary>
	public override void InitAuxDecos() {
		auxDecos = new AuxDeco[] {
			new AuxDeco(new AnvilAndHammerDeco(), 3, 2, 0.75f),
			new AuxDeco(new AnvilAndHammerDeco(), 3, -2, 0.75f),
			new AuxDeco(new ForgeToolsWallDeco(), 3, 3, 0.75f),
			new AuxDeco(new ForgeToolsWallDeco(), 3, 4, 0.75f),
			new AuxDeco(new ForgeToolsWallDeco(), 3, 0, 0.75f),
			new AuxDeco(new ForgeToolsWallDeco(), 3, -1, 0.75f),
			new AuxDeco(new WaterTankDeco(), 3, 4, 0.75f),
			new AuxDeco(new WaterTankDeco(), 3, -2, 0.75f)
		};

	}
}
