/*
 * When the holder takes damage and the cooldown stopwatch is idle, spawns a ring of vine traps
 * around them in waves and starts the cooldown. OnTakeDamageActual launches two coroutines on the
 * parent entity. One places traps at precomputed offsets from the hit position. The other marks
 * the stopwatch running and refreshes the item-bar icon before and after it stops. itemHeld, set
 * by Activate and Deactivate, decides whether the icon is shown at all.
 */
using UnityEngine;
using System.Collections;

public class RootShield : OnTakeDamageItem {

	public static string staticID = "RootShield";
	private static int spawnCount = 5;
	private static float innerRange = 1.75f;
	private static float outerRange = 3.25f;

	private VineTrap currentVT;
	private bool itemHeld;
	private WaitForSeconds waitForDelay = new WaitForSeconds(0.0625f);
	private ChaosQuickStopwatch cooldownStopwatch = new ChaosQuickStopwatch(16.0f);

	private static Vector2[] spawnOffsets;
	private static Vector2[] SpawnOffsets
	{
		get
		{
			// Built lazily once and shared by all instances. For each of the five circle points,
			// three offsets are stored: inner radius, outer radius, and the outer point mirrored
			// through the centre, giving 15 entries.
			if(spawnOffsets == null)
			{
				spawnOffsets = new Vector2[spawnCount * 3];
				Vector2 cirVec;
				int spawnIndex;
				for(int i = 0; i < spawnCount; i++)
				{
					cirVec = Globals.GetCirclePositionVector(spawnCount, i);
					spawnIndex = i * 3;

					spawnOffsets[spawnIndex] = cirVec * innerRange;

					spawnOffsets[spawnIndex + 1] = cirVec * outerRange;
					spawnOffsets[spawnIndex + 2] = -spawnOffsets[spawnIndex + 1];
				}
			}
			return spawnOffsets;
		}
	}

	public RootShield()
	{
		ID = staticID;
		category = Category.Defense;
		activateOnActual = true;
	}

	public override void Activate()
	{
		base.Activate();
		itemHeld = true;
		SetItemBarStatus();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		itemHeld = false;
		SetItemBarStatus();
	}

	public override void OnTakeDamageActual(AttackInfo givenInfo, Entity givenEnt)
	{
		// Any hit while the cooldown runs spawns nothing and does not restart the timer.
		if(parentEntity == null || cooldownStopwatch.IsRunning) { return; }
		parentEntity.StartCoroutine(SpawnAllTraps(parentEntity.transform.position));
		parentEntity.StartCoroutine(StartCooldownTimer());
	}

	private IEnumerator SpawnAllTraps(Vector2 givenPosition)
	{
		int attackCount = spawnCount * 3;
		for(int i = 0; i < attackCount; i++)
		{
			// Yields before each group of three, so with spawnCount 5 the traps appear in five
			// waves of three, each after a 0.0625-second wait.
			if(i % 3 == 0) { yield return waitForDelay; }
			CreateVineTrap(givenPosition + SpawnOffsets[i]);
		}
	}

	private void CreateVineTrap(Vector2 givenPosition)
	{
		if(!Globals.IsCircleClear(givenPosition, 0.25f, ChaosCollisions.layerAll)) { return; } // don't spawn above on a wall
		currentVT = Globals.ChaosInst<VineTrap>(VineTrap.Prefab, null, givenPosition);
		currentVT.attack.SetAttackInfo(parentSkillCategory, ID);
		currentVT.useLifeTime = true;
	}

	private void SetItemBarStatus()
	{
		if(!itemHeld)
		{
			RemoveFromItemBar();
			return;
		}
		else if(cooldownStopwatch.IsRunning)
		{
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		}
		else
		{
			UpdateItemBar(ItemStatusBar.ItemState.Active);
		}
	}

	private IEnumerator StartCooldownTimer()
	{
		cooldownStopwatch.IsRunning = true;
		SetItemBarStatus();
		// Checks each frame until the stopwatch itself clears IsRunning, then switches the icon
		// back to Active if the item is still held.
		while(cooldownStopwatch.IsRunning) { yield return null; }
		SetItemBarStatus();
	}
}
