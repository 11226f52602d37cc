/// <summary>
/// Cursed relic whose damage mod, which ignores basic and dash skills, becomes +0.25 when a skill's
/// gold cost is paid and -0.25 when it is not. Each qualifying skill entry withdraws 3 gold if
/// empowered and 2 otherwise. Wallet deposit and withdraw events keep the item bar and the disabled
/// flag in step with whether the balance exceeds 1.
/// </summary>
public class DamageUpSkillsCostGold : Item {
	public static string staticID = "DamageUpSkillsCostGold";

	private static float dmgMultiplier = 0.25f;

	private NumVarStatMod damageMod;
	
	private bool disabled = true;
	
	public DamageUpSkillsCostGold () {
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		
		damageMod = new NumVarStatMod(ID, dmgMultiplier, 10, VarStatModType.Multiplicative);
	}
	
	private bool CanPayForSkillBuff {
		get {
			return Player.goldWallet.balance > 1;
		}
	}
	
	protected override string ExtraInfo {
		get {
			return PercentToStr(damageMod, CanPayForSkillBuff ? "+" : "-");
		}
	}

	public override void Activate () {
		SetModStatus(true);
	}
	public override void Deactivate () {
		SetModStatus(false);
	}
	
	private void SetModStatus (bool givenStatus) {
		// Unsubscribed before the player check so the static wallet events drop this handler even
		// when no player parent is found.
		Player.goldWallet.withdrawEventHandlers -= OnGoldChange;
		Player.goldWallet.depositEventHandlers -= OnGoldChange;
		
		if (!SetParentAsPlayer()) {
			return;
		}

		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreBasicDashAndStatusCond, givenStatus);		
		
		parentPlayer.skillEnterEventHandlers -= OnSkillEnter;
		
		if (givenStatus) {
			parentPlayer.skillEnterEventHandlers += OnSkillEnter;
			
			Player.goldWallet.withdrawEventHandlers += OnGoldChange;
			Player.goldWallet.depositEventHandlers += OnGoldChange;

			if (CanPayForSkillBuff) {
				UpdateItemBar(ItemStatusBar.ItemState.Active);
				
				disabled = false;
			}
			else {
				UpdateItemBar(ItemStatusBar.ItemState.Disabled);
				
				disabled = true;
			}
		}
		else {
			RemoveFromItemBar();
		}
	}
	
	private void OnSkillEnter (Player.SkillState givenSkill) {
		if (givenSkill.isDash || givenSkill.isBasic) {
			return;
		}

		// The mod object stays attached and only its value changes; for example, a failed
		// withdrawal leaves damage at -0.25 until the next paid skill.
		damageMod.modValue = Player.goldWallet.WithdrawIfAny(givenSkill.IsEmpowered ? 3 : 2) ? dmgMultiplier : -dmgMultiplier;
	}

	private void OnGoldChange (int amount) {
		if (disabled) {
			if (CanPayForSkillBuff) {
				UpdateItemBar(ItemStatusBar.ItemState.Active);
				
				disabled = false;
			}
		}
		else {
			if (!CanPayForSkillBuff) {
				UpdateItemBar(ItemStatusBar.ItemState.Disabled);
				
				disabled = true;
			}
		}
	}
}
