/*
 * Runs a timed charge. The player moves with boosted speed and endure while a child object
 * carrying an attack collider follows them, and earth spikes spawn along the path. OnEnter sets up
 * the object, the speed mod and endure, then starts a coroutine that loops once per frame until
 * skillIsActive goes false. At that point Update leaves the state, and OnExit removes the mod,
 * endure, the cast bar and the object.
 */
using UnityEngine;
using System.Collections;
using Chaos;
using Chaos.VectorExtensions;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
  public class ChargeState : SkillState {
    public static string staticID = "Charge";
    
    GameObject 
      chargeObjectPrefab, spikePrefab, 
      currentChargeObject;
    CircleCollider2D chargeAttackCollider;
    
    NumVarStatMod chargeSpeedMod;
    
    bool skillIsActive;
    
    Vector2 spikeSpawnVector = Vector2.zero;
    float timeBetweenHits = 0.25f;
    
    #region State Functions
    public ChargeState(FSM parentFSM, Player parentEntity)
      : base(staticID, parentFSM, parentEntity) {
      isMovementSkill = true;
      startCooldownOnEnter = false;
      
      chargeObjectPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/ChargeObject.prefab");
      spikePrefab        = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthFloorSpike.prefab");
      
      chargeSpeedMod = new NumVarStatMod(skillID, 1.0f, 10, VarStatModType.Multiplicative);
    }
    
    public override void OnEnter() {
      BaseOnEnter();
      
      // Destroys a leftover charge object before making a new one.
      if (currentChargeObject != null) {
        GameObject.Destroy(currentChargeObject);
      }
      
      currentChargeObject = GameObject.Instantiate(chargeObjectPrefab, 
        parent.attackOriginTrans.position, Quaternion.identity, 
        parent.gameObject.transform);
        
      currentChargeObject.GetComponent<TrailRenderer>().sortingLayerName = "Effect";
      chargeAttackCollider = currentChargeObject.transform.Find("AttackBox").GetComponent<CircleCollider2D>();
      
      currentChargeObject.GetComponentInChildren<Attack>().SetAttackInfo(
        parent.skillCategory, skillID, currentLevel, isUltimate);
      
      SoundManager.PlayAudio("Haste");
      parent.movement.moveSpeedStat.AddMod(chargeSpeedMod);
      parent.Endure(true, true);
      // StartCoroutine runs ChargeOn immediately up to its first yield, so skillIsActive is
      // already true when Update first checks it.
      parent.StartCoroutine(ChargeOn());
    }
    
    public override void Update() {
      if (!skillIsActive) {
        ExitToSkillOrRunOrIdle();
      }
    }
    
    public override void OnExit() {
      base.OnExit();
      // Clearing the flag ends the coroutine loop on its next pass, including when the state is
      // left by another transition.
      skillIsActive = false;
      
      parent.movement.moveSpeedStat.RemoveMod(chargeSpeedMod.ID);
      parent.Endure(false, false, true);
      parent.hud.castBar.EndCast();
      
      GameObject.Destroy(currentChargeObject);
    }
    #endregion
    
    void SpawnSpike() {
      // Places the spike at the player, offset by spikeSpawnVector randomized with 0.25 plus half
      // the current move vector, so spikes land toward the direction of travel.
      EarthFloorSpike earthSpike = GameObject.Instantiate(spikePrefab, 
        parent.transform.position + 
        ((Vector3)(spikeSpawnVector.Randomize(0.25f)) + (Vector3)parent.movement.moveVector/2),
        Quaternion.identity)
        .GetComponent<EarthFloorSpike>();
      
      earthSpike.breakPrimaryParticleCount = 3;
      earthSpike.breakSeconaryParticleCount = 2;
      earthSpike.spawnParticleCount = 3;
      earthSpike.useFloorCollider = false;
      earthSpike.shakeOnSpawn = false;
      
      earthSpike.Activate(false, false);
    }
    
    IEnumerator ChargeOn() {
      parent.anim.PlayDirectional("Run" + parent.facingDirection);
      
      // Rounds the duration up to whole 0.25 s hits. A duration of 2.1 gives ceil(8.4) = 9 hits
      // and a 2.25 s cast bar.
      int hitCount = Mathf.CeilToInt(skillData.GetValue<float>("duration") / timeBetweenHits);
      parent.hud.castBar.StartCast(
        ChaosStopwatch.Begin(hitCount * timeBetweenHits), false);
      
      int durationStopwatchID = ChaosStopwatch.Begin(timeValue: 0, 
        useInterval: true, intervalTime: timeBetweenHits, totalIntervals: hitCount);
      
      // For the first second, neither the skill button nor a missing charge object can end the
      // charge.
      int minimumStopwatchID = ChaosStopwatch.Begin(timeValue: 1);
      
      skillIsActive = true;
      
      int spikeSpawnTimerID = -1;
      float spikeSpawnTime = 0.125f;
      
      while (skillIsActive) {
        if (ChaosStopwatch.Check(minimumStopwatchID)) {
          if (parent.inputDevice.GetButtonDown("Skill" + skillSlot) || currentChargeObject == null) {
            skillIsActive = false;
          }
        }
        
        // The collider is on while an interval runs and off on the frame an interval completes.
        // Done ends the charge after the last interval.
        switch (ChaosStopwatch.CheckInterval(durationStopwatchID)) {
          case StopwatchState.Running:
            chargeAttackCollider.enabled = true;
            break;
          case StopwatchState.Ready:
            chargeAttackCollider.enabled = false;
            break;
          case StopwatchState.Done:
            skillIsActive = false;
            break;
        }
        
        // spikeSpawnTimerID starts at -1. After each spike, a new 0.125 s stopwatch replaces it.
        if (ChaosStopwatch.Check(spikeSpawnTimerID)) {
          SpawnSpike();
          spikeSpawnTimerID = ChaosStopwatch.Begin(spikeSpawnTime);
        }
        
        parent.movement.moveVector = GetInputVector();
        parent.movement.MoveToMoveVector();
        parent.PlayAnimOnFaceDirChange("Run", parent.transform.position + (Vector3)parent.movement.moveVector);
        
        yield return null;
      }
      
      yield break;
    }
  }
}
