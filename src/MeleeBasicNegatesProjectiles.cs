/*
 * Lets basic melee attacks negate projectiles. ModifySkills applies a filter for skills that are
 * both basic and melee and calls ApplyEventHandler. That handler keeps one subscription to the
 * player's skill-execution event. On each execution, the current attack object's negate script is
 * turned on and given this item's skill category.
 */
using UnityEngine;

public class MeleeBasicNegatesProjectiles : Item{
	public static string staticID = "MeleeBasicNegatesProjectiles";
	
	private Player.MeleeAttackState currentMA;
	
	public MeleeBasicNegatesProjectiles(){
		ID = staticID;
		category = Category.Misc;
	}
	
	public override void Activate(){
		SetModStatus(true);
	}
	public override void Deactivate(){
		SetModStatus(false);
	}
	
	private void SetModStatus(bool givenStatus){
		if(SetParentAsPlayer()){
			Player.ModifySkills(parentPlayer, IsBasicAndMelee, ApplyEventHandler, givenStatus);
		}
	}
	
	private bool IsBasicAndMelee(Player.SkillState givenSkill){
		return givenSkill != null && givenSkill.isBasic && givenSkill.isMeleeSkill;
	}
	
	private void ApplyEventHandler(Player.SkillState givenSkill, bool givenStatus){
		// Removing first means repeated calls for several matching skills still leave a single
		// handler.
		parentPlayer.skillExecEventHandlers -= OnMeleeBasicExec;
		if(givenStatus){
			parentPlayer.skillExecEventHandlers += OnMeleeBasicExec;
		}
	}
	
	private void OnMeleeBasicExec(Player.SkillState givenSkill){
		// Every executed skill reaches this handler. Only a MeleeAttackState whose current attack
		// object has a negate script is changed.
		currentMA = givenSkill as Player.MeleeAttackState;
		if(currentMA == null || currentMA.currentAttackObject == null || currentMA.currentAttackObject.negateScript == null){
			return;
		}
		currentMA.currentAttackObject.negateScript.enabled = true;
		currentMA.currentAttackObject.negateScript.skillCategory = parentSkillCategory;
	}
}
