/*
 * Ice shard hazard that spawns a paused shard at spawnVector plus attackVector during windup and
 * fires it along attackVector on activation.
 */
using UnityEngine;

public class HazardIceShard : Hazard
{
	private IceShard currentIS;

	public Vector2 spawnVector;

	public Vector2 attackVector;

	private bool altSkillLevel;

	public float attackSpeed = 20f;

	public float attackRange = 10f;

	public override void Start()
	{
		base.Start();
		spawnVector = base.transform.position;
	}

	public override void OnWindup()
	{
		currentIS = Globals.ChaosInst<IceShard>(IceShard.Prefab, base.transform, (Vector3)(spawnVector + attackVector));
		currentIS.attackBox.SetAttackInfo(hazardSkillCategory, skillID, altSkillLevel ? 2 : 1);
		currentIS.attackBox.knockbackOverwriteVector = attackVector;
		currentIS.PointIceShard(attackVector, true);
		currentIS.Show();
		ChaosStopwatch.Pause(currentIS.flyStopwatchID);
		// Toggled after use, so shards alternate skill level 1 and 2.
		altSkillLevel = !altSkillLevel;
	}

	public override void OnActivated()
	{
		if (!(currentIS == null))
		{
			ChaosStopwatch.Resume(currentIS.flyStopwatchID);
			currentIS.ReleaseIceShard(attackVector);
			currentIS.moveSpeed = attackSpeed;
			// Flight time is range over speed, for example 10 / 20 = 0.5 s.
			currentIS.flyTime = attackRange / attackSpeed;
			currentIS.RefreshFlightTime(false);
			// Cleared after release, so OnDeactivated only resets a shard that never fired.
			currentIS = null;
		}
	}

	public override void OnDeactivated()
	{
		if (currentIS != null)
		{
			currentIS.ResetProjectile();
		}
	}
}
