/*
 * Cursed item that gives 0.12 additive armor while active and takes gold each time the owner is
 * hit. OnTakeDamageActual withdraws up to costPerHit gold per qualifying hit.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ArmorUpLoseGoldOnHit : OnTakeDamageItem
{
	public ArmorUpLoseGoldOnHit()
	{
		ID = staticID;
		category = Category.Defense;
		isCursed = true;
		activateOnActual = true;
		armorMod = new NumVarStatMod(ID, 0.12f, 10, VarStatModType.Additive);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(armorMod, "+");}}

	public static string staticID = "ArmorUpLoseGoldOnHit";

	private NumVarStatMod armorMod;
	private int costPerHit = 5;

	public override void Activate()
	{
		base.Activate();
		ApplyArmorMod(true);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		ApplyArmorMod(false);
	}

	private void ApplyArmorMod(bool givenStatus)
	{
		if(parentEntity != null){parentEntity.health.armorStat.Modify(armorMod, givenStatus);}
	}

	public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
	{
		// No gold is taken in PvP, for null attack info, for zero or negative damage, or for
		// status-effect damage.
		if(GameController.pvpOn || givenAtkInfo == null || givenAtkInfo.damage <= 0 || givenAtkInfo.isStatusEffect){return;}
		// Clamping to the balance means a wallet holding 3 gold is charged 3 instead of 5.
		Player.goldWallet.Withdraw(Mathf.Min(costPerHit, Player.goldWallet.balance));
	}
}
