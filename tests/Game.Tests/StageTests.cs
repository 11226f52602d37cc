using UnityEngine;
using Xunit;

// Jobs 7, 12 and 15 on the part that runs without the hand-made tile levels and enemy prefabs:
// the stage generators on a grid built here, hazard rooms through the engine frames, and the
// stage order that leads to the bosses.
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
	public void Job7_GeneratorsWallOverlayAndPitARoomOfFloor()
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

		// Walls and pits: polygon colliders clipped through ClipperLib.
		grid.InitLayerVertices(true);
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

	[Fact]
	public void Job15_HazardRoomArmsWhenAPlayerStepsInAndShutsDownForGood()
	{
		// A hazard room as its prefab holds it: a timed hazard with an attack collider, and a step trigger.
		// The hazards' timers run on ChaosStopwatch, which the GameController's fixed step drives.
		ChaosStopwatch.InitStopwatch();
		new GameObject("Clock").AddComponent<StageTestClock>();
		GameObject roomObj = new GameObject("HazardRoom");
		roomObj.SetActive(false);
		HazardRoom room = roomObj.AddComponent<HazardRoom>();

		GameObject spikes = new GameObject("Spikes");
		spikes.transform.SetParent(roomObj.transform);
		spikes.transform.position = new Vector3(6f, 0f, 0f);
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
		triggerObj.transform.SetParent(roomObj.transform);
		triggerObj.AddComponent<BoxCollider2D>().isTrigger = true;
		HazardTrigger trigger = triggerObj.AddComponent<HazardTrigger>();
		roomObj.SetActive(true);

		// The collider of a player's feet, as the game names and tags it.
		GameObject feet = new GameObject("AllyFloorContact");
		feet.tag = "Player";
		feet.transform.position = new Vector3(-20f, 0f, 0f);
		feet.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		feet.AddComponent<BoxCollider2D>();

		// Until a player walks in, the room keeps its hazards off.
		EngineHost.RunFrames(90);
		Assert.Equal(Hazard.ActivationType.Disabled, hazard.activationType);
		Assert.False(atkCollider.enabled);

		feet.transform.position = Vector3.zero;
		Assert.True(EngineHost.RunUntil(() => trigger == null, 10), "the step trigger never fired");
		Assert.Equal(Hazard.ActivationType.Timer, hazard.activationType);
		// The timed hazard now cycles: off, windup, then its attack collider strikes.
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

	// Loads an (empty) scene of that name through the engine, as the game's level loading ends.
	static void InScene(string name)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(name);
		EngineHost.RunFrames(2);
		Assert.Equal(name, Application.loadedLevelName);
		GameController.queuedLevelName = string.Empty;
	}

	// The exit of a stage as the exit portal prefab holds it: no fixed destination.
	static string TakeExit()
	{
		NextLevelLoader exit = new GameObject("NextLevelLoader").AddComponent<NextLevelLoader>();
		exit.nextLevelName = string.Empty;
		exit.LoadNextLevel();
		return GameController.queuedLevelName;
	}

	[Fact]
	public void Job12_TierQuotaLeadsToItsBossAndEachBossWinToTheNextTierThenTheFinalBoss()
	{
		ChaosBundle.LoadBundle();
		TextManager.SetLanguage(ChaosLang.English);
		ChaosStopwatch.InitStopwatch();
		GameController.activePlayers = new Player[0];
		// The entity lists that the GameController sets up in its Awake before any level loads.
		typeof(GameController).GetMethod("InitEntityLists", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.Invoke(System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(GameController)), null);
		Level.isBossRushMode = false;
		GameController.tierCount = 0;
		GameController.stageCount = 0;
		string tier0 = GameController.levelNameList[0];

		try
		{
			// The loading screen and cursor, as the GameController makes them (kept across scenes).
			InScene("StageTestStart");
			GameObject clock = new GameObject("Clock");
			clock.AddComponent<StageTestClock>();
			Object.DontDestroyOnLoad(clock);
			GameController.mouseCursor = Object.Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/ChaosMouseCursor.prefab")).GetComponent<ChaosMouseCursor>();
			GameController.loadingScreen = Object.Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/LoadingScreen.prefab")).GetComponent<LoadingScreen>();
			EngineHost.RunFrames(2);
			Assert.False(LoadingScreen.loading);
			InScene(tier0);

			// Within the tier's quota the exit leads on to the tier's next stage, under the loading screen.
			GameController.stageCount = GameController.stagesPerTier;
			Assert.Equal(tier0, TakeExit());
			Assert.True(LoadingScreen.loading);
			// Its own Update needs the game's pause menu, which is not built here: it stays shown but idle.
			GameController.loadingScreen.gameObject.SetActive(false);

			// Past the quota it leads to that tier's boss level.
			InScene(tier0);
			GameController.stageCount = GameController.stagesPerTier + 1;
			string bossLevel = TakeExit();
			Assert.Equal(GameController.bossLevelNameDict[tier0], bossLevel);
			Assert.True(NextLevelLoader.InBossScene(bossLevel));
			Assert.False(NextLevelLoader.InTierScene(bossLevel));

			// A beaten boss opens the next tier from its first stage.
			InScene(bossLevel);
			Assert.Equal(GameController.levelNameList[1], TakeExit());
			Assert.Equal(1, GameController.tierCount);
			Assert.Equal(0, GameController.stageCount);

			// The third boss leads to the final boss, and the final boss to the ending.
			GameController.tierCount = 2;
			InScene(GameController.bossLevelNameDict[GameController.levelNameList[2]]);
			Assert.Equal("FinalBossLevel", TakeExit());
			Assert.True(NextLevelLoader.InBossScene("FinalBossLevel"));
			InScene("FinalBossLevel");
			Assert.Equal("Ending", TakeExit());
			Assert.Equal(4, GameController.tierCount);
		}
		finally
		{
			// The booted game makes its own: leave no stale references behind.
			if (GameController.loadingScreen != null) Object.Destroy(GameController.loadingScreen.gameObject);
			GameController.loadingScreen = null;
			if (GameController.mouseCursor != null) Object.Destroy(GameController.mouseCursor.gameObject);
			GameController.mouseCursor = null;
			LoadingScreen.loading = false;
			GameController.queuedLevelName = string.Empty;
			GameController.tierCount = 0;
			GameController.stageCount = 0;
		}
	}
}

class StageTestHost : MonoBehaviour { }

/// <summary>Does the GameController's part for timed hazards: advances ChaosStopwatch each fixed step.</summary>
class StageTestClock : MonoBehaviour
{
	void FixedUpdate()
	{
		ChaosStopwatch.Update(Time.time);
		Hazard.HandleGlobalTime();
	}
}
