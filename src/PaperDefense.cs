/*
 * Grows a player's armor with the damage they take. Each damaging hit adds its damage to a
 * per-player total, which is kept in a static dictionary keyed by playerID and capped at 1000. The
 * armor mod is then 0.02 plus total × 0.0001, which reaches at most 0.12. Because the total lives
 * in the static dictionary, it survives deactivation and reactivation and is only cleared by the
 * run-reset event. SetHandlers records the player ID and reapplies the stored total.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaperDefense : OnTakeDamageItem {
	public 				PaperDefense					() 			{
														  ID = staticID;
														  category = Category.Defense;
														  activateOnActual = true;
														  // OnRunReset is static, and unsubscribing first
														  // leaves exactly one registration no matter how many
														  // instances are constructed.
														  RunData.runResetEventHandlers -= OnRunReset;
														  RunData.runResetEventHandlers += OnRunReset;
														  armorMod = new NumVarStatMod(ID, baseArmorValue);
														}
	private static		void				OnRunReset		() 			{ idDamageDict.Clear(); }
	/// <summary>
	/// A player with no entry reads 0, which gives the base armor only.
	/// </summary>
	private				int					DamageValue		{	get { return idDamageDict.ContainsKey(parentID) ? idDamageDict[parentID] : 0; }
																	set {
																		  idDamageDict[parentID] = value;
																		  // For example, a stored total of 350 gives 350 ×
																		  // 0.0001 + 0.02 = 0.055.
																		  armorMod.modValue = (value * 0.0001f) + baseArmorValue;
																		}
																}
	protected override	string				ExtraInfo		{ get { return PercentToStr(armorMod, "+"); } }

	/// <summary>
	/// Ignores zero or negative damage and stops accumulating once the cap is reached.
	/// </summary>
	public override		void				OnTakeDamageActual	(AttackInfo givenAtkInfo, Entity givenEnt) { if (parentPlayer == null || givenAtkInfo == null || givenAtkInfo.damage <= 0 || DamageValue >= maxDamageValue) return; ApplyDefenseMod(givenStatus: true, givenAtkInfo.damage); }
	public override		void				SetHandlers				(bool givenStatus) { base.SetHandlers(givenStatus); SetModStatus(givenStatus); }
			/// <summary>
			/// parentID must be set before ApplyDefenseMod, because DamageValue reads and writes
			/// the dictionary under that key.
			/// </summary>
			private		void				SetModStatus			(bool givenStatus) { if (!SetParentAsPlayer()) return; parentID = parentPlayer.playerID; ApplyDefenseMod(givenStatus); }
			private		void				ApplyDefenseMod			(bool givenStatus, int givenValue = 0) {
																	if (givenStatus)
																	DamageValue = Mathf.Min(DamageValue + givenValue, maxDamageValue);
																	parentPlayer.health.armorStat.Modify(armorMod, givenStatus);
																}

	private				float							baseArmorValue		= 0.02f;
	private				int								maxDamageValue		= 1000;
	private				int								parentID			= -1;

	private				NumVarStatMod					armorMod;

	private	static		Dictionary<int, int>			idDamageDict		= new Dictionary<int, int>();

	public static string staticID = "PaperDefense";
}
