using UnityEngine;
using Xunit;

// Rules of stage generation: placing tiles on the stage grid.
public class GridTests
{
	[Fact]
	public void TileGrid_PaddingShiftsTilesAndBoundsCheckRefusesOutside()
	{
		TileGrid grid = new TileGrid(2, 3);
		Tile floor = new Tile(Tile.TerrainType.Floor);
		grid[1, 2] = floor;
		Assert.Equal(1, grid.ValidTileCount);
		Assert.False(grid.IsValidTile(0, 0)); // empty cell
		Assert.False(grid.IsValidTile(2, 0)); // outside
		Assert.False(grid.IsValidTile(-1, 2));

		TileGrid padded = grid.Padd(1, 0, 0, 2);
		Assert.Equal(3, padded.RowCount);
		Assert.Equal(5, padded.ColCount);
		Assert.Same(floor, padded[2, 4]);
		Assert.Equal(2, floor.row);
		Assert.Equal(4, floor.col);
		Assert.True(padded.IsValidTile(2, 4));
		Assert.False(padded.IsValidTile(1, 2));
	}

	[Fact]
	public void TileGrid_FinalizeTerrainWallsAboveFloor_WhenFloorStartsAtWallHeight()
	{
		// Floor on the first row finalising reaches, with only room for the wall above it.
		int top = WallGenerator.wallHeight;
		TileGrid grid = new TileGrid(top + 1, 3);
		for (int c = 0; c < 3; c++)
			grid[top, c] = new Tile(Tile.TerrainType.Floor);
		grid.FinalizeTerrain();
		for (int c = 0; c < 3; c++)
		{
			for (int r = 0; r < top; r++)
				Assert.Equal(Tile.TerrainType.Wall, grid[r, c].terrain);
			Assert.Equal(Tile.TerrainType.Floor, grid[top, c].terrain);
		}
	}

	[Fact]
	public void Layout_LoadsEachRoomIntoItsCacheOnce()
	{
		TestEnv.Fresh();
		// Host-like room data: the stub list and a one-tile room for each room a boss rush floor places.
		string[] names = { "Exit", "ge_EW_stHoriHall", "ge_NS_stVertHall", "ItemStore", "SkillStore", "CursedStore", "NurseRoom" };
		string[] types = { "Exit", "Hallway", "Hallway", "ItemStore", "SkillStore", "Misc", "Misc" };
		TestEnv.OwnData data = new TestEnv.OwnData();
		string stubs = "";
		for (int i = 0; i < names.Length; i++)
		{
			stubs += (i > 0 ? "," : "") + "{\"name\":\"" + names[i] + "\",\"type\":\"" + types[i] + "\"}";
			data.Add("Assets/Data/Rooms/Prefabs/" + names[i] + ".prefab.json", "{\"name\":\"" + names[i] + "\",\"components\":[{\"type\":\"Room\",\"fields\":{\"tileGrid\":"
				+ "{\"_rowCount\":1,\"_colCount\":1,\"tiles\":[{\"terrain\":\"Floor\"}],\"tilePos\":[[0,0]]}}}],\"children\":[{\"name\":\"Enemies\"},{\"name\":\"Interactables\"}]}");
		}
		data.Add("Assets/Data/Rooms/JSON/RoomStubs.json", "{\"stubs\":[" + stubs + "]}");
		using (data)
		{
			Level.isBossRushMode = true;
			try
			{
				// As LevelGenerator starts it: a level container and the stage grid.
				Level.levelContainer = new GameObject("LevelContainer").transform;
				Level.tileGrid = new TileGrid(100, 100);
				LayoutGenerator.StartGenerator(new GameObject("Host").AddComponent<GridTestHost>(), Level.tileGrid);
				Assert.True(EngineHost.RunUntil(() => !LayoutGenerator.isGenerating, 300), "layout never finished");
			}
			finally { Level.isBossRushMode = false; }
			// Each hallway is asked for on two sides, yet every room is loaded into the cache once (rooms placed
			// in the level are copies under its container).
			Assert.Equal(names.Length, System.Linq.Enumerable.Count(Object.FindObjectsOfType<Room>(), r => r.transform.parent == null));
		}
	}
}

class GridTestHost : MonoBehaviour { }
