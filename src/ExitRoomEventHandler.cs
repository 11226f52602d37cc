/*
 * Turns an exit room into a one-time survival fight and then opens the way out. Start fills a
 * table of element-specific enemy substitutions. Activate spawns a survival room whose enemy
 * factories come from one mini-boss group, and hides any side portals already made. Update polls
 * that room until it is cleared, then starts two stopwatches that pace a victory announcement and
 * the exit portal, which also re-shows the hidden side portals. Side portals to the stage start
 * and to found stores or rooms are built once each, after the exit is found and outside boss rush
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chaos;
using Chaos.ListExtensions;
using UnityEngine;

public class ExitRoomEventHandler : MonoBehaviour {

	public delegate void FloorClearedHandler ();

	/// <summary>
	/// Static multicast delegate shared by all instances; invoked once when this room's fight is
	/// first seen cleared, and skipped when nothing has subscribed.
	/// </summary>
	public static FloorClearedHandler floorClearedHandlers;

	GameObject exitPortalPrefab;
	bool exitSpawned;

	bool survivalRoomCreated;
	float portalSpawnTime = 3.5f;
	int portalStopwatchID;

	bool portalSpawnStarted;

	float announceTime = 0.5f;
	int announceStopwatchID;
	bool announcementDisplayed;

	float initSpawnTime;
	float enemySpawnRange = 6;

	SurvivalRoom currentSRoom;
	/// <summary>
	/// True only after Activate created a room and that room reports itself cleared.
	/// </summary>
	bool CheckCleared => survivalRoomCreated && currentSRoom != null && currentSRoom.roomCleared;

	bool survivalRoomsCleared;

	/// <summary>
	/// Static, so the selected group carries over between instances: Awake picks a random start
	/// only while the index is still -1, and each new room steps on from the last group used.
	/// </summary>
	static int miniBossGroupCount = 0;
	static int miniBossSelectedIndex = -1;

	float difficultyValue;
	float elementSwapChance;

	/// <summary>
	/// Each group has six entries: element 0 is the mini boss spawned at the center, elements 1 and
	/// 2 are named escorts, and the last three are Ghouls, which the difficulty trim in
	/// CreateSurvivalRoom cuts first.
	/// </summary>
	List<List<Enemy.EName>> miniBossGroupList = new List<List<Enemy.EName>> {
		new List<Enemy.EName> {
			Enemy.EName.SuperKnight, 
			Enemy.EName.Knight, 
			Enemy.EName.Lancer, 
			Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul },
		new List<Enemy.EName> {
			Enemy.EName.SuperLancer,
			Enemy.EName.Lancer, 
			Enemy.EName.Knight,
			Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul },
		new List<Enemy.EName> {
			Enemy.EName.SuperMage,
			Enemy.EName.SkeletonMage,
			Enemy.EName.Summoner,
			Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul },
		new List<Enemy.EName> {
			Enemy.EName.SuperSummoner,
			Enemy.EName.Summoner, 
			Enemy.EName.SkeletonMage,
			Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul },
		new List<Enemy.EName> {
			Enemy.EName.SuperRogue,
			Enemy.EName.Rogue, 
			Enemy.EName.Archer,
			Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul },
		new List<Enemy.EName> {
			Enemy.EName.SuperArcher,
			Enemy.EName.Archer,
			Enemy.EName.Rogue,
			Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul },
		new List<Enemy.EName> {
			Enemy.EName.SuperCoffin,
			Enemy.EName.Coffin,
			Enemy.EName.GhoulLarge,
			Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul }
	};

	/// <summary>
	/// Maps a base enemy to the variant for the level's element; it stays empty for elements Start
	/// does not list, so RollForElemental never swaps and cursed activation adds no factories.
	/// </summary>
	Dictionary<Enemy.EName, Enemy.EName> eeDict = new Dictionary<Enemy.EName, Enemy.EName>();

	List<Enemy.EName> currentEnemyList = new List<Enemy.EName>();

	Vector2 currentPosition;
	Vector2 centerSpawnLocation;
	Vector2 treasureOffset = Vector2.up * 5;

	bool itemStorePortalSpawned;
	bool skillStorePortalSpawned;
	bool miscRoomPortalSpawned;
	bool stageStartPortalSpawned;

	Vector2 itemStorePortalOffset = new Vector2(-6.5f, 2);
	Vector2 skillStorePortalOffset = new Vector2(6.5f, 2);
	Vector2 miscRoomPortalOffset = new Vector2(3.5f, 4);
	Vector2 stageStartPortalOffset = new Vector2(-3.5f, 4);

	Portal itemStorePortal;
	Portal skillStorePortal;
	Portal miscRoomPortal;
	Portal stageStartPortal;
	Portal currentPortal;

	bool useBlessedActivation;
	bool useCursedActivation;

	void Awake () {
		exitPortalPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/ExitPortal.prefab");
		miniBossGroupCount = miniBossGroupList.Count;
		if (miniBossSelectedIndex == -1) miniBossSelectedIndex = UnityEngine.Random.Range(0, miniBossGroupCount);
	}

	void Start () {
		currentPosition = transform.position;
		// Four units above the room's position; the survival room and mini boss sit one unit below
		// this point, and escorts ring around it.
		centerSpawnLocation = currentPosition + Vector2.up * 4;
		CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.Exit, centerSpawnLocation, transform);
		switch (Level.element) {
			case ElementType.Water: 
				eeDict[Enemy.EName.Knight] = Enemy.EName.FrostKnight;
				eeDict[Enemy.EName.SkeletonMage] = Enemy.EName.FrostMage;
				eeDict[Enemy.EName.Rogue] = Enemy.EName.FrostRogue;
				eeDict[Enemy.EName.Archer] = Enemy.EName.FrostArcher;
				eeDict[Enemy.EName.Lancer] = Enemy.EName.FrostLancer;
				eeDict[Enemy.EName.Summoner] = Enemy.EName.FrostSummoner;
				break;
			case ElementType.Earth: 
				eeDict[Enemy.EName.Knight] = Enemy.EName.EarthKnight;
				eeDict[Enemy.EName.SkeletonMage] = Enemy.EName.EarthMage;
				eeDict[Enemy.EName.Rogue] = Enemy.EName.EarthRogue;
				eeDict[Enemy.EName.Archer] = Enemy.EName.EarthArcher;
				eeDict[Enemy.EName.Lancer] = Enemy.EName.EarthLancer;
				eeDict[Enemy.EName.Summoner] = Enemy.EName.EarthSummoner;
				break;
			case ElementType.Fire: 
				eeDict[Enemy.EName.Knight] = Enemy.EName.FlameKnight;
				eeDict[Enemy.EName.SkeletonMage] = Enemy.EName.FlameMage;
				eeDict[Enemy.EName.Rogue] = Enemy.EName.FlameRogue;
				eeDict[Enemy.EName.Archer] = Enemy.EName.FlameArcher;
				eeDict[Enemy.EName.Lancer] = Enemy.EName.FlameLancer;
				eeDict[Enemy.EName.Summoner] = Enemy.EName.FlameSummoner;
				break;
			case ElementType.Air: 
				eeDict[Enemy.EName.Knight] = Enemy.EName.WindKnight;
				eeDict[Enemy.EName.SkeletonMage] = Enemy.EName.WindMage;
				eeDict[Enemy.EName.Rogue] = Enemy.EName.WindRogue;
				eeDict[Enemy.EName.Archer] = Enemy.EName.WindArcher;
				eeDict[Enemy.EName.Lancer] = Enemy.EName.WindLancer;
				eeDict[Enemy.EName.Summoner] = Enemy.EName.WindSummoner;
				break;
			case ElementType.Lightning: 
				eeDict[Enemy.EName.Knight] = Enemy.EName.ThunderKnight;
				eeDict[Enemy.EName.SkeletonMage] = Enemy.EName.ThunderMage;
				eeDict[Enemy.EName.Rogue] = Enemy.EName.ThunderRogue;
				eeDict[Enemy.EName.Archer] = Enemy.EName.ThunderArcher;
				eeDict[Enemy.EName.Lancer] = Enemy.EName.ThunderLancer;
				eeDict[Enemy.EName.Summoner] = Enemy.EName.ThunderSummoner;
				break;
			default: break;
		}
	}

	void Update () {
		// After a clear, each one-shot step waits for its own stopwatch, the announcement after
		// 0.5 seconds and the portals after 3.5, and a flag keeps each from firing twice.
		if (survivalRoomsCleared) {
			if (!announcementDisplayed && ChaosStopwatch.Check(announceStopwatchID)) {
				GameController.stageTitleUI.Announce(TextManager.GetUIText("exitRoom-victory"), 1, 91, 
													StageTitleUI.yellowColor, StageTitleUI.yellowColor, 
													true, 1, 0, false, 
													StageTitleUI.yellowOutlineColor, StageTitleUI.longLineScale, 
													StageTitleUI.yellowOutlineColor, 0);
				SoundManager.PlayAudio("FloorVictory");
				announcementDisplayed = true;
			}

			if (!exitSpawned && ChaosStopwatch.Check(portalStopwatchID)) {
				exitSpawned = true;
				Instantiate(exitPortalPrefab, currentPosition, Quaternion.identity);
				PortalSpawnEffect(currentPosition + Vector2.down, 1.5f);

				// Re-enable the side portals that Activate hid when the fight began.
				if (itemStorePortal != null) {
					PortalSpawnEffect(itemStorePortal.transform.position);
					itemStorePortal.gameObject.SetActive(true);
				}

				if (skillStorePortal != null) {
					PortalSpawnEffect(skillStorePortal.transform.position);
					skillStorePortal.gameObject.SetActive(true);
				}

				if (miscRoomPortal != null) {
					PortalSpawnEffect(miscRoomPortal.transform.position);
					miscRoomPortal.gameObject.SetActive(true);
				}

				if (stageStartPortal != null) {
					PortalSpawnEffect(stageStartPortal.transform.position);
					stageStartPortal.gameObject.SetActive(true);
				}

				SoundManager.PlayAudio("ExitPortal");
			}
		} else if (survivalRoomCreated) {
			// The clear check runs only until it first succeeds; after that the branch above takes
			// over.
			survivalRoomsCleared = CheckCleared;
			if (survivalRoomsCleared) {
				TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
				StartCoroutine(CreateTreasureChestDelayed());
				portalStopwatchID = ChaosStopwatch.Begin(portalSpawnTime);
				// The casting circle gets the same duration as the portal stopwatch, so it ends as
				// the exit portal appears.
				CastingCirclePool.Spawn("Draw", currentPosition, false, null, true, true, portalSpawnTime, 0, 0, null, portalSpawnTime);
				announceStopwatchID = ChaosStopwatch.Begin(announceTime);
				if (floorClearedHandlers != null) floorClearedHandlers.Invoke();
			}
		}

		// Side portals wait for the exit to be found, are never built in boss rush mode, and are
		// held back during an unfinished fight; on the frame the clear is detected, this guard
		// already passes.
		if (!Level.exitFound || Level.isBossRushMode || (survivalRoomCreated && !survivalRoomsCleared)) return;

		HandlePortalCreation();
	}

	void HandlePortalCreation () {
		// The stage start portal is made unconditionally, the others only once their target is
		// found; each flag prevents duplicates on later frames.
		if (!stageStartPortalSpawned) {
			stageStartPortalSpawned = true;
			stageStartPortal = CreatePortal(currentPosition + stageStartPortalOffset, Level.startPosition, Level.startPosition, PortalManager.startColor);
		}

		if (!itemStorePortalSpawned && Level.itemStoreFound) {
			itemStorePortalSpawned = true;
			itemStorePortal = CreatePortal(currentPosition + itemStorePortalOffset, Level.itemStorePortalOutPosition, Level.itemStorePortalInPosition, PortalManager.itemColor);
		}

		if (!skillStorePortalSpawned && Level.skillStoreFound) {
			skillStorePortalSpawned = true;
			skillStorePortal = CreatePortal(currentPosition + skillStorePortalOffset, Level.skillStorePortalOutPosition, Level.skillStorePortalInPosition, PortalManager.skillColor);
		}

		if (!miscRoomPortalSpawned && Level.miscRoomFound) {
			miscRoomPortalSpawned = true;
			miscRoomPortal = CreatePortal(currentPosition + miscRoomPortalOffset, Level.miscRoomPortalOutPosition, Level.miscRoomPortalInPosition, PortalManager.miscColor);
		}
	}

	Portal CreatePortal (Vector2 givenSpawn, Vector2 givenTarget, Vector2 givenOffset, Color givenColor) {
		currentPortal = Globals.ChaosInst<Portal>(Portal.Prefab, transform.parent, givenSpawn);
		currentPortal.targetLocation = givenTarget;
		// Stored relative to the target, so target plus offset lands on the third argument; the
		// stage start portal passes the same position twice, giving a zero offset.
		currentPortal.targetSpawnOffset = givenOffset - givenTarget;
		currentPortal.color = givenColor;
		currentPortal.createReturnPortal = true;
		currentPortal.returnPortalSpawnOffset = PortalManager.exitOffset;
		return currentPortal;
	}

	void PortalSpawnEffect (Vector2 givenPosition, float givenScale = 1) {
		PoolManager.GetPoolItem<AnimEffect>("TeleportEffect").Play(givenPosition + Vector2.up * 0.5f, string.Empty, 0.25f * 0.5f, givenScale: givenScale);
	}

	public void Activate () {
		// The perfect locator wins when both items are held, so at most one flag is set: blessed
		// skips escorts, cursed swaps in elemental ones.
		if (Inventory.EitherPlayerHasItem(PerfectRoomLocatorItem.staticID)) useBlessedActivation = true;
		else useCursedActivation = Inventory.EitherPlayerHasItem(ExitRoomLocatorItem.staticID);
		// The flags must be set first because CreateSurvivalRoom reads them.
		CreateExitSurvivalRooms();
		survivalRoomCreated = true;

		if (itemStorePortal != null) itemStorePortal.gameObject.SetActive(false);
		if (skillStorePortal != null) skillStorePortal.gameObject.SetActive(false);
		if (miscRoomPortal != null) miscRoomPortal.gameObject.SetActive(false);
		if (stageStartPortal != null) stageStartPortal.gameObject.SetActive(false);
	}

	void CreateTreasureChest () {
		var TC = Globals.ChaosInst<TreasureChest>(TreasureChest.Prefab, transform.parent, currentPosition + treasureOffset);
		// The chest is parented to this object after being created under the room's parent.
		TC.lootTableName = Level.isBossRushMode ? "TreasureChestMiniBossRush" : "TreasureChestMiniBoss";
		TC.transform.SetParent(transform);
	}

	System.Collections.IEnumerator CreateTreasureChestDelayed () {
		yield return Globals.waitForOne;
		yield return Globals.waitForQuarter;
		CreateTreasureChest();
	}

	void CreateExitSurvivalRooms () {
		// Fewer defeated enemies make a harder fight: with 0.8 defeated the value is 0.2 and the
		// swap chance 0.1; with none defeated, 1 and 0.5.
		difficultyValue = 1 - Level.EnemyDefeatedPercentage;
		elementSwapChance = difficultyValue * 0.5f;

		currentSRoom = CreateSurvivalRoom(difficultyValue);

		// CreateSurvivalRoom disabled every BoxCollider2D; only the one returned here is reshaped
		// to a centered 16 by 12 box and switched back on, and the rest stay off.
		var SRBC = currentSRoom.GetComponent<BoxCollider2D>();

		SRBC.offset = Vector2.zero;
		SRBC.size = new Vector2(16, 12);
		SRBC.enabled = false;
		SRBC.enabled = true;
	}

	SurvivalRoom CreateSurvivalRoom (float givenValue) {
		currentSRoom = Globals.ChaosInst<SurvivalRoom>(SurvivalRoom.Prefab, transform, centerSpawnLocation + Vector2.down);
		foreach (var BC in currentSRoom.GetComponents<BoxCollider2D>()) BC.enabled = false;

		// Adding 1 to count minus 1 before wrapping means the new group always differs from the
		// previous one; with 7 groups, index 5 plus a roll of 4 gives 9 % 7 = 2.
		miniBossSelectedIndex = (miniBossSelectedIndex + UnityEngine.Random.Range(1, miniBossGroupCount)) % miniBossGroupCount;
		currentEnemyList = miniBossGroupList[miniBossSelectedIndex];

		initSpawnTime = 1.5f;
		// The mini boss is created before the cursed branch forces the chance to 1; no Super name
		// is a key of eeDict, so it is never swapped.
		CreateEnemyFactory(currentEnemyList[0], centerSpawnLocation + Vector2.down, initSpawnTime, currentSRoom.transform);

		if (useBlessedActivation) return currentSRoom;

		if (useCursedActivation) {
			// Cursed activation replaces the escorts with one factory per elemental variant,
			// placed on pow + 1 circle slots from index 1, with timers 0.125 to 0.25 seconds after
			// the boss.
			elementSwapChance = 1;
			var counter = 0;
			var pow = eeDict.Count;
			foreach (var EE in eeDict.Values) {
				CreateEnemyFactory(EE, centerSpawnLocation + Globals.GetCirclePositionVector(pow + 1, counter + 1) * enemySpawnRange, initSpawnTime + UnityEngine.Random.Range(0.125f, 0.25f), currentSRoom.transform);
				counter++;
			}

			return currentSRoom;
		}

		// Above 0.7 removes none, above 0.4 one, above 0.1 two, else three; at difficulty 0.2,
		// numRemove is 2 and numEnemies is 6 - 2 - 1 = 3.
		int numRemove = givenValue > 0.7f ? 0 : givenValue > 0.4f ? 1 : givenValue > 0.1f ? 2 : 3;
		var numEnemies = currentEnemyList.Count - numRemove - 1;

		// Starting at index 1 leaves out the boss, and taking leading entries before the shuffle
		// drops Ghouls first, so at most trim only the two named escorts remain. The copy keeps
		// Shuffle off the shared group list.
		currentEnemyList = new List<Enemy.EName>(currentEnemyList.GetRange(1, Mathf.Max(1, numEnemies)));

		currentEnemyList.Shuffle();

		for (var i = 0; i < numEnemies; ++i) {
			CreateEnemyFactory(currentEnemyList[i], centerSpawnLocation + Globals.GetCirclePositionVector(numEnemies + 1, i + 1) * enemySpawnRange, initSpawnTime + UnityEngine.Random.Range(0.1f, 0.5f), currentSRoom.transform);
		}
		
		return currentSRoom;
	}

	Enemy.EName RollForElemental (Enemy.EName givenName) {
		// Returns the mapped variant when a uniform roll is at or below elementSwapChance,
		// otherwise the given name.
		return eeDict.ContainsKey(givenName) && UnityEngine.Random.value <= elementSwapChance ? eeDict[givenName] : givenName;
	}

	void CreateEnemyFactory (Enemy.EName givenName, Vector2 givenLoc, float givenTimer, Transform givenTrans) {
		// Each factory is set for one cycle of one enemy with zero-size spawn areas and no loot;
		// the prefab key is the enum member's name.
		var EF = Globals.ChaosInst<EnemyFactory>(EnemyFactory.Prefab, givenTrans, givenLoc);
		EF.enemyPrefabKey = RollForElemental(givenName).ToString();
		EF.spawnTimer = givenTimer;
		EF.maxSpawnCycles = 1;
		EF.enemiesPerCycle = 1;
		EF.invalidSpawnArea = Vector2.zero;
		EF.spawnArea = Vector2.zero;
		EF.enemiesDropLoot = false;
		EF.disableCountDeath = true;
	}
}
