/*
 * Keeps at most one effect per ID for an entity and ticks them each frame. Update runs every
 * effect's Update, drops those that report they have ended and announces the change to the entity.
 * Adding an ID that is already present upgrades and refreshes the existing effect instead of
 * replacing it, and some elements cancel opposing effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoTManager
{
	public Dictionary<string, DoTEffect> dotDict;

	private List<string> dotIDList;

	private Entity entity;

	public int ActiveDotCount => dotDict.Values.Count;

	public DoTManager(Entity newEntity)
	{
		dotDict = new Dictionary<string, DoTEffect>();
		dotIDList = new List<string>();
		entity = newEntity;
	}

	public void Update()
	{
		if (dotDict.Count == 0)
		{
			return;
		}
		// The keys are copied first so that entries can be removed inside the loop. Null entries
		// count as inactive and are removed as well.
		dotIDList.AddRange(dotDict.Keys);
		for (int i = dotIDList.Count - 1; i >= 0; i--)
		{
			if (!DotIsActive(dotIDList[i]))
			{
				AnnounceStatusEvent(dotDict[dotIDList[i]], givenStatus: false);
				dotDict.Remove(dotIDList[i]);
			}
		}
		dotIDList.Clear();
	}

	public bool HasDot(string dotID)
	{
		if (dotDict.ContainsKey(dotID))
		{
			return dotDict[dotID] != null;
		}
		return false;
	}

	public bool DotIsActive(string givenID)
	{
		if (HasDot(givenID))
		{
			return !dotDict[givenID].Update();
		}
		return false;
	}

	public void AddDot(DoTEffect newDot)
	{
		if (HasDot(newDot.ID))
		{
			// The incoming dot is never initialized or stored; it only supplies its level, hit
			// count and interval, and a lower-level duplicate is ignored. A skill dot still has
			// hitCount and damageInterval at 0 from its constructor, so Refresh falls back to the
			// existing effect's values.
			if (dotDict[newDot.ID].skillLevel <= newDot.skillLevel)
			{
				dotDict[newDot.ID].skillLevel = newDot.skillLevel;
				dotDict[newDot.ID].InitDotVars();
				dotDict[newDot.ID].Refresh(newDot.hitCount, newDot.damageInterval);
				AnnounceStatusEvent(newDot, givenStatus: true);
			}
			return;
		}
		dotDict[newDot.ID] = newDot;
		newDot.Init();
		AnnounceStatusEvent(newDot, givenStatus: true);
	}

	public void RemoveDot(string givenID)
	{
		if (HasDot(givenID))
		{
			// Only stops the stopwatch. The entry leaves the dictionary when its Update next
			// reports that it has ended.
			dotDict[givenID].Stop();
		}
	}

	public void ApplyStopElement(ElementType givenElement)
	{
		switch (givenElement)
		{
		case ElementType.Fire:
			// Fire clears slow, Air clears poison, Earth clears shock and Water clears burn.
			// Lightning thaws a frozen entity, and Chaos does all of these.
			RemoveDot(SlowDotEffect.slowStatusStr);
			break;
		case ElementType.Air:
			RemoveDot(PoisonDotEffect.poisonStatusStr);
			break;
		case ElementType.Earth:
			RemoveDot(ShockDotEffect.shockStatusStr);
			break;
		case ElementType.Lightning:
			if ((bool)entity && entity.fsm != null && entity.fsm.currentStateName == "Frozen")
			{
				entity.fsm.QueueChangeState(entity.fsm.defaultStateName);
			}
			break;
		case ElementType.Water:
			RemoveDot(BurnDoTEffect.burnStatusStr);
			break;
		case ElementType.Chaos:
			RemoveDot(BurnDoTEffect.burnStatusStr);
			RemoveDot(SlowDotEffect.slowStatusStr);
			RemoveDot(PoisonDotEffect.poisonStatusStr);
			RemoveDot(ShockDotEffect.shockStatusStr);
			if ((bool)entity && entity.fsm != null && entity.fsm.currentStateName == "Frozen")
			{
				entity.fsm.QueueChangeState(entity.fsm.defaultStateName);
			}
			break;
		}
	}

	public void RemoveAll(bool keepBuffs = true)
	{
		List<DoTEffect> list = new List<DoTEffect>();
		foreach (DoTEffect value in dotDict.Values)
		{
			if (value == null || (keepBuffs && value.isBuff))
			{
				continue;
			}
			list.Add(value);
		}
		for (int i = 0; i < list.Count; i++)
		{
			list[i].CleanUp();
			RemoveDot(list[i].ID);
		}
	}

	public void AnnounceStatusEvent(DoTEffect givenDot, bool givenStatus)
	{
		// Buffs are never announced.
		if ((bool)entity && givenDot != null && !givenDot.isBuff)
		{
			entity.AnnounceStatusEffectEvent(givenDot.dotElement, givenStatus);
		}
	}
}
