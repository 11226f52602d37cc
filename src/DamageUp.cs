/// <summary>
/// Raises the damage of all of the holder's skills by 12% (multiplicative).
/// </summary>
public class DamageUp : DamageModItem
{
	public static string staticID = "DamageUp";

	public DamageUp() : base(staticID, 0.12f) { }

	protected override void SetModStatus(bool givenStatus)
	{
		ModifyDamage(givenStatus);
	}
}

/// <summary>
/// Base for the offense relics that hold one multiplicative damage mod (priority 10) for all of
/// the holder's skills.
/// </summary>
public abstract class DamageModItem : Item
{
	protected NumVarStatMod damageMod;

	protected DamageModItem(string givenID, float givenValue)
	{
		ID = givenID;
		category = Category.Offense;
		damageMod = new NumVarStatMod(givenID, givenValue, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo { get { return PercentToStr(damageMod, "+"); } }

	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	protected abstract void SetModStatus(bool givenStatus);

	/// <summary>
	/// Puts the mod on (or takes it off) the stat data of the holder's skills, status effects left out.
	/// </summary>
	protected void ModifyDamage(bool givenStatus)
	{
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
	}
}

/// <summary>
/// Base for relics whose damage bonus is recounted from some quantity: subclasses set
/// damageMod.modValue in CalculateModValue and call ApplyMod(true) when the quantity changes.
/// </summary>
public abstract class DamageUpWithCount : DamageModItem
{
	protected DamageUpWithCount(string givenID) : base(givenID, 0) { }

	protected override void SetModStatus(bool givenStatus)
	{
		if (!SetParentAsPlayer()) { return; }
		SetEventHandlers(givenStatus);
		if (givenStatus)
		{
			CalculateModValue();
		}
		ApplyMod(givenStatus);
	}

	protected abstract void SetEventHandlers(bool givenStatus);

	protected abstract void CalculateModValue();

	/// <summary>
	/// The mod is taken off and put back so the skills' stat data sees the new value.
	/// </summary>
	protected void ApplyMod(bool givenStatus)
	{
		ModifyDamage(false);
		if (givenStatus)
		{
			ModifyDamage(true);
		}
	}

	protected void Recount()
	{
		if (parentPlayer == null) { return; }
		CalculateModValue();
		ApplyMod(true);
	}
}

/// <summary>
/// Base for the damage relics that follow a wallet's balance: recounted on every deposit and
/// withdrawal.
/// </summary>
public abstract class DamageUpWithWallet : DamageUpWithCount
{
	protected DamageUpWithWallet(string givenID) : base(givenID) { }

	protected abstract Wallet CountedWallet { get; }

	protected override void SetEventHandlers(bool givenStatus)
	{
		CountedWallet.depositEventHandlers -= OnBalanceChange;
		CountedWallet.withdrawEventHandlers -= OnBalanceChange;
		if (givenStatus)
		{
			CountedWallet.depositEventHandlers += OnBalanceChange;
			CountedWallet.withdrawEventHandlers += OnBalanceChange;
		}
	}

	private void OnBalanceChange(int givenValue = 0)
	{
		Recount();
	}
}

/// <summary>
/// Damage up with the gold held: 0.04% per gold, up to 20% at 500 gold (the numbers of
/// ArmorUpWithGold).
/// </summary>
public class DamageUpWithGold : DamageUpWithWallet
{
	public static string staticID = "DamageUpWithGold";

	private static float damagePerGold = 0.0004f;
	private static float damageMax = 0.2f;

	public DamageUpWithGold() : base(staticID) { }

	protected override Wallet CountedWallet { get { return Player.goldWallet; } }

	protected override void CalculateModValue()
	{
		damageMod.modValue = UnityEngine.Mathf.Min(damageMax, Player.goldWallet.balance * damagePerGold);
	}
}

/// <summary>
/// Damage up with the platinum held (the numbers of ArmorUpWithPlatCount).
/// </summary>
public class DamageUpWithPlatCount : DamageUpWithWallet
{
	public static string staticID = "DamageUpWithPlatCount";

	private float damageIncBase = 0.021f - 0.0009f;
	private float damageIncPerPlat = 0.0001f;

	public DamageUpWithPlatCount() : base(staticID) { }

	protected override Wallet CountedWallet { get { return Player.platWallet; } }

	protected override void CalculateModValue()
	{
		damageMod.modValue = damageIncBase + Player.platWallet.balance * damageIncPerPlat;
	}
}

/// <summary>
/// Damage up by 1% per relic held (the count of ArmorUpWithInventoryCount).
/// </summary>
public class DamageUpWithInventoryCount : DamageUpWithCount
{
	public static string staticID = "DamageUpWithInventoryCount";

	public DamageUpWithInventoryCount() : base(staticID) { }

	protected override void SetEventHandlers(bool givenStatus)
	{
		parentPlayer.inventory.inventoryChangeEventHandler -= OnInventoryChange;
		if (givenStatus)
		{
			parentPlayer.inventory.inventoryChangeEventHandler += OnInventoryChange;
		}
	}

	private void OnInventoryChange(Item givenItem, bool givenStatus)
	{
		Recount();
	}

	protected override void CalculateModValue()
	{
		int currentCount = 0;
		foreach (Item item in parentPlayer.inventory.itemDict.Values)
		{
			if (item.ID == DamageUpClearInventory.staticID)
			{
				currentCount += (item as DamageUpClearInventory).itemCount;
			}
			else if (item.isGroupItem)
			{
				currentCount += (item as GroupItem).Count;
			}
			else
			{
				currentCount++;
			}
		}
		damageMod.modValue = currentCount * 0.01f;
	}
}

/// <summary>
/// Base for the damage relics that count over the assigned arcana: recounted whenever a skill slot
/// is assigned.
/// </summary>
public abstract class DamageUpWithAssignedSkills : DamageUpWithCount
{
	protected DamageUpWithAssignedSkills(string givenID) : base(givenID) { }

	protected override void SetEventHandlers(bool givenStatus)
	{
		parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;
		if (givenStatus)
		{
			parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
		}
	}

	private void OnSkillAssign(Player.SkillState givenSkill = null, int givenSlot = 0)
	{
		Recount();
	}
}

/// <summary>
/// Damage up by 5% for each assigned arcana that shares its element with another assigned arcana.
/// </summary>
public class DamageUpWithSameElement : DamageUpWithAssignedSkills
{
	public static string staticID = "DamageUpWithSameElement";

	private static float damagePerArcana = 0.05f;

	public DamageUpWithSameElement() : base(staticID) { }

	protected override void CalculateModValue()
	{
		int count = 0;
		Player.SkillState[] skills = parentPlayer.assignedSkills;
		for (int i = 0; i < skills.Length; i++)
		{
			if (skills[i] == null) { continue; }
			for (int j = 0; j < skills.Length; j++)
			{
				if (j != i && skills[j] != null && skills[j].element == skills[i].element)
				{
					count++;
					break;
				}
			}
		}
		damageMod.modValue = count * damagePerArcana;
	}
}

/// <summary>
/// Damage up by 5% for each different element among the assigned arcana.
/// </summary>
public class DamageUpWithDiffElement : DamageUpWithAssignedSkills
{
	public static string staticID = "DamageUpWithDiffElement";

	private static float damagePerElement = 0.05f;

	public DamageUpWithDiffElement() : base(staticID) { }

	protected override void CalculateModValue()
	{
		System.Collections.Generic.HashSet<ElementType> elements = new System.Collections.Generic.HashSet<ElementType>();
		foreach (Player.SkillState skill in parentPlayer.assignedSkills)
		{
			if (skill != null)
			{
				elements.Add(skill.element);
			}
		}
		damageMod.modValue = elements.Count * damagePerElement;
	}
}

/// <summary>
/// Damage up by 1% per enemy killed in the current stage, up to 20%; the count starts over at
/// each stage load.
/// </summary>
public class DamageUpWithKills : DamageUpWithCount
{
	public static string staticID = "DamageUpWithKills";

	private static float damagePerKill = 0.01f;
	private static float damageMax = 0.2f;

	private int killCount;

	public DamageUpWithKills() : base(staticID) { }

	protected override void SetEventHandlers(bool givenStatus)
	{
		parentPlayer.absEnemyKillEventHandlers -= OnKillEvent;
		GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
		if (givenStatus)
		{
			parentPlayer.absEnemyKillEventHandlers += OnKillEvent;
			GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
		}
	}

	private void OnKillEvent(Entity givenEntity, AttackInfo givenInfo)
	{
		Enemy enemy = givenEntity as Enemy;
		// Summoned enemies do not count, as in ModWithKills.
		if (enemy == null || enemy.summoned || enemy.parentSummoner != null) { return; }
		killCount++;
		Recount();
	}

	private void OnLoadComplete()
	{
		killCount = 0;
		Recount();
	}

	protected override void CalculateModValue()
	{
		damageMod.modValue = UnityEngine.Mathf.Min(damageMax, killCount * damagePerKill);
	}
}

/// <summary>
/// Damage up by 10% for every boss fight won without being hurt.
/// </summary>
public class DamageUpWithBossPerfect : DamageUpWithCount
{
	public static string staticID = "DamageUpWithBossPerfect";

	private static float damagePerPerfect = 0.1f;

	private int perfectCount;

	public DamageUpWithBossPerfect() : base(staticID) { }

	protected override void SetEventHandlers(bool givenStatus)
	{
		BossRoomEventHandler.bossPerfectEventHandlers -= OnBossPerfect;
		if (givenStatus)
		{
			BossRoomEventHandler.bossPerfectEventHandlers += OnBossPerfect;
		}
	}

	private void OnBossPerfect()
	{
		perfectCount++;
		Recount();
	}

	protected override void CalculateModValue()
	{
		damageMod.modValue = perfectCount * damagePerPerfect;
	}
}

/// <summary>
/// Damage up for the next stage by 20% of the share of the last stage's map that was revealed
/// (taken as HealWithMapReveal takes it).
/// </summary>
public class DamageUpWithMapReveal : DamageUpWithCount
{
	public static string staticID = "DamageUpWithMapReveal";

	private static float damagePerMapReveal = 0.2f;

	private float mapRevealAmount;

	public DamageUpWithMapReveal() : base(staticID) { }

	protected override void SetEventHandlers(bool givenStatus)
	{
		GameController.levelLoadEventHandlers -= OnLevelLoad;
		GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
		if (givenStatus)
		{
			GameController.levelLoadEventHandlers += OnLevelLoad;
			GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
		}
	}

	private void OnLevelLoad(string loadedLevel, string prevLevelName)
	{
		mapRevealAmount = NextLevelLoader.InTierScene(prevLevelName) ? Minimap.RevealedVal : 0;
	}

	private void OnLoadComplete()
	{
		Recount();
	}

	protected override void CalculateModValue()
	{
		damageMod.modValue = mapRevealAmount * damagePerMapReveal;
	}
}
