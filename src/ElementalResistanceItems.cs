/*
 * Cuts the damage the holder takes of an element by changing that element's entry in
 * health.elemModDict. ElementalResistanceUpOnHurt reacts to each damaging hit: a coroutine on the
 * holder applies a quarter cut for a timed window, and a per-element count tracks overlapping
 * windows so the mod comes off only when the last one ends. ElementalResistanceWithArcana counts
 * the holder's assigned arcana per element and recomputes its five mods whenever a skill slot is
 * assigned.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// After an elemental hit, the holder takes 25% less damage of that element for 3 seconds.
/// </summary>
public class ElementalResistanceUpOnHurt : OnTakeDamageItem
{
	public static string staticID = "ElementalResistanceUpOnHurt";

	/// <summary>
	/// Seconds of scaled game time, as measured with Time.time below.
	/// </summary>
	private static float duration = 3f;

	private NumVarStatMod resistMod;
	/// <summary>
	/// Number of running windows per element; an element is a key only while at least one window
	/// runs.
	/// </summary>
	private Dictionary<ElementType, int> activeCountDict = new Dictionary<ElementType, int>();

	public ElementalResistanceUpOnHurt()
	{
		ID = staticID;
		category = Category.Defense;
		activateOnActual = true;
		// A share of -0.25 leaves 75% of the element's damage.
		resistMod = new NumVarStatMod(ID, -0.25f, 10, VarStatModType.Multiplicative, false);
	}

	protected override string ExtraInfo { get { return PercentToStr(resistMod, "+"); } }

	public override void Deactivate()
	{
		base.Deactivate();
		if (parentEntity != null)
		{
			// Removes the mod once per element that still has a window, then clears the counts, so
			// coroutines still running find no key at their end and change nothing.
			foreach (ElementType element in activeCountDict.Keys)
			{
				parentEntity.health.elemModDict[element].Modify(resistMod, false);
			}
		}
		activeCountDict.Clear();
	}

	public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
	{
		// Non-damaging hits and elements with no modifier entry are skipped, which keeps the
		// dictionary lookups in the coroutine from failing.
		if (parentEntity == null || givenAtkInfo == null || givenAtkInfo.damage <= 0 || !parentEntity.health.elemModDict.ContainsKey(givenAtkInfo.elementType))
		{
			return;
		}
		parentEntity.StartCoroutine(StartResistBuff(givenAtkInfo.elementType));
	}

	private IEnumerator StartResistBuff(ElementType givenElement)
	{
		if (!activeCountDict.ContainsKey(givenElement))
		{
			activeCountDict[givenElement] = 0;
		}
		activeCountDict[givenElement]++;
		// Every hit applies the mod again, but only the end of the last window takes it off.
		parentEntity.health.elemModDict[givenElement].Modify(resistMod, true);

		float endTime = UnityEngine.Time.time + duration;
		while (UnityEngine.Time.time < endTime)
		{
			yield return null;
		}

		// The mod comes off when the last running window for the element ends.
		if (activeCountDict.ContainsKey(givenElement) && --activeCountDict[givenElement] <= 0)
		{
			activeCountDict.Remove(givenElement);
			if (parentEntity != null)
			{
				parentEntity.health.elemModDict[givenElement].Modify(resistMod, false);
			}
		}
	}
}

/// <summary>
/// The holder takes 10% less damage of an element for each assigned arcana of that element.
/// </summary>
public class ElementalResistanceWithArcana : Item
{
	public static string staticID = "ElementalResistanceWithArcana";

	private static float resistPerArcana = 0.1f;

	private Dictionary<ElementType, NumVarStatMod> modDict = new Dictionary<ElementType, NumVarStatMod>();

	public ElementalResistanceWithArcana()
	{
		ID = staticID;
		category = Category.Defense;
		foreach (ElementType element in new ElementType[] { ElementType.Fire, ElementType.Air, ElementType.Earth, ElementType.Lightning, ElementType.Water })
		{
			// Each mod starts at 0 and gets its value in CalculateAndApplyMods.
			modDict[element] = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative, false);
		}
	}

	protected override string ExtraInfo { get { return PercentToStr(resistPerArcana, "+"); } }

	public override void Activate() { SetModStatus(true); }
	public override void Deactivate() { SetModStatus(false); }

	private void SetModStatus(bool givenStatus)
	{
		if (!SetParentAsPlayer()) { return; }
		// Removing first keeps repeated activations from subscribing the handler twice; removing a
		// handler that is not subscribed does nothing.
		parentPlayer.assignSkillSlotEventHandlers -= CalculateAndApplyMods;
		if (givenStatus)
		{
			CalculateAndApplyMods();
			parentPlayer.assignSkillSlotEventHandlers += CalculateAndApplyMods;
		}
		else
		{
			ApplyMods(false);
		}
	}

	/// <summary>
	/// The default arguments let it be called directly as well as by the slot-assign event.
	/// </summary>
	private void CalculateAndApplyMods(Player.SkillState givenSkill = null, int givenSlot = 0)
	{
		if (parentPlayer == null) { return; }
		// Old values come off before modValue changes, so the stat never keeps a stale amount.
		ApplyMods(false);
		foreach (KeyValuePair<ElementType, NumVarStatMod> pair in modDict)
		{
			int count = 0;
			foreach (Player.SkillState skill in parentPlayer.assignedSkills)
			{
				if (skill != null && skill.element == pair.Key) { count++; }
			}
			// E.g. two Fire arcana: -0.1 × 2 = -0.2, so 20% less Fire damage.
			pair.Value.modValue = -resistPerArcana * count;
		}
		ApplyMods(true);
	}

	private void ApplyMods(bool givenStatus)
	{
		if (parentPlayer == null) { return; }
		foreach (KeyValuePair<ElementType, NumVarStatMod> pair in modDict)
		{
			if (parentPlayer.health.elemModDict.ContainsKey(pair.Key))
			{
				parentPlayer.health.elemModDict[pair.Key].Modify(pair.Value, givenStatus);
			}
		}
	}
}
