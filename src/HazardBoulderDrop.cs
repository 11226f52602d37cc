/*
 * Drops a boulder at the hazard's position when activated, after cracking the floor there during
 * windup with crack timings scaled from windupTime.
 */
using UnityEngine;

public class HazardBoulderDrop : Hazard
{
	private BoulderDrop currentBD;

	public Vector2 spawnPosition;

	public override void Start()
	{
		base.Start();
		spawnPosition = base.transform.position;
	}

	public override void OnWindup()
	{
		PoolManager.GetPoolItem<FloorCrackEffect>().Crack(spawnPosition, windupTime * 0.5f, windupTime, 0f, FloorCrackEffectType.Small);
	}

	public override void OnActivated()
	{
		currentBD = Globals.ChaosInst<BoulderDrop>(BoulderDrop.Prefab, base.transform, (Vector3)spawnPosition);
		currentBD.attack.SetAttackInfo(hazardSkillCategory, skillID);
	}
}
