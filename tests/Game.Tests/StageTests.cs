using UnityEngine;
using Xunit;

// Stage generation on the part that runs without the hand-made tile levels and enemy prefabs: the stage
// generators on a grid built here.
public class StageTests
{
	public StageTests() { TestEnv.Fresh(); }

	static bool Inside(Transform holder, Vector2 point)
	{
		foreach (PolygonCollider2D c in holder.GetComponents<PolygonCollider2D>())
			if (c.OverlapPoint(point)) return true;
		return false;
	}

	// The world point at the centre of a grid cell (tiles sit at x = col, y = -row).
	static Vector2 Cell(int row, int col) { return new Vector2(col + 0.5f, -row - 0.5f); }

	[Fact]
	public void GeneratorsWallOverlayAndPitARoomOfFloor()
	{
		// One room of floor with a 2x2 pit in it, placed on the stage grid as the layout does.
		TileGrid grid = new TileGrid(40, 40);
		for (int r = 16; r <= 25; r++)
			for (int c = 12; c <= 27; c++)
				grid[r, c] = new Tile((r == 20 || r == 21) && (c == 19 || c == 20) ? Tile.TerrainType.Pit : Tile.TerrainType.Floor);

		// Walls stand wallHeight tiles tall above the room's top edge, and nowhere else.
		grid.FinalizeTerrain();
		for (int c = 12; c <= 27; c++)
		{
			for (int r = 16 - WallGenerator.wallHeight; r < 16; r++)
				Assert.Equal(Tile.TerrainType.Wall, grid[r, c].terrain);
			Assert.Null(grid[16 - WallGenerator.wallHeight - 1, c]);
		}
		Assert.Null(grid[20, 11]);

		// Overlay, run as a coroutine with the stage padding as LevelGenerator runs it.
		StageTestHost host = new GameObject("Host").AddComponent<StageTestHost>();
		host.StartCoroutine(OverlayGenerator.GenerateOverlay(grid, LayoutGenerator.stagePadding));
		Assert.True(EngineHost.RunUntil(() => !OverlayGenerator.overlayGenerationInProgress, 600), "overlay never finished");
		Assert.Equal(Tile.OverlayType.TopWall, grid[12, 20].overlay);   // above the wall
		Assert.Equal(Tile.OverlayType.LeftWall, grid[20, 11].overlay);  // left of the floor
		Assert.Equal(Tile.OverlayType.RightWall, grid[20, 28].overlay); // right of the floor
		Assert.Equal(Tile.OverlayType.BottomWall, grid[25, 20].overlay); // the floor's bottom row
		Assert.Equal(Tile.OverlayType.Complete, grid[5, 20].overlay);   // the margin grown outwards
		Assert.Equal(Tile.OverlayType.Complete, grid[32, 20].overlay);
		Assert.Equal(Tile.OverlayType.None, grid[18, 20].overlay);      // open floor stays clear
		Assert.Equal(Tile.TerrainType.None, grid[12, 20].terrain);

		// A placement rule: tall grass grows against a wall, not in the open or on a pit.
		ChaosBundle.LoadBundle();
		TallGrassVertDecoration grass = new TallGrassVertDecoration();
		Assert.True(grass.CanPlace(grid, 17, 12));
		Assert.False(grass.CanPlace(grid, 18, 16));
		Assert.False(grass.CanPlace(grid, 20, 19));
		// A prefab aux deco spawns its own prefab at its own world offset, once.
		GameObject crate = new GameObject("Crate");
		new AuxPrefabDeco { auxPrefab = crate }.SpawnAuxDecos(grid, 17, 12);
		GameObject spawned = GameObject.Find("Crate(Clone)" + Globals.generatedPostfix);
		Assert.Equal(new Vector3(12.5f, -18f, 0f), spawned.transform.position);
		Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("Crate(Clone)"));

		// Walls and pits: polygon colliders clipped through ClipperLib.
		grid.InitLayerVertices(true);
		// Meshes with no parent given: one object per tile layer under a root "Meshes" container.
		MeshGenerator.GenerateMeshes(grid);
		Assert.Equal(Tile.tileLayerNames.Length, GameObject.Find("Meshes").transform.childCount);
		Transform level = new GameObject("LevelContainer").transform;
		WallGenerator.GenerateWalls(grid, level, true);
		PitGenerator.GeneratePits(grid, level);

