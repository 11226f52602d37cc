/*
 * Base for items that react when a hit from the owner's skill category lands on an entity that is
 * under crowd control. Activation hooks the global take-damage enter event and lets subclasses
 * fill ccEventList through SetCCEventList. On each matching non-status hit, currentHurtEntity is
 * stored, the checks run until one returns true, and ApplyEffect runs once. The check methods read
 * currentHurtEntity, so they only give meaningful answers while OnGlobalTakeDamage is running.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnCCItem : Item
{
	#region CheckForCCEvent Definitions
	public delegate bool CheckForCCEvent();
	public List<CheckForCCEvent> ccEventList = new List<CheckForCCEvent>();
	#endregion

	/// <summary>
	/// Set just before the checks run, and left pointing at the last qualifying entity afterwards.
	/// </summary>
	public Entity currentHurtEntity;
	public bool checkCleared = false;

	#region Constructors
	public OnCCItem()
	{
	}
	#endregion

	#region Activation Methods
	public override void Activate()
	{
		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		SetEventHandlers(false);
	}

	public virtual void SetEventHandlers(bool givenStatus)
	{
		// Clearing the list and unsubscribing before anything is added means repeated activation
		// neither doubles the handler nor stacks checks.
		ccEventList.Clear();

		Health.globalTakeDamageEnterHandlers -= new Health.GlobalOnTakeDamageHandler(OnGlobalTakeDamage);

		if (givenStatus)
		{
			SetCCEventList();

			Health.globalTakeDamageEnterHandlers += new Health.GlobalOnTakeDamageHandler(OnGlobalTakeDamage);
		}
	}
	#endregion

	public virtual void OnGlobalTakeDamage(AttackInfo givenInfo, Entity atkEntity, Entity hurtEntity)
	{
		// The checks dereference fsm and dotManager, so entities without them are skipped, along
		// with hits from other skill categories and status-effect ticks.
		if (hurtEntity == null || hurtEntity.fsm == null || hurtEntity.dotManager == null || 
			givenInfo.skillCategory != parentSkillCategory || givenInfo.isStatusEffect)
		{
			return;
		}

		currentHurtEntity = hurtEntity;

		checkCleared = false;

		// Checks run from the end of the list and stop at the first true one, so a target that is
		// both burning and slowed still triggers ApplyEffect only once.
		for (int index = ccEventList.Count - 1; index >= 0; index--)
		{
			if (ccEventList[index] != null && ccEventList[index].Invoke())
			{
				checkCleared = true;
				break;
			}
		}

		if (checkCleared)
		{
			ApplyEffect(givenInfo, atkEntity, hurtEntity);
		}
	}

	public virtual void SetCCEventList()
	{
	}

	public virtual void ApplyEffect(AttackInfo givenInfo, Entity atkEntity, Entity hurtEntity)
	{
	}

	#region CCEvents
	public bool BurnCheck()
	{
		return currentHurtEntity.dotManager.HasDot(BurnDoTEffect.burnStatusStr);
	}

	public bool SlowCheck()
	{
		return currentHurtEntity.dotManager.HasDot(SlowDotEffect.slowStatusStr);
	}

	public bool PoisonCheck()
	{
		return currentHurtEntity.dotManager.HasDot(PoisonDotEffect.poisonStatusStr);
	}

	public bool ShockCheck()
	{
		return currentHurtEntity.dotManager.HasDot(ShockDotEffect.shockStatusStr);
	}

	public bool FrozenCheck()
	{
		return currentHurtEntity.fsm.currentStateName.Contains("Frozen");
	}

	public bool ChaosCheck()
	{
		return currentHurtEntity.dotManager.HasDot(ChaosDotEffect.chaosStatusStr);
	}
	#endregion
}
