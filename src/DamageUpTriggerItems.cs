/*
 * Damage relics tied to an event or a hit. TimedBuff.Run is a coroutine that turns a buff on,
 * waits while a ChaosQuickStopwatch window runs and turns the buff off; DamageUpWhenHurt and
 * DamageUpWithDash start it on the holder and pass a callback that puts their multiplicative
 * damage mod on or off the holder's skill stat data. DamageUpWithCC, DamageUpVsBoss and
 * DoubleAttackChance change the AttackInfo damage of a hit as it lands. The other relics in the
 * file cut a cooldown on a dash cancel, switch hurt immunity around a dash, or set off an
 * elemental burst when a status effect lands on the holder.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a buff for as long as its window (a stopwatch) runs: on at the start, off when the window
/// ends. A trigger during the buff only restarts the window.
/// </summary>
public static class TimedBuff
{
	public static IEnumerator Run(ChaosQuickStopwatch givenWindow, System.Action<bool> setBuffStatus)
	{
		// A second trigger ends its own coroutine here, so the buff is switched on once; the first
		// coroutine is still looping and makes the single switch-off.
		if (givenWindow.IsRunning)
		{
			givenWindow.IsRunning = true;
			yield break;
		}

		givenWindow.IsRunning = true;
		setBuffStatus(true);

		// Polled once per frame; the loop ends only when the window reports it is no longer
		// running.
		while (givenWindow.IsRunning)
		{
			yield return null;
		}

		setBuffStatus(false);
	}
}

/// <summary>
/// After the holder is hurt, their damage is 20% higher for 3 seconds (as DefenseUpOnTakeDamage).
/// </summary>
public class DamageUpWhenHurt : OnTakeDamageItem
{
	public static string staticID = "DamageUpWhenHurt";

	private NumVarStatMod damageMod;
	/// <summary>
	/// One stopwatch per relic instance, shared by every trigger, which is what lets TimedBuff tell
	/// a fresh trigger from one inside the 3-second window.
	/// </summary>
	private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(3.0f);

	public DamageUpWhenHurt()
	{
		ID = staticID;
		category = Category.Offense;
		activateOnActual = true;
		damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo { get { return PercentToStr(damageMod, "+"); } }

	public override void Activate()
	{
		base.Activate();
		UpdateItemBar(ItemStatusBar.ItemState.Ready);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		// The mod is taken off here directly, because a running coroutine may not have reached its
		// own switch-off yet.
		ApplyMod(false);
		RemoveFromItemBar();
	}

	public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
	{
		// Only hits that do damage start the buff, so a hit brought down to 0 damage does not.
		if (parentEntity != null && givenAtkInfo != null && givenAtkInfo.damage > 0)
		{
			// The coroutine runs on the hurt holder, not on the relic.
			parentEntity.StartCoroutine(TimedBuff.Run(durationStopwatch, SetBuffStatus));
		}
	}

	private void SetBuffStatus(bool givenStatus)
	{
		// The item bar shows Active while the buff runs and Ready once it ends.
		UpdateItemBar(givenStatus ? ItemStatusBar.ItemState.Active : ItemStatusBar.ItemState.Ready);
		ApplyMod(givenStatus);
	}

	private void ApplyMod(bool givenStatus)
	{
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
	}
}

/// <summary>
/// After each dash, the holder's damage is 20% higher for 2 seconds.
/// </summary>
public class DamageUpWithDash : OnDashUseItem
{
	public static string staticID = "DamageUpWithDash";

	private NumVarStatMod damageMod;
	private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(2.0f);

	public DamageUpWithDash()
	{
		ID = staticID;
		category = Category.Offense;
		damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo { get { return PercentToStr(damageMod, "+"); } }

	public override void Deactivate()
	{
		base.Deactivate();
		ApplyMod(false);
	}

	public override void OnDashUse(Player.BaseDashState givenDash)
	{
		if (parentPlayer != null)
		{
			// ApplyMod itself is the callback, so this relic has no item bar state to update.
			parentPlayer.StartCoroutine(TimedBuff.Run(durationStopwatch, ApplyMod));
		}
	}

	private void ApplyMod(bool givenStatus)
	{
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
	}
}

/// <summary>
/// The holder's hits deal 20% more damage to targets under any crowd-control condition.
/// </summary>
public class DamageUpWithCC : OnCCItem
{
	public static string staticID = "DamageUpWithCC";

	private static float dmgMultiplier = 0.2f;

	public DamageUpWithCC()
	{
		ID = staticID;
		category = Category.Offense;
	}

	protected override string ExtraInfo { get { return PercentToStr(dmgMultiplier, "+"); } }

	public override void SetCCEventList()
	{
		ccEventList.Add(BurnCheck);
		ccEventList.Add(SlowCheck);
		ccEventList.Add(PoisonCheck);
		ccEventList.Add(ShockCheck);
		ccEventList.Add(FrozenCheck);
		ccEventList.Add(ChaosCheck);
	}

	public override void ApplyEffect(AttackInfo givenInfo, Entity atkEntity, Entity hurtEntity)
	{
		// CeilToInt rounds the bonus up: 7 damage gives 1.4, so 2, for 9 in all; a 1-damage hit
		// still gains 1, and 0 stays 0.
		givenInfo.damage += Mathf.CeilToInt(givenInfo.damage * dmgMultiplier);
	}
}

/// <summary>
/// The holder's hits deal 20% more damage to bosses.
/// </summary>
public class DamageUpVsBoss : OnGlobalTakeDamageItem
{
	public static string staticID = "DamageUpVsBoss";

	private static float dmgMultiplier = 0.2f;

	public DamageUpVsBoss()
	{
		ID = staticID;
		category = Category.Offense;
	}

	protected override string ExtraInfo { get { return PercentToStr(dmgMultiplier, "+"); } }

	public override void OnGlobalTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null, Entity hurtEntity = null)
	{
		// Only hits whose skill category is the holder's count.
		if (givenAtkInfo.skillCategory != parentSkillCategory || !(hurtEntity is Boss)) { return; }
		givenAtkInfo.damage += Mathf.CeilToInt(givenAtkInfo.damage * dmgMultiplier);
	}
}

/// <summary>
/// Hits of the holder's basic arcana have a 15% chance to deal double damage.
/// </summary>
public class DoubleAttackChance : OnGlobalTakeDamageItem
{
	public static string staticID = "DoubleAttackChance";

	private static float doubleChance = 0.15f;

	public DoubleAttackChance()
	{
		ID = staticID;
		category = Category.Offense;
	}

	protected override string ExtraInfo { get { return PercentToStr(doubleChance); } }

	public override void OnGlobalTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null, Entity hurtEntity = null)
	{
		// Status-effect ticks are left out, so only direct hits of a basic arcana can double.
		if (parentPlayer == null || givenAtkInfo.skillCategory != parentSkillCategory || givenAtkInfo.isStatusEffect) { return; }
		Player.SkillState skill = GetAttackSkill(givenAtkInfo);
		if (skill != null && skill.isBasic && Random.value < doubleChance)
		{
			// The doubling acts on the damage as it stands when this handler runs.
			givenAtkInfo.damage *= 2;
		}
	}
}

/// <summary>
/// Cancelling an arcana into a dash halves what is left of that arcana's cooldown.
/// </summary>
public class DashCancelLowersCD : DashCancelItem
{
	public static string staticID = "DashCancelLowersCD";

	private float cdrValue = 0.5f;

	public DashCancelLowersCD()
	{
		ID = staticID;
		category = Category.Misc;
	}

	protected override string ExtraInfo { get { return PercentToStr(cdrValue, "-"); } }

	public override void OnCancelToDash(Player.SkillState dashSkill, Player.SkillState givenSkill)
	{
		if (givenSkill == null || givenSkill.isBasic || givenSkill.cooldownRef == null) { return; }
		// Half of what is left is taken off: 6 seconds left becomes 3. Basic arcana and arcana
		// without a cooldown are skipped.
		givenSkill.cooldownRef.ReduceRemainingTime(givenSkill.cooldownRef.RemainingTime * cdrValue);
	}
}

/// <summary>
/// The holder cannot be hurt while dashing.
/// </summary>
public class DashInvulnerability : Item
{
	public static string staticID = "DashInvulnerability";

	private BoolVarStatMod hurtMod;

	public DashInvulnerability()
	{
		ID = staticID;
		category = Category.Defense;
		hurtMod = new BoolVarStatMod(ID, true);
	}

	public override void Activate() { SetEventHandlers(true); }
	public override void Deactivate() { SetEventHandlers(false); }

	private void SetEventHandlers(bool givenStatus)
	{
		if (!SetParentAsPlayer()) { return; }
		// Handlers are removed before being added, so activating twice does not subscribe twice.
		parentPlayer.skillEnterEventHandlers -= OnSkillEnter;
		parentPlayer.skillExitEventHandlers -= OnSkillExit;
		if (givenStatus)
		{
			parentPlayer.skillEnterEventHandlers += OnSkillEnter;
			parentPlayer.skillExitEventHandlers += OnSkillExit;
		}
		else
		{
			// Immunity is cleared on deactivation, so losing the relic mid-dash does not leave the
			// holder immune.
			parentPlayer.health.ToggleIgnoreHurt(hurtMod, false);
		}
	}

	private void OnSkillEnter(Player.SkillState givenSkill)
	{
		// Only dash skills switch immunity; entering any other skill leaves it as it is.
		if (parentPlayer != null && givenSkill != null && givenSkill.isDash)
		{
			parentPlayer.health.ToggleIgnoreHurt(hurtMod, true);
		}
	}

	private void OnSkillExit(Player.SkillState givenSkill)
	{
		if (parentPlayer != null && givenSkill != null && givenSkill.isDash)
		{
			parentPlayer.health.ToggleIgnoreHurt(hurtMod, false);
		}
	}
}

/// <summary>
/// When a status effect is put on the holder, a burst of its element goes off around them.
/// </summary>
public class BurstOnDotItem : DotEventItem
{
	public static string staticID = "BurstOnDotItem";

	private static float burstScale = 3f;

	public BurstOnDotItem()
	{
		ID = staticID;
		category = Category.Defense;
		activateOnApply = true;
	}

	public override void OnDotApply(ElementType givenElement)
	{
		if (parentPlayer == null) { return; }
		Vector3 pos = parentPlayer.transform.position;
		string cat = parentPlayer.skillCategory;
		// An element with no case below sets off no burst; each burst is made at level 1 with
		// scale 3 in the holder's skill category.
		switch (givenElement)
		{
			case ElementType.Fire:
				FlameBurst.CreateBurst(pos, cat, ID, 1, burstScale);
				break;
			case ElementType.Air:
				WindBurst.CreateBurst(pos, cat, ID, 1, burstScale);
				break;
			case ElementType.Earth:
				EarthBurst.CreateBurst(pos, cat, ID, 1, burstScale);
				break;
			case ElementType.Lightning:
				LightningBurst.CreateBurst(pos, cat, ID, 1, burstScale);
				break;
			case ElementType.Water:
				IceBurst.CreateBurst(pos, cat, ID, 1, burstScale);
				break;
		}
	}
}
