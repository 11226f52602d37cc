/*
 * Briefly speeds up the player each time a skill is entered. Each assigned skill that is on
 * cooldown adds 0.12 to a multiplicative speed mod. The speed-up is applied together with a wind
 * burst, and a 2.5-unit stopwatch sets how long it lasts.
 */
using UnityEngine;
using System.Collections;

public class MoveSpeedUpPerCD : Item{
	public static string staticID = "MoveSpeedUpPerCD";
	
	private static float speedIncPerCD = 0.12f;
	
	private NumVarStatMod speedMod;
	
	private Player.SkillState currentSkill;
	
	private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(2.5f);
	
	public MoveSpeedUpPerCD(){
		ID = staticID;
		category = Category.Defense;
		
		speedMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative);
	}
	
	public override void Activate(){
		SetEventHandlers(true);
	}
	public override void Deactivate(){
		SetEventHandlers(false);
	}
	
	private void SetEventHandlers(bool givenStatus){
		if(!SetParentAsPlayer()){
			return;
		}
		
		parentPlayer.skillEnterEventHandlers -= OnSkillUse;
		if(givenStatus){
			parentPlayer.skillEnterEventHandlers += OnSkillUse;
		}
	}
	
	private void OnSkillUse(Player.SkillState givenSkill){
		if(parentPlayer == null){
			return;
		}
		
		// The mod is rebuilt from scratch on each use. For example, two skills on cooldown give
		// 0.24.
		speedMod.modValue = 0;
		for(int i = 0; i < parentPlayer.assignedSkills.Length; i++){
			if(parentPlayer.assignedSkills[i] != null && !parentPlayer.assignedSkills[i].cooldownRef.Ready){
				speedMod.modValue += speedIncPerCD;
			}
		}
		
		if(speedMod.modValue > 0){
			// When no skill is on cooldown the value stays 0, and no boost or burst starts.
			parentPlayer.StartCoroutine(BoostSpeed());
		}
	}
	
	private IEnumerator BoostSpeed(){
		if(parentPlayer == null){
			yield break;
		}
		
		Vector3 loc = parentPlayer.hurtBoxTransform.position;
		// The burst grows with the bonus. At 0.24 the radius is 0.75 + 0.24 × 2.5 = 1.35.
		float burstRadius = 0.75f+speedMod.modValue*2.5f;
		WindBurst.CreateBurst(loc, string.Empty, string.Empty, 1, burstRadius);
		
		ApplyMods(true);
		
		// If an earlier boost is still timing, this one only touches the stopwatch and exits. The
		// earlier coroutine removes the mod once the stopwatch stops.
		if(durationStopwatch.IsRunning){
			durationStopwatch.IsRunning = true;
			yield break;
		}
		
		durationStopwatch.IsRunning = true;
		while(durationStopwatch.IsRunning){
			yield return null;
		}
		
		ApplyMods(false);
	}
	
	private void ApplyMods(bool givenStatus){
		if(parentPlayer != null){
			parentPlayer.movement.moveSpeedStat.Modify(speedMod, givenStatus);
		}
	}
}
