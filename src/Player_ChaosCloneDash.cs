/*
 * Dashes with a following attack and, when the cooldown is ready, sends out two clones angled to
 * either side. The attack object is created on every entry, even without the cooldown. It tracks
 * the attack origin and is stopped on exit. Clones are handed their direction and facing once and
 * are not touched again.
 */
using UnityEngine;
using Chaos;

public partial class Player : Entity {
  public class ChaosCloneDash : BaseDashState {
    public static string staticID = "ChaosCloneDash";
    
    ChaosDashAttack currentDA;
    
    #region State Functions
    public ChaosCloneDash(FSM fsm, Player parentPlayer) 
      : base(staticID, fsm, parentPlayer) {
      // Starts empowered, and the empty SetEmpowered override keeps it that way. This state's own
      // effects and SFX are turned off.
      empoweredStat.SetInitialBaseValue(true);
      showEffects  = false;
      playSFX      = false;
      
      InitChargeSkillSettings(maxCharges: 1, 
        delayBetweenCharges: 0f, 
        statData: skillData, 
        skillState: this);
    }
    
    public override void SetEmpowered(bool gs, BoolVarStatMod gm) {
    }
    
    public override void OnEnter() {
      base.OnEnter();
      
      CreateDashAttack();
      if (cooldownReady) {
        Vector2 perpVector = inputVector.GetPerpendicular(horizontal: true);
        // Each clone heads along inputVector plus or minus the perpendicular, normalized. When the
        // two vectors have equal length, that is 45 degrees to each side.
        CreateClone(perpVector);
        CreateClone(-perpVector);
      }
    }
    
    public override void OnExit() {
      base.OnExit();
      
      SoundManager.PlayWithDistAndSPR("ChaosFade", parent.transform.position);
      if (currentDA != null) {
        currentDA.Stop();
      }
    }
    #endregion
    
    #region Misc Functions
    void CreateDashAttack() {
      currentDA = this.ChaosInst<ChaosDashAttack>(ChaosDashAttack.Prefab, 
        parent.attackOriginTrans.position, inputVector.GetRotationQuaternion());
      
      currentDA.followTrans = parent.attackOriginTrans;
      SetAttackInfo(currentDA.attack);
      currentDA.attack.knockbackOverwriteVector = inputVector;
      
      SoundManager.PlayWithDistAndSPR("ChaosDash", parent.attackOriginTrans.position);
    }
    
    void CreateClone(Vector2 givenVector) {
      this.ChaosInst<ChaosClone>(ChaosClone.Prefab, parent.transform.position)
        .Initialize(parent, skillID, (inputVector + givenVector).normalized, parent.facingDirection);
    }
    #endregion
  }
}
