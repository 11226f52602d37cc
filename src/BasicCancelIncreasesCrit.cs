/*
 * When the player cancels from a basic attack into another skill, OnCancelFromBasic starts a
 * coroutine that gives that skill a 0.2 additive crit chance mod. The mod lasts while the state
 * machine stays in that skill.
 */
using System.Collections;

public class BasicCancelIncreasesCrit : BasicCancelItem
{
	public BasicCancelIncreasesCrit()
	{
		ID = staticID;
		category = Category.Offense;
		cancelToBasic = false;
		critMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Additive);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(critMod, "+");}}
	
	public static string staticID = "BasicCancelIncreasesCrit";

	private NumVarStatMod critMod;

	public override void OnCancelFromBasic(Player.SkillState givenSkill, Player.SkillState basicSkill)
	{
		parentPlayer.StartCoroutine(IncreaseCrit(givenSkill));
	}

	private IEnumerator IncreaseCrit(Player.SkillState givenSkill)
	{
		if(givenSkill != null && givenSkill.skillData != null){givenSkill.skillData.AddMod(StatData.critChStr, critMod);}
		// Waits frame by frame while the current state name equals the skill's ID, then removes
		// the mod by ID.
		while(parentPlayer != null && parentPlayer.fsm.currentStateName == givenSkill.skillID){yield return null;}
		if(givenSkill != null && givenSkill.skillData != null){givenSkill.skillData.RemoveMod(StatData.critChStr, critMod.ID);}
	}
}
