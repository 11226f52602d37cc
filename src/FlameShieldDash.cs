public partial class Player
{
    /// <summary>
    /// Defines the behavior for the FlameShieldDash
    /// </summary>
    public class FlameShieldDash : Player.BaseDashState
    {
        #region Private Fields

        /// <summary>The current FlameShield instance</summary>
        private FlameShield currentFS;

        /// <summary>The current FireBurst instance.</summary>
        private FireBurst currentFB;

        /// <summary>Stopwatch to manage particle spawning frequency</summary>
        private ChaosQuickStopwatch emitStopwatch = new ChaosQuickStopwatch(0.02f);

        #endregion

        #region Static Fields

        /// <summary>Static ID used to identify the FlameShieldDash</summary>
        public static string staticID = "FlameShieldDash";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for the BaseDashState.
        /// </summary>
        /// <param name="fsm">The parent FSM.</param>
        /// <param name="parentPlayer">The player the state is related to.</param>
        public FlameShieldDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            // Melee skill flag, so melee modifiers apply to the shield.
            isMeleeSkill = true;

            // Sets a boolean to prevent starting the cooldown on entering the state. -> This allows the cooldown to start after using the skill when the dash is activated.
            startCooldownOnEnter = false;
            // One charge with no delay; with cooldown start deferred, the cooldown begins after
            // the skill rather than on entering the dash.
            InitChargeSkillSettings(1, 0f, skillData, this);
        }

        #endregion

        #region Action Methods

        /// <summary>
        /// Called when entering the state, creates a FlameShield.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // Ready check.
            if (!cooldownReady) return;

            // FixedUpdate initialization listing.
            ApplyStopElement();

            // The pooled burst is fetched once per enter and reused by each EmitParticles call for
            // the rest of the dash.
            currentFB = PoolManager.GetPoolItem<FireBurst>();
            CreateFlameShield();
            // An opening burst of 5, then single emits from FixedUpdate.
            EmitParticles(5);

            SoundManager.PlayAudioWithDistance("FireWallStart", parent.transform.position, null, 24f, -1, 1);
        }

        /// <summary>
        /// Called fixed for every frame update, emits particles and updates the FlameShield position.
        /// </summary>
        public override void FixedUpdate()
        {
            // base.FixedUpdate runs first so dash movement updates before particles are placed.
            base.FixedUpdate();

            // Excesses the remaining time on entering the state as even a short second on the burst effect is obvious and stands out throughout.
            if (cooldownReady && !emitStopwatch.IsRunning)
            {
                // Restarting the 0.02s stopwatch limits trail emission to about 50 per second.
                emitStopwatch.IsRunning = true;

                EmitParticles();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Emits particles.
        /// </summary>
        /// <param name="givenCount">The amount of particles to emit.</param>
        private void EmitParticles(int givenCount = 1)
        {
            // currentFB is set only when cooldownReady on enter, so a dash without it emits
            // nothing.
            if (currentFB != null)
            {
                // Fire is emitted backward from the attack origin, opposite the dash input.
                currentFB.EmitDouble(givenCount, parent.attackOriginTrans.position, null, Globals.GetRotationVector(-inputVector));
                PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(3, parent.transform.position);
            }
        }

        /// <summary>
        /// Creates a flame shield object.
        /// </summary>
        private void CreateFlameShield()
        {
            PoolManager.GetPoolItem<SmallFireballExplosion>().EmitSingle(null, parent.attackOriginTrans.position, null, null, 0f, null, ElementType.Fire);
            PoolManager.GetPoolItem<ParticleEffect>("BurnMarkMedEmitter").Emit(1, parent.transform.position);

            // Destroy existing flame shield object on enter before creating a new one to prevent multiple on the same frame.
            if (currentFS != null)
                currentFS.Stop();

            // The shield follows the attack origin for 2.5s and keeps going after the dash ends.
            currentFS = this.ChaosInst<FlameShield>(FlameShield.Prefab, parent.attackOriginTrans.position);
            currentFS.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentFS.followTrans = parent.attackOriginTrans;
            currentFS.duration = 2.5f;
            currentFS.parentEntity = parent;

            // Modify when empowered.
            if (IsEmpowered)
                currentFS.SetBurstVars(parent.skillCategory, skillID, 2, 3.25f);
        }

        #endregion
    }
}
