/*
 * Base for items that switch a powerup on and off by comparing the player's health percentage to
 * HPThreshold using comparisonType. Activate checks the threshold at once and subscribes
 * CheckActivatePowerup to health stat changes. After that, each change calls ActivatePowerup or
 * DeactivatePowerup only when the result flips. Subclasses override those two methods to apply
 * their effects.
 */
using UnityEngine;

public class ModWithHP : Item{
	protected NumVarStatMod statMod;
	
	protected bool activated;
	
	protected IntComparisonType comparisonType;
	protected float HPThreshold = 0.1f;
	
	protected override string ExtraInfo{
		get{
			return PercentToStr(statMod, "+");
		}
	}
	
	public ModWithHP(){
		
	}
	
	public override void Activate(){
		if(!SetParentAsPlayer()){
			return;
		}
		
		CheckActivatePowerup();
		parentPlayer.health.healthStat.statChangedEventHandlers -= CheckActivatePowerup;
		// Removing before adding leaves one subscription even if Activate runs twice.
		parentPlayer.health.healthStat.statChangedEventHandlers += CheckActivatePowerup;
	}
	public override void Deactivate(){
		if(!SetParentAsPlayer()){
			return;
		}
		
		// This runs whether or not the powerup is on, so overrides must handle being deactivated
		// while inactive.
		DeactivatePowerup();
		parentPlayer.health.healthStat.statChangedEventHandlers -= CheckActivatePowerup;
	}
	
	public virtual void CheckActivatePowerup(){
		if(parentPlayer == null || parentPlayer.health == null){
			return;
		}
		
		if(activated){
			if(!CheckHPThreshold()){
				DeactivatePowerup();
			}
		}
		else{
			if(CheckHPThreshold()){
				ActivatePowerup();
			}
		}
	}
	
	public virtual bool CheckHPThreshold(){
		switch(comparisonType){
			case IntComparisonType.Equals:
				return parentPlayer.health.HealthPercentage == HPThreshold;
			case IntComparisonType.NotEquals:
				return parentPlayer.health.HealthPercentage != HPThreshold;
			case IntComparisonType.LessThan:
				return parentPlayer.health.HealthPercentage < HPThreshold;
			case IntComparisonType.LessThanEquals:
				// For example, with a threshold of 0.1, a health percentage of 0.08 passes and 0.1
				// also passes.
				return parentPlayer.health.HealthPercentage <= HPThreshold;
			case IntComparisonType.GreaterThan:
				return parentPlayer.health.HealthPercentage > HPThreshold;
			case IntComparisonType.GreaterThanEquals:
				return parentPlayer.health.HealthPercentage >= HPThreshold;
			// Any comparison type not listed never activates the powerup.
			default:
				return false;
		}
	}
	
	public virtual void ActivatePowerup(){
		activated = true;
	}
	public virtual void DeactivatePowerup(){
		activated = false;
	}
}
