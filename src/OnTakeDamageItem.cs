/*
 * Base for items that react when their parent entity takes damage. Subclass constructors set one
 * or more of the four activate flags. SetHandlers then binds or unbinds the matching virtual
 * handler on the health component's enter, event, actual or pre-shield damage event. Only flagged
 * events are touched, so a flag cleared after Activate leaves its handler bound through
 * Deactivate.
 */
using UnityEngine;

public class OnTakeDamageItem : Item
{
	#region Data
	public bool activateOnEnter;
	public bool activateOnEvent;
	public bool activateOnActual;
	public bool activateOnPreShield;
	#endregion

	#region Constructor
	public OnTakeDamageItem()
	{
	}
	#endregion

	#region Activation Methods
	public override void Activate()
	{
		SetHandlers(true);
	}

	public override void Deactivate()
	{
		SetHandlers(false);
	}

	public virtual void SetHandlers(bool givenStatus)
	{
		// With no parent entity or no health component, both activation and deactivation do
		// nothing.
		if (parentEntity == null || parentEntity.health == null)
		{
			return;
		}

		if (activateOnEnter)
		{
			// Each event is unsubscribed first, so calling Activate twice still binds a single
			// handler.
			parentEntity.health.takeDamageEnterHandlers -= new Health.OnTakeDamageHandler(OnTakeDamageEnter);
			if (givenStatus)
			{
				parentEntity.health.takeDamageEnterHandlers += new Health.OnTakeDamageHandler(OnTakeDamageEnter);
			}
		}

		if (activateOnEvent)
		{
			parentEntity.health.takeDamageEventHandlers -= new Health.OnTakeDamageHandler(OnTakeDamageEvent);
			if (givenStatus)
			{
				parentEntity.health.takeDamageEventHandlers += new Health.OnTakeDamageHandler(OnTakeDamageEvent);
			}
		}

		if (activateOnActual)
		{
			parentEntity.health.takeDamageActualHandlers -= new Health.OnTakeDamageHandler(OnTakeDamageActual);
			if (givenStatus)
			{
				parentEntity.health.takeDamageActualHandlers += new Health.OnTakeDamageHandler(OnTakeDamageActual);
			}
		}

		if (activateOnPreShield)
		{
			parentEntity.health.preShieldEventHandlers -= new Health.OnTakeDamageHandler(OnPreShieldEvent);
			if (givenStatus)
			{
				parentEntity.health.preShieldEventHandlers += new Health.OnTakeDamageHandler(OnPreShieldEvent);
			}
		}
	}
	#endregion

	#region Proc Methods
	/// <summary>
	/// The handlers are empty by default, and each one is called only if its flag was set when the
	/// handlers were bound.
	/// </summary>
	public virtual void OnTakeDamageEnter(AttackInfo givenAtkInfo, Entity givenEnt)
	{
	}

	public virtual void OnTakeDamageEvent(AttackInfo givenAtkInfo, Entity givenEnt)
	{
	}

	public virtual void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
	{
	}

	public virtual void OnPreShieldEvent(AttackInfo givenAtkInfo, Entity givenEnt)
	{
	}
	#endregion
}
