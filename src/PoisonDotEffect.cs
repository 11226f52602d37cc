/*
 * Applies an earth-element poison that knocks the target back in a random direction and plays a
 * sound on each tick. Its poison visual is purple when the category contains "Enemy".
 */
using UnityEngine;

public class PoisonDotEffect : DoTEffect
{
	public static string poisonStatusStr = "PoisonStatus";

	public PoisonEffect poisonEffect;

	private PoisonType poisonType;

	public PoisonDotEffect(string newCat, int newLvl, Entity newEnt, Entity atkEnt)
		: base(newCat, poisonStatusStr, newLvl, newEnt, atkEnt)
	{
		sfxName = "PoisonEffect";
		randomFacingDir = true;
		if (newCat.Contains("Enemy"))
		{
			poisonType = PoisonType.Purple;
		}
		dotElement = ElementType.Earth;
	}

	public override void Init()
	{
		base.Init();
		poisonEffect = Globals.ChaosInst<PoisonEffect>(PoisonEffect.Prefab, null, parentEntity.transform.position);
		poisonEffect.entity = parentEntity;
		poisonEffect.poisonType = poisonType;
	}

	public override void InitDotVars()
	{
		base.InitDotVars();
		// Runs on every application, including when DoTManager.AddDot refreshes an existing
		// poison.
		SoundManager.PlayAudioWithDistance("ImpactPoison", parentEntity.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}

	public override void CleanUp()
	{
		if (poisonEffect != null)
		{
			poisonEffect.Disable();
		}
	}
}
