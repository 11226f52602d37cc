/*
 * For a set time, calls SetAffiliation(false) on an enemy target and spawns a heart visual over
 * it. With buffs enabled it also resets the enemy's cooldowns, raises its animation and move speed
 * through one speed modifier and adds a wind visual. CleanUp reverses the affiliation and
 * modifiers and disables both visuals. A target that is not an enemy gets only the visuals.
 */
using UnityEngine;

public class MindControlCloudDotEffect : DoTEffect
{
	public static string mindControlStr = "MindControlStatus";

	private BaseEffect heartEffect;

	private BaseEffect windEffect;

	private bool applyBuffs;

	private ChaosQuickStopwatch checkStopwatch = new ChaosQuickStopwatch(0.5f);

	private NumVarStatMod speedMod = new NumVarStatMod(mindControlStr, 0.2f, 10);

	public MindControlCloudDotEffect(Entity givenEnt, float givenDuration, bool useBuffs = false)
		: base(string.Empty, mindControlStr, 0, givenEnt, null)
	{
		useInterval = false;
		damageInterval = givenDuration;
		damageStopwatchID = ChaosStopwatch.Begin(damageInterval);
		applyBuffs = useBuffs;
	}

	public override bool Update()
	{
		// Checks run at most once every 0.5 s through checkStopwatch, so the end of the timer or
		// the target's death may be noticed up to that late.
		if (checkStopwatch.IsRunning)
		{
			return false;
		}
		checkStopwatch.IsRunning = true;
		if (ChaosStopwatch.Check(damageStopwatchID) || parentEntity == null || parentEntity.health == null || parentEntity.health.healthStat.CurrentValue <= 0f)
		{
			CleanUp();
			return true;
		}
		return false;
	}

	public override void Init()
	{
		SetBuffStatus(parentEntity as Enemy, givenStatus: true);
		SetEffectStatus(givenStatus: true);
	}

	public override void CleanUp()
	{
		SetBuffStatus(parentEntity as Enemy, givenStatus: false);
		SetEffectStatus(givenStatus: false);
	}

	public override void Refresh(int hits = 0, float time = 0f)
	{
		// Ignores both arguments and restarts the timer with this effect's own duration. When
		// DoTManager refreshes an existing mind control, the new one's duration is not used.
		damageStopwatchID = ChaosStopwatch.Begin(damageInterval);
	}

	private void SetEffectStatus(bool givenStatus)
	{
		if (parentEntity == null)
		{
			return;
		}
		if (givenStatus)
		{
			if (heartEffect == null)
			{
				heartEffect = Globals.ChaosInst<BaseEffect>(MindControlCloudEffect.Prefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
				heartEffect.entity = parentEntity;
			}
			if (!applyBuffs)
			{
				return;
			}
			if (windEffect == null)
			{
				windEffect = Globals.ChaosInst<BaseEffect>(BabylonScalesEffect.Prefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
				windEffect.entity = parentEntity;
				((BabylonScalesEffect)windEffect).isBuff = isBuff;
			}
		}
		else
		{
			if (heartEffect != null)
			{
				heartEffect.Disable();
			}
			if (windEffect != null)
			{
				windEffect.Disable();
			}
		}
	}

	private void SetBuffStatus(Enemy givenEnemy, bool givenStatus)
	{
		if (givenEnemy == null)
		{
			return;
		}
		// Passes false when the effect is applied and true when it is removed.
		givenEnemy.SetAffiliation(!givenStatus);
		if (!applyBuffs)
		{
			return;
		}
		if (givenStatus)
		{
			givenEnemy.cooldownManager.ResetCooldowns();
		}
		if (givenEnemy.animSpeedHandler != null)
		{
			givenEnemy.animSpeedHandler.Modify(speedMod, givenStatus);
		}
		if ((bool)givenEnemy.movement)
		{
			givenEnemy.movement.moveSpeedStat.Modify(speedMod, givenStatus);
		}
	}
}
