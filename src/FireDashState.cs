using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Defines the behavior for the FireDashState
    /// </summary>
    public class FireDashState : Player.BaseDashState
    {
        #region Private Fields

        /// <summary>The current FireWall instance</summary>
        private FireWall currentFW;

        #endregion

        #region Static Fields

        /// <summary>Static ID used to identify the FireDashState</summary>
        public static string staticID = "FireDash";

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the FireDashState class.
        /// </summary>
        /// <param name="fsm">The finite state machine controlling this state.</param>
        /// <param name="parentPlayer">The player entity associated with this state.</param>
        public FireDashState(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            // Sets one charge with no recharge delay, so use is gated only by cooldownReady.
            InitChargeSkillSettings(1, 0f, skillData, this);
        }

        #endregion

        #region Action Methods

        /// <summary>
        /// Called when entering the state, initializes the fire wall if cooldown is ready.
        /// </summary>
        public override void OnEnter()
        {
            // base.OnEnter must run first because it settles cooldownReady, which every later step
            // checks.
            base.OnEnter();

            // Create the main firewall effect if cooldown is ready.
            if (cooldownReady)
            {
                // The wall is spawned at the player and follows spawnTransform, so waves are laid
                // along the dash path rather than moved by moveVector.
                currentFW = this.ChaosInst<FireWall>(FireWall.Prefab, parent.transform.position);
                // Pool size and max wave count are kept equal so every wave can come from the
                // pool; at 0.025s per wave the 10 waves span about 0.25s.
                currentFW.wavePoolSize = 10;
                currentFW.maxWaveCount = 10;
                currentFW.moveVector = Vector2.zero;
                currentFW.spawnRate = 0.025f;
                currentFW.destroyDelay = 0.4f;
                currentFW.SetSkillData(parent.skillCategory, skillID, -1, false, false);
                // With this off, waves stop spawning once the wall reaches a wall or obstacle in
                // stopLayerMask.
                currentFW.spawnWaveThroughStopLayermask = false;
                currentFW.stopLayerMask = ChaosCollisions.layerAllWallAndObst;
                currentFW.spawnTransform = parent.transform;
            }
        }

        /// <summary>
        /// Called when exiting the state, handles cleanup and effects.
        /// </summary>
        public override void OnExit()
        {
            // Only a dash that actually spawned effects (cooldownReady on enter) needs cleanup or
            // the empowered burst.
            if (cooldownReady)
            {
                // Stop the wave if interrupted by hurt or dead states.
                if (currentFW != null && (parent.fsm.nextState.name.Contains("Hurt") || parent.fsm.nextState.name.Contains("Dead")))
                {
                    // Hurt or Dead cuts the wall short; other exits leave it running until its own
                    // wave count and destroyDelay end it.
                    currentFW.StopWave(true);
                    currentFW = null;
                }
                // Otherwise create the burst effect if the skill is empowered.
                else if (IsEmpowered)
                    CreateBurst(parent.transform.position);
            }

            // base.OnExit runs last so fsm.nextState and IsEmpowered are still valid for the
            // checks above.
            base.OnExit();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a burst effect at the given position.
        /// </summary>
        /// <param name="givenPosition">The position to create the burst at.</param>
        private void CreateBurst(Vector2 givenPosition)
        {
            // Level 2 burst with a 2 unit value, scaled from the dash skill's own data.
            FlameBurst.CreateBurst(givenPosition, parent.skillCategory, skillID, 2, 2f, true);
            PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(1, givenPosition, ParticleEffectOverrides.StartLifeTimeTwo);
            SoundManager.PlayWithDistAndSPR("BlazingBlitzEnd", givenPosition, 1f);
        }
        #endregion
    }
}
