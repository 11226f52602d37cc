/*
 * A training dummy whose hurt state chains hits into a combo, stretching the stun with shrinking
 * increments and announcing combos of five or more. Start adds a knockback override modifier. The
 * hurt state keeps hitCounter and its stun effect while it re-enters itself. It resets them only
 * when leaving to a state whose name lacks "Hurt".
 */
using UnityEngine;

public class BossDummy : TrainingDummy {
	public override void InitFSM() {
		base.InitFSM();
		fsm.ReplaceState(new BossDummyHurtState("Hurt",fsm, this));
	}
	public override void Start() {
		base.Start();
		health.knockbackModifierStat.AddMod(new NumVarStatMod("BossKnockback",0.25f,10,VarStatModType.Override));
	}
	public class BossDummyHurtState : HurtState {
		public BossDummy parent;
		private float baseHurtDuration = 0.9f;
		private float maxHurtDuration = 1.8f;
		private float stunOverrideValue = 2f;
		private int minComboCount = 5;
		private int hurtStopwatchID;

		private AttackInfo lastAtkInfo;
		private int hitCounter;

		public BossDummyHurtState(string newName, FSM newFSM, BossDummy newEnt) : base(newName,newFSM,newEnt) {
			parent = newEnt;
			Reset();
		}

		public override void OnEnter(){
			parent.anim.Play("Hurt",-1,0f);
			lastAtkInfo = parent.health.lastAttack;
			// Entering from another state starts a new combo; re-entering from Hurt extends it.
			if(fsm.previousStateName != name) HandleDurationIncrease(true);
			else HandleDurationIncrease();
			
			HandleStunEffect();
			if(parent.health != null) {
				parent.ApplyKnockback(lastAtkInfo);
			}
			if(hitCounter >= minComboCount){
				// The running count is broadcast on each qualifying hit, and the final count is
				// announced when the stun ends.
				GameUI.BroadcastNoticeMessage(hitCounter + TextManager.GetUIText("bossRoom-comboCounter"),3f);
			}
		}

		public override void Update(){
			exitHurtState = ChaosStopwatch.Check(hurtStopwatchID);
			if(exitHurtState) {
				if(hitCounter >= minComboCount){
					GameController.stageTitleUI.AnnounceCombo(hitCounter);
				}
				ExitTransition();
			}
		}

		public override void OnExit(){
			// Hurt-to-Hurt transitions keep the combo alive.
			if(!parent.fsm.nextStateName.Contains("Hurt")) Reset();
		}

		public virtual void Reset(bool playStunRecoveryFX = true){
			hitCounter = 0;
			if(stunEffect != null) {
				stunEffect.Stop();
				stunEffect = null;
			}
		}

		public virtual void HandleDurationIncrease(bool first = false){
			if(first) {
				hitCounter = 1;
				hurtStopwatchID = ChaosStopwatch.Begin(baseHurtDuration);
			} else {
				if(lastAtkInfo != null && !lastAtkInfo.isStatusEffect) hitCounter++;
				// Duration is min(1.8, 0.9/hitCounter + remaining): on the second hit with 0.5
				// left, that is 0.45+0.5=0.95. Status-effect hits add no count but still restart
				// the timer.
				hurtStopwatchID = ChaosStopwatch.Begin(Mathf.Min(maxHurtDuration,baseHurtDuration / hitCounter + ChaosStopwatch.GetRemainingTime(hurtStopwatchID)));
			}
		}

		public virtual void HandleStunEffect(){
			if(stunEffect == null) {
				stunEffect = PoolManager.GetPoolItem<StunEffect>();
				stunEffect.fullStunOverride = stunOverrideValue;
				// The effect follows the hurt stopwatch; later hits re-point it to the new
				// stopwatch.
				stunEffect.Play(hurtStopwatchID,parent.transform,Vector3.up * 2.75f);
			} else {
				stunEffect.Readjust(givenStopwatchID:hurtStopwatchID);
			}
		}
	}
}
