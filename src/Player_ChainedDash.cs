/*
 * Lays down a chain of orbs, one per dash, with up to three charges. Entry makes sure the chain
 * has a starting orb and remembers the newest orb's position. Exit drops an attacking orb at the
 * new position, linked back to that remembered point. All orbs share one list of orb transforms
 * and one stopwatch, whose delay each entry resets. When no charges are left and the chain is long
 * enough, exit also closes the loop back to the first orb.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos;
using Chaos.ListExtensions;

public partial class Player : Entity {
  public class ChainedDash : BaseDashState {
    public static string staticID = "ChainedDash";
    
    static int hitCount = 4;
    
    Vector2 lastPosition;
    ChaosQuickStopwatch chainStopwatch = new ChaosQuickStopwatch(1);
    ChainedDashOrb currentDO;
    List<Transform> chainTransList = new List<Transform>();
    Vector2 chainPos, attackPos;
      
    #region State Functions
    public ChainedDash(FSM fsm, Player parentPlayer) 
      : base(staticID, fsm, parentPlayer) {
      
      InitChargeSkillSettings(maxCharges: 3, 
        delayBetweenCharges: 0f, 
        statData: skillData, 
        skillState: this);
    }
    
    public override void OnEnter() {
      base.OnEnter();

      if (cooldownReady) {
        // The delay grows by 0.25 s per remaining charge, with the extra part capped at 1. With 2
        // charges left, it is 1 + 0.5 = 1.5 s.
        chainStopwatch.SetDelay(newDelay: 1 + Mathf.Min(1, cooldownRef.chargeCount * 0.25f), 
          stopCurrent: true, autoStart: true);
        
        // Orbs can be destroyed between dashes. Dropping null entries keeps the last-index read
        // below valid. An empty list gets a non-attacking anchor orb at the origin.
        chainTransList.RemoveNullValues();
        if (chainTransList.Count == 0) {
          CreateChain(parent.attackOriginTrans.position, false);
        }
        
        lastPosition = (Vector2)(chainTransList[chainTransList.Count-1].transform.position);
      }
    }
    
    public override void OnExit() {
      base.OnExit();
      
      if (cooldownReady) {
        attackPos = parent.attackOriginTrans.position;
        CreateChain(attackPos);
        if (chainTransList[0] != null) {
          chainPos = chainTransList[0].transform.position;
          // Closing the loop needs a clear line to the first orb, no charges left and more than
          // two orbs. The closing orb attacks from the exit point back to the first orb.
          if (HasLineOfSight(chainPos, attackPos, 16, ChaosCollisions.layerUpperWallAndObst) && 
              cooldownRef.chargeCount == 0 && chainTransList.Count > 2) {
            lastPosition = attackPos;
            CreateChain(chainPos);
            chainStopwatch.IsRunning = false;
          }
        }
      }
    }
    #endregion
    
    #region Misc Functions
    void CreateChain(Vector2 givenPosition, bool givenStatus = true) {
      currentDO = this.ChaosInst<ChainedDashOrb>(ChainedDashOrb.Prefab, givenPosition);
      
      currentDO.chainStopwatch = chainStopwatch;
      currentDO.createAttack = givenStatus;
      currentDO.parentChainList = chainTransList;
      currentDO.parentID = parent.playerID;
      
      if (givenStatus) {
        currentDO.SetAttackVars(lastPosition, parent.skillCategory, skillID);
        
        // The hit count is min(20, 4 + 2 when empowered + orbs listed before this one is added).
        // For example, an empowered dash with three orbs listed gives 9.
        ChainedDashOrb.SetHitCount(parent.playerID, 
          Mathf.Min(20, hitCount + (IsEmpowered ? 2 : 0) + chainTransList.Count));
      }
      
      chainTransList.Add(currentDO.transform);
    }
    #endregion
  }
}
