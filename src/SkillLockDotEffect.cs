/*
 * Shows a skill-lock visual on the hurt entity for a set time and deals no damage. Update calls
 * CleanUp to disable the visual once the timer ends or the entity is gone or dead.
 */
using UnityEngine;

public class SkillLockDotEffect : DoTEffect
{
	private BaseEffect effectObject;

	public SkillLockDotEffect(Entity targetEntity, float givenDuration)
		: base(string.Empty, string.Empty, 0, targetEntity, null, instant: true)
	{
		useInterval = false;
		damageInterval = givenDuration;
		damageStopwatchID = ChaosStopwatch.Begin(damageInterval);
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
		// Without an entity no visual is spawned, and Update ends the effect on its first call.
		if (!(parentEntity == null))
		{
			effectObject = Globals.ChaosInst<BaseEffect>(SkillLockEffect.Prefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
			effectObject.entity = parentEntity;
		}
	}

	public override void CleanUp()
	{
		if (effectObject != null)
		{
			effectObject.Disable();
		}
	}
}