		Transform colliders = level.Find("Colliders");
		Assert.NotNull(colliders);
		Assert.Equal(RigidbodyType2D.Static, colliders.GetComponent<Rigidbody2D>().bodyType);
		Transform walls = colliders.Find("WallColliders");
		Assert.Equal(LayerMask.NameToLayer("Wall"), walls.gameObject.layer);
		Assert.NotEmpty(walls.GetComponents<PolygonCollider2D>());
		Assert.False(Inside(walls, Cell(18, 20)));  // floor is open
		Assert.False(Inside(walls, Cell(25, 27)));
		Assert.False(Inside(walls, Cell(20, 19)));  // pits are not walls
		Assert.True(Inside(walls, Cell(20, 11)));   // solid beside the floor
		Assert.True(Inside(walls, Cell(26, 20)));   // and below it
		Assert.True(Inside(walls, Cell(5, 5)));     // and all round the room
		Assert.True(Inside(walls, new Vector2(-2f, 2f))); // out into the padding

		// The top of the wall blocks two tiles from its top edge; the lower strip sits at its foot.
		Transform upper = colliders.Find("TopWallColliders/UpperWalls");
		Transform lower = colliders.Find("TopWallColliders/LowerWalls");
		Assert.True(Inside(upper, Cell(13, 20)));
		Assert.True(Inside(upper, Cell(14, 20)));
		Assert.False(Inside(upper, Cell(16, 20)));
		Assert.True(Inside(lower, Cell(15, 20)));
		Assert.False(Inside(lower, Cell(13, 20)));
		Assert.False(Inside(lower, Cell(17, 20)));

		// One trigger outlines the pit tiles, with a solid copy that keeps walkers from falling.
		Transform pits = colliders.Find("PitColliders");
		Assert.Equal("BottomlessPit", pits.tag);
		PolygonCollider2D pit = pits.GetComponent<PolygonCollider2D>();
		Assert.True(pit.isTrigger);
		Assert.True(pit.OverlapPoint(Cell(20, 19)));
		Assert.True(pit.OverlapPoint(Cell(21, 20)));
		Assert.False(pit.OverlapPoint(Cell(19, 19)));
		Assert.False(pit.OverlapPoint(Cell(20, 21)));
		Transform prevent = pits.Find("PreventFallPitCollider");
		Assert.Equal(LayerMask.NameToLayer("PreventFallPitCollider"), prevent.gameObject.layer);
		PolygonCollider2D solid = prevent.GetComponent<PolygonCollider2D>();
		Assert.False(solid.isTrigger);
		Assert.True(solid.OverlapPoint(Cell(21, 19)));
		Assert.False(solid.OverlapPoint(Cell(18, 20)));
	}
}

class StageTestHost : MonoBehaviour { }

class AuxPrefabDeco : Decoration
{
	public GameObject auxPrefab;
	public override void InitAuxDecos() { auxDecos = new[] { new AuxDeco(auxPrefab, 0.5f, 1f) }; }
}

// Bosses and room flow in the booted game: the GameController that boot makes loads the levels and runs the clock.
public class BootStageTests
{
	// The exit of a stage as the exit portal prefab holds it (no fixed destination unless given): it
	// queues the next level under the loading screen, and the GameController loads it.
	static string TakeExit(string nextLevelName = "")
	{
		NextLevelLoader exit = new GameObject("NextLevelLoader").AddComponent<NextLevelLoader>();
		exit.nextLevelName = nextLevelName;
		exit.LoadNextLevel();
		string next = GameController.queuedLevelName;
		Assert.True(LoadingScreen.loading);
		// The exit goes with the scene it stood in.
		Assert.True(EngineHost.RunUntil(() => exit == null && Application.loadedLevelName == next, 300), next + " never loaded");
		return next;
	}

