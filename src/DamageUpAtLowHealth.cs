/*
 * Headgear relic adding 0.15 damage while the player's health percentage passes a comparison
 * against a threshold. Activation attaches the damage mod at value 0 and subscribes
 * CheckActivatePowerup to health changes. Each change flips the powerup only when the threshold
 * result differs from the activated flag. ActivatePowerup and DeactivatePowerup just rewrite the
 * mod value and the item bar state. The comparison fields and powerup methods are protected or
 * virtual, so subclasses can reconfigure them.
 */
using UnityEngine;

public class DamageUpAtLowHealth : HeadgearItem {
	public static string staticID = "DamageUpAtLowHealth";

	private static GameObject _prefab;

	private static float damageIncrease = 0.15f;
	
	protected NumVarStatMod statMod;
	protected bool activated;
	
	protected IntComparisonType comparisonType;
	/// <summary>
	/// The constructor overwrites this default with the status bar's blink threshold.
	/// </summary>
	protected float HPThreshold = 0.1f;
	
	public DamageUpAtLowHealth () {
		ID = staticID;
		category = Category.Offense;
		headgearPrefab = Prefab;
		comparisonType = IntComparisonType.LessThanEquals;
		HPThreshold = PlayerStatusBar.healthBlinkThreshold;
		statMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative);
	}
	
	public static GameObject Prefab {
		get {
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Headgear/BerserkersHelm.prefab");
			}
			return _prefab;
		}
	}
	
	protected override string ExtraInfo {
		get {
			return PercentToStr(damageIncrease, "+");
		}
	}
	
	public override void Activate () {
		base.Activate();
		
		if (!SetParentAsPlayer()) {
			return;
		}

		// Checking before subscribing sets the initial activated state from current health.
		CheckActivatePowerup();
		
		// Removing first keeps repeated activation from subscribing twice.
		parentPlayer.health.healthStat.statChangedEventHandlers -= CheckActivatePowerup;
		parentPlayer.health.healthStat.statChangedEventHandlers += CheckActivatePowerup;

		UpdateItemBar(ItemStatusBar.ItemState.Disabled);

		SetModStatus(true);
	}
	public override void Deactivate () {
		base.Deactivate();
		
		if (!SetParentAsPlayer()) {
			return;
		}
		
		// Sets the mod value to 0 and activated to false before the mod itself is detached below.
		DeactivatePowerup();
		
		parentPlayer.health.healthStat.statChangedEventHandlers -= CheckActivatePowerup;
		
		SetModStatus(false);
		
		RemoveFromItemBar();
	}
	
	public virtual void CheckActivatePowerup () {
		if (parentPlayer == null || parentPlayer.health == null) {
			return;
		}
		
		if (activated) {
			if (!CheckHPThreshold()) {
				DeactivatePowerup();
			}
		}
		else if (CheckHPThreshold()) {
			ActivatePowerup();
		}
	}
	
	public virtual void ActivatePowerup () {
		activated = true;
		
		UpdateMod(true);
		
		UpdateItemBar(ItemStatusBar.ItemState.Active);
	}
	
	public virtual void DeactivatePowerup () {
		activated = false;
		
		UpdateMod(false);
		
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
	}
	
	/// <summary>
	/// Comparison types not listed return false. Example with LessThanEquals and a threshold of
	/// 0.25: a health percentage of 0.2 returns true, and 0.3 returns false.
	/// </summary>
	public virtual bool CheckHPThreshold () {
		switch (comparisonType) {
			case IntComparisonType.Equals: return parentPlayer.health.HealthPercentage == HPThreshold;
			case IntComparisonType.NotEquals: return parentPlayer.health.HealthPercentage != HPThreshold;
			case IntComparisonType.LessThan: return parentPlayer.health.HealthPercentage < HPThreshold;
			case IntComparisonType.LessThanEquals: return parentPlayer.health.HealthPercentage <= HPThreshold;
			case IntComparisonType.GreaterThan: return parentPlayer.health.HealthPercentage > HPThreshold;
			case IntComparisonType.GreaterThanEquals: return parentPlayer.health.HealthPercentage >= HPThreshold;
			default: return false;
		}
	}

	private void SetModStatus (bool givenStatus) {
		StatManager.ModifyAllStatData(statMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
	}
	
	private void UpdateMod (bool givenStatus) {
		statMod.modValue = givenStatus ? damageIncrease : 0;
	}
}
