/// <summary>
/// Adds a late-multiplicative crit-chance mod of 2 to every melee skill through
/// Player.ModifySkills, and reflects on the item bar whether it applies. The bar is Active when any
/// assigned skill is melee, Disabled when none are, and cleared once the item is dropped. The bar
/// is rechecked each time a skill is assigned to a slot.
/// </summary>
public class MeleeCritChanceUp : Item{
	public static string staticID = "MeleeCritChanceUp";
	
	private NumVarStatMod critMod;
	
	private bool itemHeld;
	
	public MeleeCritChanceUp(){
		ID = staticID;
		category = Category.Offense;
		
		critMod = new NumVarStatMod(ID, 2, 10, VarStatModType.LateMultiplicative);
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
		
		itemHeld = givenStatus;
		SetItemBarStatus();
		
		Player.ModifySkills(critMod, parentPlayer, StatData.critChStr, MeleeConditional, givenStatus);
		
		parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssigned;
		if(givenStatus){
			parentPlayer.assignSkillSlotEventHandlers += OnSkillAssigned;
		}
	}
	
	private void OnSkillAssigned(Player.SkillState givenSkill, int givenSlot){
		SetItemBarStatus();
	}
	
	private void SetItemBarStatus(){
		if(!itemHeld){
			RemoveFromItemBar();
			return;
		}
		
		if(HasMeleeSkill()){
			UpdateItemBar(ItemStatusBar.ItemState.Active);
		}
		else{
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		}
	}
	
	private bool HasMeleeSkill(){
		for(int i = 0; i < parentPlayer.assignedSkills.Length; i++){
			if(MeleeConditional(parentPlayer.assignedSkills[i])){
				return true;
			}
		}
		
		return false;
	}
	
	private bool MeleeConditional(Player.SkillState givenSkill){
		return givenSkill != null && givenSkill.isMeleeSkill;
	}
}