	[Fact]
	public void TierQuotaLeadsToItsBossAndEachBossWinToTheNextTierThenTheFinalBoss()
	{
		Booted.JoinedPlayer();
		// A tier scene's stage generator needs the host's room and enemy prefabs, which are not here:
		// it stops at its first step, logged as the engine logs it, and the scene stays loaded.
		EngineHost.RethrowExceptions = false;
		EngineHost.Exceptions.Clear();
		try
		{
			TakeExit("Hub");
			for (int tier = 0; tier < 3; tier++)
			{
				// Each tier opens from its first stage and runs its quota of stages, then its boss.
				string tierLevel = TakeExit();
				Assert.Equal(GameController.levelNameList[tier], tierLevel);
				Assert.Equal(tier, GameController.tierCount);
				for (int i = 0; i < GameController.stagesPerTier; i++) Assert.Equal(tierLevel, TakeExit());
				Assert.Equal(GameController.bossLevelNameDict[tierLevel], TakeExit());
			}
			// The third boss leads to the final boss, and the final boss to the ending.
			Assert.Equal("FinalBossLevel", TakeExit());
			Assert.Equal("Ending", TakeExit());
			Assert.Equal(4, GameController.tierCount);
			Assert.All(EngineHost.Exceptions, e => Assert.Contains("LevelGenerator.Generate", e.StackTrace));
		}
		finally
		{
			EngineHost.RethrowExceptions = true;
		}
	}

	[Fact]
	public void HazardRoomArmsWhenAPlayerStepsInAndShutsDownForGood()
	{
		Player p = Booted.JoinedPlayer();
		// A hazard room as its prefab holds it, ahead of the player: a timed hazard with an attack collider, and a step trigger.
		GameObject roomObj = new GameObject("HazardRoom");
		roomObj.SetActive(false);
		roomObj.transform.position = p.transform.position + new Vector3(4f, 0f, 0f);
		HazardRoom room = roomObj.AddComponent<HazardRoom>();

		GameObject spikes = new GameObject("Spikes");
		spikes.transform.SetParent(roomObj.transform, false);
		spikes.transform.localPosition = new Vector3(0f, 8f, 0f);
		Hazard hazard = spikes.AddComponent<Hazard>();
		hazard.activationType = Hazard.ActivationType.Timer;
		hazard.timerType = Hazard.TimerType.Local;
		hazard.deactivatedTime = 0.5f;
		hazard.windupTime = 0.25f;
		hazard.activatedTime = 0.5f;
		GameObject atk = new GameObject("Attack");
		atk.transform.SetParent(spikes.transform, false);
		BoxCollider2D atkCollider = atk.AddComponent<BoxCollider2D>();
		atkCollider.isTrigger = true;

		GameObject triggerObj = new GameObject("HazardTrigger");
		triggerObj.transform.SetParent(roomObj.transform, false);
		triggerObj.AddComponent<BoxCollider2D>().isTrigger = true;
		HazardTrigger trigger = triggerObj.AddComponent<HazardTrigger>();
		roomObj.SetActive(true);

		// Until a player walks in, the room keeps its hazards off.
		EngineHost.RunFrames(90);
		Assert.Equal(Hazard.ActivationType.Disabled, hazard.activationType);
		Assert.False(atkCollider.enabled);

		Rewired.ReInput.controllers.Keyboard.SetKey(KeyCode.D, true);
		bool stepped = EngineHost.RunUntil(() => trigger == null, 120);
		Rewired.ReInput.controllers.Keyboard.SetKey(KeyCode.D, false);
		Assert.True(stepped, "the step trigger never fired");
		Assert.Equal(Hazard.ActivationType.Timer, hazard.activationType);
		// The timed hazard now cycles on the game's clock: off, windup, then its attack collider strikes.
		Assert.True(EngineHost.RunUntil(() => atkCollider.enabled, 120), "the hazard never struck");
		Assert.True(EngineHost.RunUntil(() => !atkCollider.enabled, 120), "the hazard never rested");

		// The room is cleared: everything is switched off and stays off.
		room.ForceShutdown();
		Assert.Equal(Hazard.ActivationType.Disabled, hazard.activationType);
		Assert.False(atkCollider.enabled);
		room.HazardTriggered();
		Assert.Equal(Hazard.ActivationType.Disabled, hazard.activationType);
		EngineHost.RunFrames(120);
		Assert.False(atkCollider.enabled);
	}
}
