/*
 * Teleports the player up to six units along the input. The rigidbody slides from start to end
 * over a 0.125 s stopwatch while the player is hidden and has no colliders. Entry picks a
 * reachable end point, plays the departure portal and turns colliders off. Fixed steps interpolate
 * the position. DashFinished plays the arrival effects and restores everything. Empowered status
 * is forced on and cannot be changed.
 */
using UnityEngine;

public partial class Player : Entity {
  public class ChaosDashState : BaseDashState {
    public static string staticID = "ChaosDash";
    static float teleportRange = 6;
    
    float teleLerpValue;
    Vector2 
      startPosition, endPosition, 
      effectPosition;
    ChaosQuickStopwatch teleportStopwatch = new ChaosQuickStopwatch(0.125f);
      
    #region State Functions
    public ChaosDashState(FSM fsm, Player parentPlayer) 
      : base(staticID, fsm, parentPlayer) {
      showEffects = false;
      playSFX = false;
      empoweredStat.SetInitialBaseValue(true);
    }
    
    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
    }
    
    public override void OnEnter() {
      base.OnEnter();
      
      startPosition = parent.transform.position;
      // For example, from (0,0) with a unit input of (1,0), the target is (6,0).
      endPosition   = startPosition + inputVector*teleportRange;
      
      // Falls back when the landing circle overlaps walls or no path connects the two points. The
      // target then becomes the linecast result pulled back 0.3 along the input. If that point is
      // under one unit away, the player stays put (a distance of 0.8 gives a sqrMagnitude of 0.64,
      // which is below 1).
      if (!Globals.IsCircleClear(endPosition, 0.25f, ChaosCollisions.layerAllWallAndObst) ||
          Pathfinder.GetPath(Pathfinder.connectedNodeMap, startPosition, endPosition, 
            ChaosCollisions.layerAllWallAndObst) == null) {
        endPosition = 
          Globals.GetLinecastVector(startPosition, endPosition, ChaosCollisions.layerAllWallAndObst)
            - inputVector * 0.3f;
        if ((endPosition-startPosition).sqrMagnitude < 1f) {
          endPosition = startPosition;
        }
      }
      
      SpawnTeleportEffect();
      SoundManager.PlayAudioWithDistance("ChaosBeamStart", startPosition, null, 24f, 0.2f, SoundManager.StandardPitchRange);
      teleportStopwatch.IsRunning = true;
      ToggleColliders(false);
    }
    
    /// <summary>
    /// Does not call the base FixedUpdate. Position follows the stopwatch percentage; once it
    /// reaches 1, the player snaps to endPosition and finishedDashing stops further moves.
    /// </summary>
    public override void FixedUpdate() {
      if (!finishedDashing) {
        teleLerpValue = teleportStopwatch.TimePercentage;
        
        if (teleLerpValue >= 1) {
          finishedDashing = true;
          parent.rigidbody2D.MovePosition(endPosition);
        }
        else {
          parent.rigidbody2D.MovePosition(
            Vector2.Lerp(startPosition, endPosition, teleLerpValue));
        }
      }
    }
    
    public override void DashFinished() {
      base.DashFinished();
      SpawnTeleportEffect(false);
      SoundManager.PlayAudioWithDistance("EnemyDead", parent.transform.position, null, 24f, 0.35f, Random.Range(1.1f, 1.2f));
      ToggleColliders(true);
    }
    #endregion
    
    #region Misc Functions
    void SpawnTeleportEffect(bool givenStart = true) {
      effectPosition = parent.attackOriginTrans.position;
      
      if (givenStart) {
        PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(effectPosition, "Depart",
          localEulerAngles: new Vector3(0, 0, Random.Range(0, 360)));
        }
      else {
        PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(effectPosition, "Spawn");
        ChaosBurst.Spawn(effectPosition, 3);
      }
      
      SoundManager.PlayAudioWithDistance("Teleport", effectPosition);
    }
    
    /// <summary>
    /// Used as a pair: false on entry hides the player and turns off the hurt box, floor contact
    /// and fall transitions, and true in DashFinished undoes each of these.
    /// </summary>
    void ToggleColliders(bool status) {
      parent.hurtBoxObj.SetActive(status);
      parent.floorContact.SetActive(status);
      parent.fall.disableFallTransition = !status;
      
      if (status) {
        parent.Show();
      }
      else {
        parent.Hide();
      }
    }
    #endregion
  }
}
