/*
 * Builds a level as a coroutine that yields between stages so the loading screen keeps updating.
 * It first runs the layout generator into Level.tileGrid and retries from scratch when generation
 * is force-quit, when no connections exist or when a stopwatch deadline passes. Then it finalizes
 * terrain and runs overlay, decoration, enemy, wall, mesh, pit, checkpoint, minimap and
 * pathfinding stages in order. Finally it places players at the start, records exit and portal
 * positions from room children, fades the loading screen and raises levelGeneratedEventHandlers.
 * The deadline adapts to past load times through a running average.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LevelGenerator
{
	private static EnemyDecorator _enemyDecorator = null;
	/// <summary>
	/// Created on first access and kept for later levels.
	/// </summary>
	public static EnemyDecorator EnemyDecorator
	{
		get {
			if(_enemyDecorator == null) {
				_enemyDecorator = new EnemyDecorator();
			}
			return _enemyDecorator;
		}
	}

	/// <summary>
	/// The amount of time it takes to generate the current level.
	/// </summary>
	private static float lastLoadTime = 0;

	/// <summary>
	/// The longest the HallwayGenerator and RoomGenerator has to generate the current level.
	/// </summary>
	private static float failsafeTime = 10;
	/// <summary>
	/// Updates the time it takes to generate the current level.
	/// </summary>
	public static void UpdateLastLoadTime() {
		// lastLoadTime holds the start time when this runs and becomes the elapsed time, which is
		// blended in at 20%: a 10 s failsafe and a 5 s load give 9 s.
		lastLoadTime = Time.time - lastLoadTime;
		failsafeTime = failsafeTime * 0.8f + lastLoadTime * 0.2f;
	}

	/// <summary>
	/// The base opens a color tag; finished stage lines accumulate inside it, and
	/// UpdateLoadingScreenMessage closes it before the current line.
	/// </summary>
	private static string loadingScreenMsgBase = "<color=#333333>", loadingScreenMsgInactive = string.Empty, loadingScreenMsgActive = string.Empty;
	private static int loadingScreenMsgIndex = 0;

	public static IEnumerator Generate(MonoBehaviour inst, int width = 512, int height = 512)
	{
		EnemyDecorator.InitializeDecorator();

		Level.prevElement = Level.element;

		bool layoutGeneratorStarted = false;
		bool layoutGeneratorComplete = false;

		string sceneName = Application.loadedLevelName;

		// this will be accessed by other scripts to display our updates
		GameController.loadingScreen.SetPromptText(string.Empty);
		GameController.pauseTimer = true;
		loadingScreenMsgInactive = loadingScreenMsgBase;
		loadingScreenMsgActive = string.Empty;
		loadingScreenMsgIndex = 0;
		UpdateLoadingScreenMessage();

		yield return null;

		// wait until layout generator needs to start
		int levelStopwatchID = -1;
		// Each pass is one frame; this loop only starts the layout generator and polls its flags.
		while(!layoutGeneratorComplete) {
			if(LayoutGenerator.forceQuitGenerate) {
				if(LayoutGenerator.isGenerating) {
					// wait until layout cancels generation
					yield return null;
				}
				
				LayoutGenerator.forceQuitGenerate = false;

				Debug.Log("Error creating floor. Retrying...");

				if(Level.levelContainer != null && Level.levelContainer.gameObject != null)
					GameObject.Destroy(Level.levelContainer.gameObject);

				// A retry clears the lists and loading text, and the next pass starts a fresh
				// generator.
				LayoutGenerator.ClearLists();

				layoutGeneratorStarted = false;
				layoutGeneratorComplete = false;

				GameController.loadingScreen.SetPromptText(string.Empty);
				loadingScreenMsgInactive = loadingScreenMsgBase;
				loadingScreenMsgActive = string.Empty;
				loadingScreenMsgIndex = 0;
				UpdateLoadingScreenMessage();

				yield return null;
			}

			if(!layoutGeneratorStarted) {
				Level.levelContainer = new GameObject("LevelContainer").transform;
				// The grid is width rows by height columns.
				Level.tileGrid = new TileGrid(width, height);

				Level.totalEnemyCount = 0;
				Level.enemiesDefeatedCount = 0;

				Level.totalEnemyCount = 0;
				Level.enemiesDefeatedCount = 0;

				LayoutGenerator.StartGenerator(inst, Level.tileGrid);
				layoutGeneratorStarted = true;
				// The deadline allows 1.75 times the running failsafe, 17.5 s for the initial 10
				// s.
				levelStopwatchID = ChaosStopwatch.Begin(failsafeTime * 1.75f);
				lastLoadTime = Time.time;
			} else {
				if(!LayoutGenerator.isGenerating) {
					layoutGeneratorComplete = true;
				} else {
					// Missing connections or an expired deadline tear down the level and send a
					// later pass into the retry branch; the elapsed time still feeds the failsafe
					// average.
					if(!LayoutGenerator.ConnectionsExist || ChaosStopwatch.Check(levelStopwatchID)) {
						if(Level.levelContainer != null && Level.levelContainer.gameObject != null)
							GameObject.Destroy(Level.levelContainer.gameObject);
						LayoutGenerator.forceQuitGenerate = true;

						UpdateLastLoadTime();
					}
				}
			}

			// if player clicks continue to next level
			if(!LayoutGenerator.forceQuitGenerate && sceneName != Application.loadedLevelName) {
				LayoutGenerator.forceQuitGenerate = true;
				yield break;
			}

			yield return null;
		}
		UpdateLastLoadTime();
		UpdateLoadingScreenMessage();

		yield return null;
		Level.tileGrid.FinalizeTerrain();
		UpdateLoadingScreenMessage();

		// Overlay generation runs as its own coroutine; decoration waits until its progress flag
		// clears.
		inst.StartCoroutine(OverlayGenerator.GenerateOverlay(Level.tileGrid, LayoutGenerator.stagePadding));
		while(OverlayGenerator.overlayGenerationInProgress) { 
			yield return null;
		}

		UpdateLoadingScreenMessage();
		yield return null;

		// worldspace local decorations
		DecorationApplier.ApplyAllDecorations(Level.levelContainer.transform, Level.tileGrid);

		yield return null;
		OrganicPathGenerator.GenerateOrganicPaths(Level.tileGrid, TileSet.Factory(Level.tileSetName));

		yield return null;
		UpdateLoadingScreenMessage();
		Decorator.DecorateByTileSet(Level.tileSetName, Level.tileGrid, DecorationMode.Global);

		yield return null;

		UpdateLoadingScreenMessage();
		yield return null;
		EnemyDecorator.DecorateTupleList(Level.GridRoomTupleList);

		yield return null;
		UpdateLoadingScreenMessage();

		yield return null;
		// Room-mode decoration applies only to rooms with random interactables or of FloorPlan
		// type.
		for(int i=0; i<Level.GridRoomTupleList.Count; i++) {
			Room room = Level.GridRoomTupleList[i].Second;
			if(!room.randomInteractables && room.type != RoomType.FloorPlan) continue;
			Decorator.DecorateByTileSet(Level.tileSetName, Level.GridRoomTupleList[i].First, DecorationMode.Room, room);
		}
		yield return null;

		HallwayDecorator.DecorateByTileSet(Level.tileSetName, Level.GridHallTupleList);

		// move to here *after* decorations have been created - final
		yield return null;
		Decorator.DecorateByTileSet(Level.tileSetName, Level.tileGrid, DecorationMode.Global, null, 1);
		yield return null;

		Decoration.ClearGlobalPositions();
		yield return null;

		UpdateLoadingScreenMessage();
		yield return null;
		Level.tileGrid.InitLayerVertices(true);
		yield return null;

		WallGenerator.GenerateWalls(Level.tileGrid, Level.levelContainer.transform, true);
		yield return null;

		MeshGenerator.GenerateMeshes(Level.tileGrid, Level.levelContainer.transform, string.Empty, true);
		yield return null;

		PitGenerator.GeneratePits(Level.tileGrid, Level.levelContainer.transform);
		yield return null;

		CheckpointGenerator.GenerateCheckpoints(Level.tileGrid, Level.levelContainer.transform);
		yield return null;

		SetMinMaxPositions();
		yield return null;

		GameController.minimap.InitStageVars(Level.tileGrid);
		yield return null;

		// The node map coroutine is started but not awaited.
		inst.StartCoroutine(Pathfinder.GenerateNodeMap(Level.tileGrid));
		yield return null;

		SetStartPosition();

		SetExitAndStorePositions();

		UpdateLoadingScreenMessage();
		yield return Globals.waitForOne;

		// Boss rush reveals everything up front: compass triggers are activated and minimap
		// sections revealed, matching the found flags set in SetExitAndStorePositions.
		if(Level.isBossRushMode) {
			foreach(CompassIndicatorTrigger t in CompassIndicatorTrigger.Triggers) {
				t.Activate(false);
			}
			foreach(MinimapSection sec in MinimapSection.MinimapSections) {
				sec.Reveal(true);
			}
		}

		GameController.loadingScreen.SetPromptText(string.Empty);
		GameController.loadingScreen.FadeOut();
		GameController.pauseTimer = false;
		yield return null;

		// Subscribers are raised only after the loading screen fades and the timer resumes.
		if(levelGeneratedEventHandlers !=  null ) 
			levelGeneratedEventHandlers();

		yield return null;
	}

	public delegate void LevelGeneratedEventHandler();
	public static LevelGeneratedEventHandler levelGeneratedEventHandlers;

	/// <summary>
	/// Moves every non-null player to Level.startPosition, makes it their origin and checkpoint,
	/// faces them down, and centers the camera there at z -10.
	/// </summary>
	public static void SetStartPosition()
	{
		Vector2 startPosition = Level.startPosition;

		// set position and set cur checkpoint
		foreach(Player p in GameController.playerScripts) {
			if(p == null) continue; // skip this iteration if player is null

			p.transform.position = startPosition;
			p.myOrigin = startPosition;
			p.lastCheckpoint = p.myOrigin;

			p.facingDirection = FacingDirection.Down;
			p.anim.Play("IdleDown");
		}

		// set camera position to center of player position
		Camera.main.transform.position = new Vector3(startPosition.x, startPosition.y, -10);
	}

	/// <summary>
	/// Reads positions from fixed child paths of each room; rooms of these types must have those
	/// children, since Transform.Find returns null for a missing path.
	/// </summary>
	public static void SetExitAndStorePositions()
	{
		Transform portalTransform;
		foreach(Tuple<TileGridSection, Room> tupleRoom in Level.GridRoomTupleList) {
			Room curRoom = tupleRoom.Second;
			switch(curRoom.type) {
				case RoomType.Exit:
					Level.exitPosition = curRoom.transform.Find("Enemies/ExitRoomEventHandler").transform.position;
					break;
				case RoomType.ItemStore:
					portalTransform = curRoom.transform.Find("Interactables/Portal");
					Level.itemStorePortalInPosition = portalTransform.Find("Spawn").position;
					Level.itemStorePortalOutPosition = portalTransform.Find("Exit").position;
					break;
				case RoomType.SkillStore:
					portalTransform = curRoom.transform.Find("Interactables/Portal");
					Level.skillStorePortalInPosition = portalTransform.Find("Spawn").position;
					Level.skillStorePortalOutPosition = portalTransform.Find("Exit").position;
					break;
				case RoomType.Misc:
					portalTransform = curRoom.transform.Find("Interactables/Portal");
					Level.miscRoomPortalInPosition = portalTransform.Find("Spawn").position;
					Level.miscRoomPortalOutPosition = portalTransform.Find("Exit").position;
					break;
			}
		}

		// Destinations start undiscovered except in boss rush mode, where all count as found.
		bool allRoomsRevealed = Level.isBossRushMode;

		Level.exitFound = allRoomsRevealed;
		Level.itemStoreFound = allRoomsRevealed;
		Level.skillStoreFound = allRoomsRevealed;
		Level.miscRoomFound = allRoomsRevealed;
	}

	/// <summary>
	/// Finds the bounding rows and columns of all non-null cells, then converts them to world space
	/// with column as x and negated row as y.
	/// </summary>
	public static void SetMinMaxPositions()
	{
		TileGrid localGrid = Level.tileGrid;
		int rows = Level.tileGrid.RowCount, cols = Level.tileGrid.ColCount;

		// Both bounds start at the grid center, so the center always lies inside the result, and
		// with no tiles both stay there.
		Vector2 minPos = new Vector2(rows * 0.5f, cols * 0.5f), maxPos = minPos;

		for(int r = 0; r < rows; r++) {
			for(int c = 0; c < cols;c++) {
				if(localGrid[r, c] == null) continue;

				// remember x,y are 'flipped' here
				if(r < minPos.x) minPos.x = r;
				else if(r > maxPos.x) maxPos.x = r;

				if(c < minPos.y) minPos.y = c;
				else if(c > maxPos.y) maxPos.y = c;
			}
		}

		// similarly, x,y are 'flipped' here too
		Level.minTileGridPosition = new Vector2(minPos.y, -minPos.x);
		Level.maxTileGridPosition = new Vector2(maxPos.y, -maxPos.x);
	}

	private static void UpdateLoadingScreenMessage()
	{
		// set the old text at a faded ratio, and set the new text to our current index.
		loadingScreenMsgInactive += loadingScreenMsgActive;
		// Each call fetches the next localized line keyed by an increasing index,
		// loadingScreen-generation0, then 1 and so on; earlier lines stay inside the color tag.
		loadingScreenMsgActive = "\n" + TextManager.GetUIText("loadingScreen-generation" + loadingScreenMsgIndex);
		loadingScreenMsgIndex++;

		GameController.loadingScreen.SetProgressText(loadingScreenMsgInactive + "</color>" + loadingScreenMsgActive + " ...");
	}
}
