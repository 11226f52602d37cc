/*
 * Base for items that react to enemy kills. SetModStatus first runs the SetExtraMods hook, then
 * keeps one subscription to the player's kill event. Each kill that passes IsValidKill is then
 * passed to the HandleKillEvent hook, which subclasses override.
 */
using UnityEngine;

public class ModWithKills : Item{
	protected Enemy currentEnemy;
	
	public ModWithKills(){
		
	}
	
	public override void Activate(){
		SetModStatus(true);
	}
	public override void Deactivate(){
		SetModStatus(false);
	}
	
	public virtual void SetModStatus(bool givenStatus){
		if(!SetParentAsPlayer()){
			return;
		}
		
		SetExtraMods(givenStatus);
		
		parentPlayer.absEnemyKillEventHandlers -= OnKillEvent;
		if(givenStatus){
			parentPlayer.absEnemyKillEventHandlers += OnKillEvent;
		}
	}
	
	public virtual void SetExtraMods(bool givenStatus){
		
	}
	
	/// <summary>
	/// Filters out non-enemies, mini blobs, summoned enemies and enemies that have a summoner. As a
	/// side effect, it stores the enemy cast in currentEnemy.
	/// </summary>
	public bool IsValidKill(Entity givenEntity, AttackInfo givenInfo){
		currentEnemy = givenEntity as Enemy;
		if(currentEnemy == null || currentEnemy is Blob && ((Blob)currentEnemy).isMini){
			return false;
		}
		
		return !currentEnemy.summoned && currentEnemy.parentSummoner == null;
	}
	
	public virtual void OnKillEvent(Entity givenEntity, AttackInfo givenInfo){
		if(IsValidKill(givenEntity, givenInfo)){
			HandleKillEvent(givenEntity, givenInfo);
		}
	}
	
	public virtual void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo){
		
	}
}
