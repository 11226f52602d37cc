/*
 * Ties armor to the platinum balance and heals the player on platinum deposits. It works only when
 * the parent is a player. Activation computes the mod and subscribes to the wallet's pre-deposit
 * and withdraw events, each of which recomputes armor. Deactivation unsubscribes and removes the
 * mod.
 */
using UnityEngine;
using System;

public class ArmorUpWithPlatCount : Item
{
	public ArmorUpWithPlatCount()
	{
		ID = staticID;
		category = Category.Defense;
		armorMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(armorMod, "+");}}

	public static string staticID = "ArmorUpWithPlatCount";

	private NumVarStatMod armorMod;
	/// <summary>
	/// The base works out to 0.0201, so with 50 platinum the mod is 0.0201 + 50 * 0.0001 = 0.0251.
	/// </summary>
	private float armorIncBase = 0.021f - 0.0009f;
	private float armorIncPerPlat = 0.0001f;

	/// <summary>
	/// A player counts as alive only if one is set, its state name does not contain Dead, and its
	/// health is above zero.
	/// </summary>
	private bool PlayerIsAlive {get{return parentPlayer != null && !parentPlayer.fsm.currentStateName.Contains("Dead") && parentPlayer.health.CurrentHealthValue > 0;}}

	public override void Activate()
	{
		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		SetEventHandlers(false);
	}

	private void CalculateStatValue()
	{
		armorMod.modValue = armorIncBase + Player.platWallet.balance * armorIncPerPlat;
		parentEntity.health.armorStat.Modify(armorMod, true);
	}

	private void SetEventHandlers(bool givenStatus)
	{
		if(!SetParentAsPlayer()){return;}
		Player.platWallet.preDepositEventHandlers -= OnPlatDeposit;
		Player.platWallet.withdrawEventHandlers -= OnPlatWithdraw;
		if(givenStatus)
		{
			CalculateStatValue();
			Player.platWallet.preDepositEventHandlers += OnPlatDeposit;
			Player.platWallet.withdrawEventHandlers += OnPlatWithdraw;
		}
		else
		{
			parentEntity.health.armorStat.Modify(armorMod, false);
		}
	}

	/// <summary>
	/// Runs through the pre-deposit handler with the amount by reference. It recomputes armor, and
	/// a living player receiving a positive amount is healed by that amount and gets the health
	/// powerup effect spawned on them.
	/// </summary>
	private void OnPlatDeposit(ref int givenAmount)
	{
		CalculateStatValue();
		if(PlayerIsAlive && givenAmount > 0)
		{
			parentPlayer.health.RestoreHealth(givenAmount, true, true, false, true);
			Globals.ChaosInst<Transform>(HealthPowerup.EffectPrefab, parentPlayer.transform, parentPlayer.transform.position);
		}
	}

	private void OnPlatWithdraw(int givenAmount)
	{
		CalculateStatValue();
	}
}
