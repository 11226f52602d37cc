using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Defines the behavior for the FireMineDash
    /// </summary>
    public class FireMineDash : Player.BaseDashState
    {
        #region Private Fields

        /// <summary>Spawning position to use for the skill</summary>
        private Vector2 spawnPos;

        /// <summary>Calculated spawn vector for the mines</summary>
        private Vector2 spawnVec;

        /// <summary>The current FireMine instance</summary>
        private FireMine currentFM;

        /// <summary>Amount of mines to use for the skill</summary>
        private int spawnCount = 2;

        #endregion

        #region Static Fields

        /// <summary>Static ID used to identify the FireMineDash</summary>
        public static string staticID = "FireMineDash";

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor for the BaseDashState.
        /// </summary>
        /// <param name="fsm">The parent FSM.</param>
        /// <param name="parentPlayer">The player the state is related to.</param>
        public FireMineDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            // Flags the state as a projectile skill, so projectile modifiers apply to the mines.
            isProjectileSkill = true;
            InitChargeSkillSettings(1, 0f, skillData, this);
        }

        #endregion

        #region Action Methods

        /// <summary>
        /// Sets the skill to be empowered.
        /// </summary>
        /// <param name="gs">The status of the given skill.</param>
        /// <param name="gm">The given modifier to apply.</param>
        public override void SetEmpowered(bool gs, BoolVarStatMod gm)
        {
            base.SetEmpowered(gs, gm);
            // Runs after base.SetEmpowered so IsEmpowered is already current; the loop below
            // spawns 2*spawnCount+1 mines, so 5 empowered and 3 normally.
            spawnCount = IsEmpowered ? 2 : 1;
        }

        /// <summary>
        /// Called when entering the state, creates the mines.
        /// </summary>
        public override void OnEnter()
        {
            // Cooldown state comes from base.OnEnter, so nothing may be spawned before it.
            base.OnEnter();

            // Ready check.
            if (!cooldownReady) return;

            // FixedUpdate initialization listing.
            ApplyStopElement();

            // Initialize the base spawnPos and emit the burst particles and explosion.
            spawnPos = parent.attackOriginTrans.position;
            // Mines and effects fire behind the player, opposite the dash direction.
            FireExplosion.SpawnExplosion(spawnPos, 1f, 1f, 0, 0);
            PoolManager.GetPoolItem<FireBurst>().EmitSingle(5, spawnPos, null, Globals.GetRotationVector(-inputVector));

            SoundManager.PlayAudioWithDistance("VacuumExplosion", spawnPos, null, 24f, -1f, 1f);
            SoundManager.PlayAudioWithDistance("FireArcStart", spawnPos, null, 24f, -1f, 0.9f);

            // Sets the projectiles angular offset.
            for (int i = -spawnCount; i <= spawnCount; i++)
            {
                // Each index i rotates the reversed input by i steps of a 12-part circle, so i =
                // -2..2 gives a 120 degree fan centred behind the player.
                spawnVec = Globals.GetRotatedCircleVector(12, i, -inputVector);
                currentFM = (FireMine)Projectile.CreateProjectile(parent, FireMine.Prefab, spawnPos + spawnVec, Globals.GetRotationQuaternion(spawnVec));
                currentFM.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
                // Damage is computed right after SetAttackInfo, since it depends on the skill ID
                // and level just set.
                currentFM.UpdateCalculatedDamage(true);
                currentFM.moveVector = spawnVec;
                // Mines fly outward along spawnVec but keep the dash direction as their target
                // vector.
                currentFM.targetVector = inputVector;
            }
        }

        #endregion
    }
}
