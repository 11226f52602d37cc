/*
 * Applies a water damage-over-time whose first tick comes one interval after it is applied. It
 * shows a tendril visual that may be mirrored at random and leaves a splash of water drops when it
 * ends.
 */
using UnityEngine;

public class CreepingTendrilDotEffect : DoTEffect
{
	private static GameObject prefab;

	public BaseEffect effect;

	private WaterDropEmitter currentWDEmitter;

	private Vector2 emitPosition;

	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/CreepingTendrilEffect.prefab"));
		}
	}

	public CreepingTendrilDotEffect(string skillCat, string skillID, int newSkillLevel, Entity parentEntity, Entity attackEntity)
		: base(skillCat, skillID, newSkillLevel, parentEntity, attackEntity, false)
	{
		dotElement = ElementType.Water;
	}

	public override void Init()
	{
		base.Init();
		effect = Globals.ChaosInst<BaseEffect>(Prefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
		effect.entity = parentEntity;
		if (GameController.pvpOn && parentEntity is Player)
		{
			// Against a player in PvP, starts a stopwatch with half the hits, rounded up: 5 hits
			// become 3, and 6 become 3.
			damageStopwatchID = ChaosStopwatch.Begin(damageInterval, useInterval, damageInterval, Mathf.CeilToInt(hitCount * 0.5f));
		}
		if (Globals.RandBool)
		{
			// A negative x scale mirrors the visual horizontally.
			effect.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}

	public override void CleanUp()
	{
		effect.Disable();
		emitPosition = effect.transform.position;
		currentWDEmitter = PoolManager.GetPoolItem<WaterDropEmitter>();
		// Drops burst at the visual's last position and one unit above and below it, five in the
		// middle and three at each side.
		currentWDEmitter.Emit(5, emitPosition);
		currentWDEmitter.Emit(3, emitPosition + Vector2.up);
		currentWDEmitter.Emit(3, emitPosition + Vector2.down);
	}
}
