/*
 * A dash that, when the cooldown is ready, spawns an enlarged earth wave at the player and plays a
 * rock sound. The wave travels along the input and is set to keep hitting without losing damage or
 * stopping on hits. On exit, a non-empowered dash stops the wave while an empowered one leaves it
 * running. The reference is dropped either way.
 */
using UnityEngine;

public partial class Player : Entity {
  public class EarthDashState : BaseDashState {
    public static string staticID = "EarthDash";
    
    EarthWave 
      currentEW;
    
    #region State Functions
    public EarthDashState(FSM fsm, Player parentPlayer) 
      : base(staticID, fsm, parentPlayer) {
      
      InitChargeSkillSettings(maxCharges: 1, 
        delayBetweenCharges: 0f, 
        statData: skillData, 
        skillState: this);
    }
    
    public override void OnEnter() {
      base.OnEnter();
      
      if (cooldownReady) {
        ApplyStopElement();
        
        currentEW = this.ChaosInst<EarthWave>(EarthWave.Prefab, (Vector2)parent.transform.position);
        // Multiplies the prefab's scale, so a scale of 1 becomes 1.25.
        currentEW.transform.localScale *= 1.25f;
        currentEW.SetSkillData(parent.skillCategory, skillID);
        currentEW.moveVector = inputVector;
        currentEW.maxWaveCount = 12;
        currentEW.wavePoolSize = 12;
        currentEW.waveStartDelay = 0f;
        currentEW.spawnRate = 0.025f;
        currentEW.destroyDelay = 0.0625f;
        currentEW.spawnAtOrigin = true;
        currentEW.homing = false;
        currentEW.singleHitOnly = false;
        currentEW.loseDamageOnCollisions = false;
        currentEW.stopWaveOnHit = false;
        currentEW.disableCastingCircle = true;
        currentEW.playSoundOnce = true;
        
        SoundManager.PlayAudioWithDistance("RockExplode", 
          (Vector2)parent.transform.position, maxDistFromListener: 24, overridePitch: 1.1f);
      }
    }
    
    public override void OnExit() {
      // Cleanup runs before base.OnExit, and only when cooldownReady is set, which matches the
      // entries that created a wave.
      if (cooldownReady) {
        if (currentEW != null && !IsEmpowered) {
          currentEW.StopWave(true);
        }
        currentEW = null;
      }
      
      base.OnExit();
    }
    #endregion
  }
}
