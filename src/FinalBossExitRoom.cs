/*
 * Runs the final boss room's fight and opens the way out once it is won. Start builds two survival
 * rooms at this position: order 0 rings five laser orbs around the center, and order 1 spawns one
 * random Super enemy as the boss. Update watches the room left in currentSRoom; when it reports
 * cleared, it creates the exit portal and a finale chest, then disables itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chaos;
using Chaos.ListExtensions;
using UnityEngine;

public class FinalBossExitRoom : MonoBehaviour {

	public Vector2 exitPortalSpawnOffset;
	public Vector2 exitPortalTargetPosition;
	public Vector2 exitPortalTargetOffset;

	public Vector2 bossSpawnOffset;

	public Vector2 roomColSize;
	public Vector2 roomColOffset;

	public GameObject finalPortalEffects;

	float spawnRange = 7;

	Vector2 currentPosition;

	SurvivalRoom currentSRoom;

	List<Enemy.EName> currentEnemyList;

	/// <summary>
	/// Indices match room order: group 0 supplies the orb ring, group 1 the pool the boss is drawn
	/// from.
	/// </summary>
	List<List<Enemy.EName>> enemyGroupList = new List<List<Enemy.EName>>() {
		new List<Enemy.EName> {
			Enemy.EName.LaserOrb,
			Enemy.EName.LaserOrb,
			Enemy.EName.LaserOrb,
			Enemy.EName.LaserOrb,
			Enemy.EName.LaserOrb
		},
		new List<Enemy.EName> {
			Enemy.EName.SuperKnight,
			Enemy.EName.SuperMage,
			Enemy.EName.SuperRogue,
			Enemy.EName.SuperArcher,
			Enemy.EName.SuperLancer,
			Enemy.EName.SuperSummoner
		}
	};

	void Start () {
		currentPosition = transform.position;
		// Call order matters: currentSRoom ends as the order 1 room, so Update checks only the
		// boss room.
		CreateSurvivalRoom(0, false);
		CreateSurvivalRoom(1, true);
	}

	void Update () {
		if (currentSRoom != null && currentSRoom.roomCleared) {
			CreateTreasureAndExit(currentPosition + exitPortalSpawnOffset);
			SoundManager.PlayBGM("");
			// Disabling the component stops Update, so the portal and chest are made once.
			enabled = false;
		}
	}

	void CreateTreasureAndExit (Vector2 givenPosition) {
		PoolManager.GetPoolItem<AnimEffect>("TeleportEffect").Play(givenPosition + Vector2.up * 0.5f, string.Empty, 0.25f * 0.5f);
		var newPor = Globals.ChaosInst<Portal>(Portal.Prefab, transform.parent, givenPosition);
		newPor.targetLocation = exitPortalTargetPosition;
		newPor.targetSpawnOffset = exitPortalTargetOffset;
		newPor.createReturnPortal = true;
		newPor.color = new Color(0.4f, 0, 1, 1);

		// Hides the portal's own light, sprite and both particle systems and shows
		// finalPortalEffects instead.
		newPor.portalLight.enabled = false;
		newPor.portalSprite.enabled = false;
		newPor.circlePartSys.gameObject.SetActive(false);
		newPor.edgePartSys.gameObject.SetActive(false);
		finalPortalEffects.SetActive(true);

		var TC = Globals.ChaosInst<TreasureChest>(TreasureChest.Prefab, transform.parent, currentPosition);
		TC.lootTableName = "TreasureChestMiniBossFinale";
		TC.transform.SetParent(transform);
	}

	void CreateSurvivalRoom (int givenIndex, bool spawnBoss = false) {
		currentSRoom = Globals.ChaosInst<SurvivalRoom>(SurvivalRoom.Prefab, transform, currentPosition);
		currentSRoom.order = givenIndex;
		// Only for order 0 is the first BoxCollider2D resized and re-enabled; all other colliders
		// end up disabled.
		var flag = givenIndex != 0;

		foreach (var BC in currentSRoom.GetComponents<BoxCollider2D>()) {
			if (flag) BC.enabled = false;
			else {
				flag = true;
				BC.size = roomColSize;
				BC.offset = roomColOffset;
				BC.enabled = false;
				BC.enabled = true;
			}
		}
		currentEnemyList = enemyGroupList[givenIndex];

		if (spawnBoss) {
			// The boss is drawn uniformly from all six Super names and spawns at bossSpawnOffset
			// after 0.75 seconds.
			CreateEnemyFactory(currentEnemyList[UnityEngine.Random.Range(0, currentEnemyList.Count)], currentPosition + bossSpawnOffset, 0.75f, currentSRoom.transform);
		} else {
			var numEnemies = currentEnemyList.Count;
			for (var i = 0; i < numEnemies; ++i) {
				// Directions use numEnemies circle slots from index 0; each spawn is the linecast
				// point out to spawnRange, moved 1.5 units back along that direction.
				var unitCircleVector = Globals.GetCirclePositionVector(numEnemies, i);
				CreateEnemyFactory(currentEnemyList[i], 
					Globals.GetLinecastVector(currentPosition, currentPosition + unitCircleVector * spawnRange, ChaosCollisions.layerAll) - unitCircleVector * 1.5f, 
					UnityEngine.Random.Range(0.1f, 0.25f), currentSRoom.transform);
			}
		}
	}

	void CreateEnemyFactory (Enemy.EName givenName, Vector2 givenLoc, float givenTimer, Transform givenTrans) {
		var EF = Globals.ChaosInst<EnemyFactory>(EnemyFactory.Prefab, givenTrans, givenLoc);
		EF.enemyPrefabKey = givenName.ToString();
		EF.spawnTimer = givenTimer;
		EF.maxSpawnCycles = 1;
		EF.enemiesPerCycle = 1;
		EF.invalidSpawnArea = Vector2.zero;
		EF.spawnArea = Vector2.zero;
		EF.enemiesDropLoot = false;
		EF.disableCountDeath = true;
	}
}
