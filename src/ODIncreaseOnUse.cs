/*
 * Raises the overdrive damage of the player's ultimate skill by 1% each time an ultimate is used
 * in a game scene, up to 50%. The total is stored per player in a static dictionary that lasts the
 * run and is cleared on run reset. The mod is attached to the odDmgStr stat of the most recently
 * used ultimate.
 */
using UnityEngine;
using System.Collections.Generic;

public class ODIncreaseOnUse : Item{
	public static string staticID = "ODIncreaseOnUse";
	
	/// <summary>
	/// Maps player ID to bonus. It is shared by all instances, so progress survives the item being
	/// rebuilt within a run.
	/// </summary>
	private static Dictionary<int, float> idDamageDict = new Dictionary<int, float>();
	
	private NumVarStatMod damageMod;
	
	private Player.SkillState signatureSkill;
	
	private int parentID = -1;
	
	private float DamageModValue{
		get{
			return idDamageDict.ContainsKey(parentID) ? idDamageDict[parentID] : 0;
		}
		set{
			idDamageDict[parentID] = value;
			damageMod.modValue = value;
		}
	}
	protected override string ExtraInfo{
		get{
			return PercentToStr(DamageModValue, "+");
		}
	}
	
	public ODIncreaseOnUse(){
		ID = staticID;
		category = Category.Offense;
		
		RunData.runResetEventHandlers -= OnRunReset;
		RunData.runResetEventHandlers += OnRunReset;
		
		damageMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative);
	}
	
	private static void OnRunReset(){
		idDamageDict.Clear();
	}
	
	public override void Activate(){
		SetModStatus(true);
	}
	public override void Deactivate(){
		SetModStatus(false);
	}
	
	private void SetModStatus(bool givenStatus){
		if(!SetParentAsPlayer()){
			return;
		}
		
		parentID = parentPlayer.playerID;
		ApplyDamageMod(givenStatus);
		
		parentPlayer.skillEnterEventHandlers -= OnSkillUse;
		if(givenStatus){
			parentPlayer.skillEnterEventHandlers += OnSkillUse;
		}
	}
	
	private void OnSkillUse(Player.SkillState givenSkill){
		if(givenSkill != null && givenSkill.isUltimate && Globals.InGameScene()){
			// For example, 0.49 becomes 0.5, and later uses stay at 0.5. Reaching the cap takes 50
			// uses from zero.
			ApplyDamageMod(true, givenSkill, 0.01f);
		}
	}
	
	private void ApplyDamageMod(bool givenStatus, Player.SkillState givenSkill = null, float givenValue = 0){
		// Removing from the previously tracked skill by mod ID keeps the mod on one skill at a
		// time.
		if(signatureSkill != null){
			signatureSkill.skillData.RemoveMod(StatData.odDmgStr, damageMod.ID);
		}
		
		// Calls without a skill, such as the ones from SetModStatus, only do the removal above.
		// The stored total is left unchanged.
		if(givenSkill == null){
			return;
		}
		signatureSkill = givenSkill;
		
		if(givenStatus){
			DamageModValue = Mathf.Min(DamageModValue + givenValue, 0.5f);
			signatureSkill.skillData.AddMod(StatData.odDmgStr, damageMod);
		}
	}
}
