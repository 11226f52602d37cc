/*
 * Turns a dash into a burst of bubbles. If the cooldown is ready on entry, an interval stopwatch
 * starts. Each fixed step that reaches a new interval sprays water drops and fires one bubble in a
 * random direction. On exit, a ring of six bubbles is fired around the input direction. Every
 * effect is gated on cooldownReady. The drop emitter taken from the pool on entry is reused by
 * both later steps, so it exists only when entry passed that same check.
 */
using UnityEngine;

public partial class Player : Entity {
  public class BubbleDash : BaseDashState {
    public static string staticID = "BubbleDash";
    
    int atkStopwatchID;
    
    Vector2
      spawnPosition;
    BubbleProjectile
      currentBP;
    WaterDropEmitter
      dropEmitter;
      
    public BubbleDash(FSM fsm, Player parentPlayer) 
      : base(staticID, fsm, parentPlayer) {
      isProjectileSkill = true;
      
      InitChargeSkillSettings(maxCharges: 1, 
        delayBetweenCharges: 0f, 
        statData: skillData, 
        skillState: this);
    }
    
    /// <summary>
    /// Sets skill level 2 while empowered and level 1 otherwise, reading IsEmpowered after the base
    /// call.
    /// </summary>
    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
      base.SetEmpowered(givenStatus, givenMod);
      SetSkillLevel(IsEmpowered ? 2 : 1);
    }
    
    #region State Functions
    public override void OnEnter() {
      base.OnEnter();
      
      if (cooldownReady) {
        ApplyStopElement();
        
        // This gives six ticks 0.025 s apart, so at most six random-direction bubbles are fired,
        // over about 0.15 s.
        atkStopwatchID = ChaosStopwatch.Begin(timeValue: 0f, 
          useInterval: true, 
          intervalTime: 0.025f, 
          totalIntervals: 6);
          
        dropEmitter = PoolManager.GetPoolItem<WaterDropEmitter>();
      }
    }
    
    public override void FixedUpdate() {
      base.FixedUpdate();
      
      if (cooldownReady) {
      StopwatchState swc = ChaosStopwatch.CheckInterval(atkStopwatchID);
      if (swc == StopwatchState.Ready) {
      // spawnPosition is a field that CreateBubbleProjectile reads, so it is refreshed before each
      // spawn to follow the player.
      spawnPosition = parent.attackOriginTrans.position;
      
      dropEmitter.Emit(particleCount: 2, position: spawnPosition, 
        overrides: WaterDropEmitter.MedWaterExplosionLightOverride);
      
      // Random.insideUnitCircle can be shorter than one unit. These bubbles therefore start
      // anywhere within half a unit of the origin, and their move vector has that same short
      // length.
      CreateBubbleProjectile(Random.insideUnitCircle);
      }
      }
    }
    
    public override void OnExit() {
      base.OnExit();
      
      if (cooldownReady) {
      spawnPosition = parent.attackOriginTrans.position;
      
      dropEmitter.Emit(particleCount: 5, position: spawnPosition,
        overrides: WaterDropEmitter.MedWaterExplosionLightOverride);
        
      for (int i = 0; i < 6; i++) {
        // Indexes 0 to 5 with a totalCount of 6 select the ring positions, rotated from
        // inputVector.
        CreateBubbleProjectile(Globals.GetRotatedCircleVector(
          totalCount: 6, position: i, givenVector: inputVector));
      }      
      }
    }
    #endregion
    
    #region Misc Functions
    /// <summary>
    /// Spawns a bubble half of givenVector away from spawnPosition, makes it large when empowered
    /// and copies this skill's attack info. It also randomizes speed between 3 and 5 and flight
    /// time between 1 and 1.375.
    /// </summary>
    void CreateBubbleProjectile(Vector2 givenVector) {
      BubbleProjectile bp = Projectile.CreateProjectile(parent, 
        BubbleProjectile.Prefab, spawnPosition + givenVector*0.5f)
        as BubbleProjectile;
      currentBP = bp;
      bp.isLarge = IsEmpowered;
      SetAttackInfo(bp.attack);
      bp.moveVector = givenVector;
      
      bp.moveSpeed = Random.Range(3f, 5f);
      bp.flyTime = Random.Range(1f, 1.375f);
      
      SoundManager.PlayWithDistAndSPR("BubblePop", spawnPosition);
    }
    #endregion
  }
}
