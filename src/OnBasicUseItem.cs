/*
 * Base for offensive items that can trigger on melee attacks and belong to the OnBasicUseGroupItem
 * group. On each skill execution, a melee attack state rolls a chance that shrinks with its
 * maximum combo count. On success, CreateItemEffect records the player position, attack origin and
 * input vector for subclasses to use.
 */
using UnityEngine;

public class OnBasicUseItem : Item{
	protected Player.MeleeAttackState currentState;
	
	protected float activationChance;
	
	protected Vector2 currentPosition;
	protected Vector2 currentAtkPosition;
	protected Vector2 currentVector;
	
	public OnBasicUseItem(string givenID, float givenChance) : base(){
		ID = givenID;
		category = Category.Offense;
		activationChance = givenChance;
		
		parentGroupID = OnBasicUseGroupItem.staticID;
	}
	
	public override void Activate(){
		SetEventHandlers(true);
	}
	public override void Deactivate(){
		SetEventHandlers(false);
	}
	
	private void SetEventHandlers(bool givenStatus){
		// Subscription is skipped once the group item exists. Deactivation always unsubscribes.
		if(givenStatus && GroupItemCreated(OnBasicUseGroupItem.staticID)){
			return;
		}
		
		if(!SetParentAsPlayer()){
			return;
		}
		
		parentPlayer.skillExecEventHandlers -= OnSkillExec;
		
		if(givenStatus){
			parentPlayer.skillExecEventHandlers += OnSkillExec;
		}
	}
	
	private void OnSkillExec(Player.SkillState givenState){
		// Non-melee skills cast to null, so they fail the chance check.
		currentState = givenState as Player.MeleeAttackState;
		
		if(CheckActivationChance(currentState)){
			CreateItemEffect(currentState);
		}
	}
	
	public virtual bool CheckActivationChance(Player.MeleeAttackState givenState){
		// For example, a 0.5 chance with a maximum combo of 3 gives 0.5 / 3.5, about 0.14 per
		// swing.
		return givenState != null && Random.value < activationChance/(givenState.maxComboCount+0.5f);
	}
	
	public virtual void CreateItemEffect(Player.MeleeAttackState givenState){
		currentPosition = parentPlayer.transform.position;
		currentAtkPosition = parentPlayer.attackOriginTrans.position;
		currentVector = givenState.inputVector;
	}
}
