using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Base of the jump skills. On entry the player is thrown (through its ThrownItem) from
    /// startPosition towards a point up to jumpRange along the aim, stopped by walls; while in the
    /// air the player counts as airborne and the jump objects are toggled off. OnLanding starts
    /// the landing stopwatch, and once landingDelay has passed the state leaves to a skill, run or
    /// idle.
    /// </summary>
    public class BaseJumpState : SkillState
    {
        public ThrownItem parentThrow;
        public Vector2 startPosition;
        /// <summary>
        /// Distance of the landing point along the aim; 0 jumps in place.
        /// </summary>
        public float jumpRange = 4f;
        public float jumpTime = 0.5f;
        public float jumpHeight = 4f;
        /// <summary>
        /// The share of the flight after which the throw counts as falling.
        /// </summary>
        public float jumpBalance = 0.5f;
        /// <summary>
        /// Horizontal speed of the jump in units per second; 0 keeps the fixed jumpTime.
        /// </summary>
        public float jumpSpeed = 0f;
        /// <summary>
        /// When true (and jumpSpeed is above 0), the flight time is calculated from the distance
        /// actually jumped (after walls) over jumpSpeed; when false the fixed jumpTime is used.
        /// </summary>
        public bool useCalcValues = true;
        /// <summary>
        /// Seconds after landing before the player can move again.
        /// </summary>
        public float landingDelay = 0.25f;
        public bool hasLanded;
        public bool collidersEnabled = true;
        public ChaosQuickStopwatch landingStopwatch = new ChaosQuickStopwatch(0.25f);
        public BoolVarStatMod airborneStatMod;

        public BaseJumpState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer)
        {
            isJumpSkill = true;
            isMovementSkill = true;
            parentThrow = parent.throwScript;
            airborneStatMod = new BoolVarStatMod(newName, true, 3);
        }

        /// <summary>
        /// Copies the jump values into the throw; overrides set their own values first.
        /// </summary>
        public virtual void SetThrowValues()
        {
            if (parentThrow == null) parentThrow = parent.throwScript;
            parentThrow.baseFlightTime = jumpTime;
            parentThrow.throwHeight = jumpHeight;
            parentThrow.isFallingThreshold = jumpBalance;
        }

        /// <summary>
        /// Objects that must not act while the player is in the air: the floor contact (so pits
        /// and floor triggers are skipped mid-jump).
        /// </summary>
        public virtual void ToggleObjects(bool givenStatus)
        {
            collidersEnabled = givenStatus;
            if (parent.floorContact != null) parent.floorContact.SetActive(givenStatus);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.airborneStat.AddMod(airborneStatMod);
            parent.TogglePreventFallCollider(false);

            SetThrowValues();
            startPosition = parent.transform.position;
            Vector2 targetPosition = Globals.GetSafeLinecastVector(startPosition, inputVector, jumpRange, ChaosCollisions.layerAllWallAndObst);
            if (useCalcValues && jumpSpeed > 0f && targetPosition != startPosition)
                parentThrow.baseFlightTime = Vector2.Distance(startPosition, targetPosition) / jumpSpeed;
            parentThrow.ThrowToTargetVector(targetPosition);
            landingStopwatch.SetDelay(landingDelay);
            hasLanded = false;
            ToggleObjects(false);
            // Removing first keeps the handler from being added twice over repeated entries.
            parentThrow.onLandingEventHandlers -= OnLanding;
            parentThrow.onLandingEventHandlers += OnLanding;
        }

        public override void Update()
        {
            UpdateRepeatLock();
            if (!hasLanded || landingStopwatch.IsRunning) return;
            ExitToSkillOrRunOrIdle();
        }

        /// <summary>
        /// Raised by the throw when the player touches down.
        /// </summary>
        public virtual void OnLanding()
        {
            hasLanded = true;
            landingStopwatch.IsRunning = true;
            parentThrow.onLandingEventHandlers -= OnLanding;
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.TogglePreventFallCollider(true);
            ToggleObjects(true);
        }

        public override void OnExit()
        {
            base.OnExit();
            if (parentThrow != null) parentThrow.onLandingEventHandlers -= OnLanding;
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.TogglePreventFallCollider(true);
            if (!collidersEnabled) ToggleObjects(true);
        }
    }
}
