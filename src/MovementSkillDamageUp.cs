/*
 * Adds a multiplicative 15% damage mod to every movement skill the player has, through
 * Player.ModifySkills. It is removed again on deactivate.
 */
using UnityEngine;

public class MovementSkillDamageUp : Item{
	public static string staticID = "MovementSkillDamageUp";
	
	protected NumVarStatMod damageMod;
	
	protected override string ExtraInfo{
		get{
			return PercentToStr(damageMod, "+");
		}
	}
	
	public MovementSkillDamageUp(){
		ID = staticID;
		category = Category.Offense;
		
		damageMod = new NumVarStatMod(ID, 0.15f, 10, VarStatModType.Multiplicative);
	}
	
	public override void Activate(){
		SetModStatus(true);
	}
	public override void Deactivate(){
		SetModStatus(false);
	}
	
	/// <summary>
	/// This is virtual, so subclasses can change how the mod is applied.
	/// </summary>
	public virtual void SetModStatus(bool givenStatus){
		if(SetParentAsPlayer()){
			Player.ModifySkills(damageMod, parentPlayer, "damage", IsMovementSkill, givenStatus);
		}
	}
	
	private bool IsMovementSkill(Player.SkillState givenSkill){
		return givenSkill != null && givenSkill.isMovementSkill;
	}
}
