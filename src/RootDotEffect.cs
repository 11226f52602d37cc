/*
 * Roots the hurt entity for a fixed time. Init spawns a root visual and, once, overrides move and
 * dash speed to zero and makes the entity ignore knockback. When the timer ends or the entity is
 * gone or dead, Update lifts these overrides and plays the visual's destroy animation.
 * ToggleMovementMods is static, so other code can root or free an entity under its own modifier
 * ID.
 */
using UnityEngine;

public class RootDotEffect : DoTEffect
{
	private GameObject rootEffectPrefab;

	private BaseEffect effectObject;

	private Animator effectAnim;

	private const string rootModID = "RootDot";

	private bool rootApplied;

	private static NumVarStatMod rootNumMod;

	private static BoolVarStatMod rootBoolMod;

	public RootDotEffect(string skillCat, string skillID, int newSkillLevel, Entity parentEntity, Entity attackEntity, bool instant = true, float duration = 2f)
		: base(skillCat, skillID, newSkillLevel, parentEntity, attackEntity, instant)
	{
		useInterval = false;
		// Against a player in PvP, the time is cut to 40%, so the default 2 s becomes 0.8 s.
		damageInterval = duration * (GameController.pvpOn && parentEntity is Player ? 0.4f : 1f);
		damageStopwatchID = ChaosStopwatch.Begin(damageInterval);
		rootEffectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/RootEffect.prefab");
	}

	public override bool Update()
	{
		if (parentEntity == null || parentEntity.health == null || parentEntity.health.healthStat.CurrentValue <= 0f || ChaosStopwatch.Check(damageStopwatchID))
		{
			ToggleMovementMods(parentEntity, status: false);
			if (effectObject != null)
			{
				effectAnim.Play("Destroy", -1, 0f);
			}
			return true;
		}
		return false;
	}

	public override void Init()
	{
		if (parentEntity == null)
		{
			return;
		}
		if (effectObject == null)
		{
			effectObject = Object.Instantiate(rootEffectPrefab, parentEntity.hurtBoxTransform.position, Quaternion.identity).GetComponent<BaseEffect>();
			effectObject.entity = parentEntity;
			effectAnim = effectObject.GetComponent<Animator>();
		}
		// Keeps the overrides from being applied twice if Init runs again on the same effect.
		if (!rootApplied)
		{
			rootApplied = true;
			ToggleMovementMods(parentEntity, status: true);
		}
	}

	public static void ToggleMovementMods(Entity givenEntity, bool status, bool setMovement = true, bool setKnockback = true, string modID = "RootDot")
	{
		if (givenEntity == null)
		{
			return;
		}
		// Fresh modifiers are built from the ID on each call and stored in static fields that all
		// roots share.
		rootNumMod = GetRootNumMod(modID);
		rootBoolMod = GetRootBoolMod(modID);
		if (setMovement && (bool)givenEntity.movement)
		{
			givenEntity.movement.moveSpeedStat.Modify(rootNumMod, status);
			givenEntity.movement.dashSpeedStat.Modify(rootNumMod, status);
		}
		if (setKnockback && (bool)givenEntity.health)
		{
			givenEntity.health.ignoreKnockbackVarStat.Modify(rootBoolMod, status);
		}
	}

	private static NumVarStatMod GetRootNumMod(string modID = "RootDot")
	{
		return new NumVarStatMod(modID, 0f, 7, VarStatModType.Override);
	}

	private static BoolVarStatMod GetRootBoolMod(string modID = "RootDot")
	{
		return new BoolVarStatMod(modID, Health.skillIgnoreMod);
	}
}
