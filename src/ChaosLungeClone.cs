/*
 * Drives a clone that performs one lunge per entry in dashVecArray. Start reads the array length
 * into maxLungeCount, and the FSM enters CloneLungeState. Its OnEnter aims the clone's movement
 * along the current vector and spawns a ChaosLunge attack that rides ahead of it. When the dash
 * finishes, the lunge is launched forward. After a short delay the state re-enters itself for the
 * next vector or, after one extra delay, goes to Dead.
 */
using UnityEngine;

public class ChaosLungeClone : ChaosClone {
    static GameObject prefab;
    public static GameObject Prefab => 
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosLungeClone.prefab"));

    #region Attributes
    [HideInInspector] public Vector2[] dashVecArray;
    [HideInInspector] public int maxLungeCount;
    #endregion

    protected override void InitFSM() {
        fsm = new FSM();
        fsm.defaultStateName = "Dash";

        fsm.AddState(new CloneLungeState("Lunge", fsm, this));
        fsm.AddState(new CloneDeadState("Dead", fsm, this));

        fsm.ChangeState("Lunge");
    }

    protected override void Start() {
        base.Start();

        // save lunge info
        if (dashVecArray != null) {
            maxLungeCount = dashVecArray.Length;
        }
    }
    protected override void SetEventHandlers(bool gs) { }

    #region Projectile Utilities
    ChaosLunge CreateChaosLunge() {
        var cl = Globals.ChaosInst<ChaosLunge>(
            ChaosLunge.Prefab,
            null,
            atkTrans.position
        );
        // The lunge is credited to the parent player, and SetVars gives it attack level 3 and the
        // clone's current moveVector.
        cl.parentObject = parentPlayer.gameObject;
        cl.parentEntity = parentPlayer;

        // set vec and limit
        cl.SetVars(skillCat, skillID, 3, true, moveVector);

        return cl;
    }
    #endregion

    #region Define States
    public class CloneLungeState : State<ChaosLungeClone> {
        static string startAnimStr = "Slide";
        static string endAnimStr = "Forehand";

        Vector2 lungeVec;
        Vector3 holdOffset;
        ChaosLunge currentCL;
        int lungeCounter;

        bool dashCompleted;
        bool delayCompleted;
        ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.125f);

        public CloneLungeState(
            string newName, FSM newFSM, ChaosLungeClone newClone
        ) : base(
            newName, newFSM, newClone
        ) { }

        public override void OnEnter() {
            // init values for new attack
            lungeVec = parent.dashVecArray[lungeCounter];
            parent.moveVector = lungeVec;
            parent.movement.moveVector = lungeVec;
            parent.movement.dashVector = lungeVec;

            // The lunge is held 1.5 units ahead along the dash direction; lungeVec (1, 0) places
            // it at atkTrans plus (1.5, 0).
            holdOffset = lungeVec * 1.5f;

            parent.PlayAnim(startAnimStr, true, 0.3f);
            currentCL = parent.CreateChaosLunge();

            dashCompleted = false;
            delayCompleted = false;

            // While lunging, the floor contact sits on a layer that ignores enemy and ally floor
            // contacts; OnExit restores AllyFloorContact.
            ToggleEnemyFloorCollisions(false);
        }

        public override void Update() {
            // flag for next run if needed
            if (dashCompleted && !delayStopwatch.IsRunning) {
                lungeCounter++;
                if (lungeCounter < parent.maxLungeCount) {
                    fsm.ChangeState(name, true);
                }
                else if (delayCompleted) {
                    fsm.ChangeState("Dead");
                }
                else {
                    delayCompleted = true;
                    delayStopwatch.SetDelay(0.25f, false, true);
                }
            }
        }

        public override void FixedUpdate() {
            if (dashCompleted) return;

            // Once DashToTarget reports the dash finished, the clone is moved along its move
            // vector with 8, the lunge is released with velocity moveVector * 8, and the 0.125 s
            // delay starts.
            if (parent.movement.DashToTarget(null, false, false, true)) {
                // unparent and goodbye
                dashCompleted = true;
                parent.movement.EndMovement();
                parent.PlayAnim(endAnimStr, false, 0.3f);
                parent.movement.MoveToMoveVector(8f, false);
                delayStopwatch.IsRunning = true;

                if (currentCL != null) {
                    currentCL.rigidbody2D.velocity = parent.moveVector * 8f;
                }
            } else if (currentCL != null) {
                // follow enemy
                currentCL.transform.position = parent.atkTrans.position + holdOffset;
            }
        }

        public override void OnExit() {
            // restore collision ignore
            ToggleEnemyFloorCollisions(true);
        }

        void ToggleEnemyFloorCollisions(bool givenStatus) {
            if (parent.floorContact != null) {
                parent.floorContact.layer = LayerMask.NameToLayer(
                    givenStatus ? "AllyFloorContact" :
                        "IgnoreEnemyAllyFloorContact"
                );
            }
        }
    }
    #endregion
}
