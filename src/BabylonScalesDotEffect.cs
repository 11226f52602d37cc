using UnityEngine;

/// <summary>
/// Timed speed change from BabylonScales: a buff (faster) for the players it reaches, a slow for
/// the foes it hits. Move, dash and animation speed change by the given share for the duration.
/// </summary>
public class BabylonScalesDotEffect : DoTEffect
{
	private static string dotStr = "BabylonScalesDot";

	private NumVarStatMod speedMod;

	/// <summary>
	/// Like DamageTakenDotEffect, there is no stat data: one timer spans the whole duration and no
	/// damage ticks. givenStatus true is the buff, false the slow.
	/// </summary>
	public BabylonScalesDotEffect(Entity givenEntity, float givenDuration, float givenSpeed, bool givenStatus)
		: base(string.Empty, string.Empty, 0, givenEntity, null, instant: true)
	{
		ID = dotStr;
		isBuff = givenStatus;
		useInterval = false;
		damageInterval = givenDuration;
		damageStopwatchID = ChaosStopwatch.Begin(damageInterval);
		speedMod = new NumVarStatMod(ID, givenStatus ? givenSpeed : -givenSpeed, StatModPriority.SWAP, VarStatModType.Multiplicative, false);
	}

	public override bool Update()
	{
		if (parentEntity == null || parentEntity.health == null || parentEntity.health.healthStat.CurrentValue <= 0f || ChaosStopwatch.Check(damageStopwatchID))
		{
			CleanUp();
			return true;
		}
		return false;
	}

	public override void Init()
	{
		ToggleMods(true);
	}

	public override void CleanUp()
	{
		ToggleMods(false);
	}

	private void ToggleMods(bool givenStatus)
	{
		if (parentEntity == null)
		{
			return;
		}
		if (parentEntity.movement != null)
		{
			parentEntity.movement.moveSpeedStat.Modify(speedMod, givenStatus);
			parentEntity.movement.dashSpeedStat.Modify(speedMod, givenStatus);
		}
		if (parentEntity.animSpeedHandler != null)
		{
			parentEntity.animSpeedHandler.Modify(speedMod, givenStatus);
		}
	}
}
