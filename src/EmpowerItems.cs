/*
 * Four relics built around the empowered state of the holder's arcana. The first three each grant
 * empowerment through their own BoolVarStatMod, made from the relic's ID, and pass it to
 * SetEmpowered when switching a skill on or off. They differ in when they do it: at full health,
 * always for basic arcana, or from each stage load until the arcana is next used. The fourth
 * grants nothing and only raises the damage of hits from arcana that are already empowered. Each
 * relic that listens to events removes its handler before adding it, so a repeated Activate never
 * subscribes twice.
 */
using UnityEngine;

/// <summary>
/// Empowers every assigned arcana while the holder is at full health (as DamageUpAtMaxHealth).
/// </summary>
public class EmpowerAllArcanaAtMaxHealth : ModWithHP
{
	public static string staticID = "EmpowerAllArcanaAtMaxHealth";

	private BoolVarStatMod empowerMod;

	public EmpowerAllArcanaAtMaxHealth()
	{
		ID = staticID;
		category = Category.Offense;
		comparisonType = IntComparisonType.GreaterThanEquals;
		HPThreshold = 1;
		empowerMod = new BoolVarStatMod(ID, true, 40);
	}

	protected override string ExtraInfo { get { return string.Empty; } }

	public override void Activate()
	{
		if (SetParentAsPlayer())
		{
			// The handler is removed before it is added, so calling Activate again keeps one
			// subscription.
			parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;
			parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
		}
		// The item bar shows the relic as disabled until ActivatePowerup marks it active.
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		base.Activate();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		if (parentPlayer != null)
		{
			parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;
		}
		RemoveFromItemBar();
	}

	public override void ActivatePowerup()
	{
		base.ActivatePowerup();
		UpdateItemBar(ItemStatusBar.ItemState.Active);
		SetEmpowerStatus(true);
	}

	public override void DeactivatePowerup()
	{
		base.DeactivatePowerup();
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		SetEmpowerStatus(false);
	}

	/// <summary>
	/// While the powerup is on, this covers arcana assigned after SetEmpowerStatus has already run
	/// over the assigned skills.
	/// </summary>
	private void OnSkillAssign(Player.SkillState givenSkill, int givenSlot)
	{
		// A newly assigned arcana joins in while the powerup is on.
		if (activated && givenSkill != null)
		{
			givenSkill.SetEmpowered(true, empowerMod);
		}
	}

	private void SetEmpowerStatus(bool givenStatus)
	{
		if (parentPlayer == null) { return; }
		// Basic arcana are skipped, so this relic never empowers or un-empowers them through this
		// loop.
		foreach (Player.SkillState skill in parentPlayer.assignedSkills)
		{
			if (skill != null && !skill.isBasic)
			{
				skill.SetEmpowered(givenStatus, empowerMod);
			}
		}
	}
}

/// <summary>
/// Keeps the holder's basic arcana empowered.
/// </summary>
public class EmpowerBasicItem : Item
{
	public static string staticID = "EmpowerBasicItem";

	private BoolVarStatMod empowerMod;

	public EmpowerBasicItem()
	{
		ID = staticID;
		category = Category.Offense;
		empowerMod = new BoolVarStatMod(ID, true, 40);
	}

	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus)
	{
		if (!SetParentAsPlayer()) { return; }
		// The handler is always removed and is added back only when enabling, so Deactivate leaves
		// no subscription behind.
		parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;
		if (givenStatus)
		{
			parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
		}
		// This walks skillStates and empowers every basic arcana found there; OnSkillAssign then
		// covers basic arcana assigned later.
		foreach (Player.SkillState skill in parentPlayer.skillStates)
		{
			if (skill != null && skill.isBasic)
			{
				skill.SetEmpowered(givenStatus, empowerMod);
			}
		}
	}

	private void OnSkillAssign(Player.SkillState givenSkill, int givenSlot)
	{
		if (givenSkill != null && givenSkill.isBasic)
		{
			givenSkill.SetEmpowered(true, empowerMod);
		}
	}
}

/// <summary>
/// At every stage load, empowers each assigned arcana until it is next used.
/// </summary>
public class EmpowerArcanaOnStageLoad : Item
{
	public static string staticID = "EmpowerArcanaOnStageLoad";

	private BoolVarStatMod empowerMod;

	public EmpowerArcanaOnStageLoad()
	{
		ID = staticID;
		category = Category.Offense;
		empowerMod = new BoolVarStatMod(ID, true, 40);
	}

	public override void Activate()
	{
		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus)
	{
		if (!SetParentAsPlayer()) { return; }
		// Both handlers are dropped first, so enabling twice leaves one subscription each.
		GameController.loadingScreen.loadCompleteEventHandlers -= OnLevelLoaded;
		parentPlayer.skillExitEventHandlers -= OnSkillExit;
		if (givenStatus)
		{
			GameController.loadingScreen.loadCompleteEventHandlers += OnLevelLoaded;
			parentPlayer.skillExitEventHandlers += OnSkillExit;
		}
		else
		{
			// On removal, this relic's mod is cleared from every assigned skill, including any
			// still empowered since the last stage load.
			foreach (Player.SkillState skill in parentPlayer.assignedSkills)
			{
				if (skill != null) { skill.SetEmpowered(false, empowerMod); }
			}
		}
	}

	private void OnLevelLoaded()
	{
		// Loads that do not end in a game scene grant nothing.
		if (parentPlayer == null || !Globals.InGameScene()) { return; }
		foreach (Player.SkillState skill in parentPlayer.assignedSkills)
		{
			if (skill != null && !skill.isBasic) { skill.SetEmpowered(true, empowerMod); }
		}
	}

	/// <summary>
	/// Using an arcana ends this relic's empowerment on it until the next stage load.
	/// </summary>
	private void OnSkillExit(Player.SkillState givenSkill)
	{
		if (givenSkill != null)
		{
			givenSkill.SetEmpowered(false, empowerMod);
		}
	}
}

/// <summary>
/// Hits of the holder's empowered arcana deal 25% more damage.
/// </summary>
public class EmpoweredDamageUp : OnGlobalTakeDamageItem
{
	public static string staticID = "EmpoweredDamageUp";

	private static float dmgMultiplier = 0.25f;

	public EmpoweredDamageUp()
	{
		ID = staticID;
		category = Category.Offense;
	}

	protected override string ExtraInfo { get { return PercentToStr(dmgMultiplier, "+"); } }

	public override void OnGlobalTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null, Entity hurtEntity = null)
	{
		// Only direct hits of the holder's own skill category count, not status-effect ticks.
		if (parentPlayer == null || givenAtkInfo.skillCategory != parentSkillCategory || givenAtkInfo.isStatusEffect) { return; }
		Player.SkillState skill = GetAttackSkill(givenAtkInfo);
		if (skill != null && skill.IsEmpowered)
		{
			// The bonus is rounded up: a 10-damage hit gets ceil(2.5) = 3 extra for 13, and a
			// 1-damage hit gets ceil(0.25) = 1 extra for 2.
			givenAtkInfo.damage += Mathf.CeilToInt(givenAtkInfo.damage * dmgMultiplier);
		}
	}
}
