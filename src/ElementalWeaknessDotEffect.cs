/*
 * Scales the hurt entity's modifier for one element by a multiplier for a set time and deals no
 * damage. Each element gets its own ID, such as "FireWeakDotMod". Weaknesses to different elements
 * are therefore stored side by side, while a second one for the same element goes through
 * DoTManager's duplicate handling.
 */
using UnityEngine;

public class ElementalWeaknessDotEffect : DoTEffect
{
	private GameObject effectPrefab;

	private BaseEffect effectObject;

	private ElementType element;

	private NumVarStatMod elementMod;

	private Health parentHealth;

	public ElementalWeaknessDotEffect(Entity givenEntity, ElementType givenElement, float givenMultiplier, float givenDuration)
		: base(string.Empty, string.Empty, 0, givenEntity, null, instant: true)
	{
		if (!(givenEntity == null))
		{
			ID = givenElement.ToString() + "WeakDotMod";
			useInterval = false;
			damageInterval = givenDuration;
			damageStopwatchID = ChaosStopwatch.Begin(damageInterval);
			parentHealth = givenEntity.health;
			element = givenElement;
			elementMod = new NumVarStatMod(ID, givenMultiplier, 10);
		}
	}

	public override bool Update()
	{
		// Once the timer finishes or the entity is gone or dead, removes the modifier and disables
		// any visual.
		if (parentEntity == null || parentHealth == null || parentHealth.healthStat.CurrentValue <= 0f || ChaosStopwatch.Check(damageStopwatchID))
		{
			CleanUp();
			ToggleMods(status: false);
			if (effectObject != null)
			{
				effectObject.Disable();
			}
			return true;
		}
		return false;
	}

	public override void Init()
	{
		if (!(parentEntity == null))
		{
			// A visual is created only when effectPrefab is set and none exists yet.
			if (effectObject == null && effectPrefab != null)
			{
				CreateEffectObject();
			}
			ToggleMods(status: true);
		}
	}

	private void ToggleMods(bool status)
	{
		// Does nothing when the health has no modifier for this element.
		if (parentEntity != null && !(parentHealth == null) && parentHealth.elemModDict.ContainsKey(element))
		{
			parentHealth.elemModDict[element].Modify(elementMod, status);
		}
	}

	private void CreateEffectObject()
	{
		effectObject = Globals.ChaosInst<BaseEffect>(effectPrefab, parentEntity.transform.parent, parentEntity.hurtBoxTransform.position);
		effectObject.entity = parentEntity;
	}
}
