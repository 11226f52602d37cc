/*
 * Applies a lightning damage-over-time with a shock visual, whose prefab is loaded once into a
 * shared static field and which CleanUp disables.
 */
using UnityEngine;

public class ShockDotEffect : DoTEffect
{
	private static GameObject prefab;

	public BaseEffect shockEffect;

	public static string shockStatusStr = "ShockStatus";

	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get("Assets/Prefabs/Effects/ShockEffect.prefab");
			}
			return prefab;
		}
	}

	public ShockDotEffect(string newCat, int newLvl, Entity newEnt, Entity atkEnt)
		: base(newCat, shockStatusStr, newLvl, newEnt, atkEnt)
	{
		dotElement = ElementType.Lightning;
	}

	public override void Init()
	{
		if (GameController.pvpOn && parentEntity is Player)
		{
			// Against a player in PvP, lowers the level before base.Init reads it: 3 becomes 2,
			// and 1 stays 1. This happens only here, not when an existing shock is refreshed.
			skillLevel = Mathf.Clamp(skillLevel - 1, 1, 5);
		}
		base.Init();
		shockEffect = Globals.ChaosInst<BaseEffect>(Prefab, null, parentEntity.transform.position);
		shockEffect.entity = parentEntity;
	}

	public override void CleanUp()
	{
		if (shockEffect != null)
		{
			shockEffect.Disable();
		}
	}
}
