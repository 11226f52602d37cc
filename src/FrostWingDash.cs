using System.Collections.Generic;
using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Defines the behavior for the FrostWingDash.
    /// </summary>
    public class FrostWingDash : Player.BaseDashState
    {
        #region Variables & Properties

        public static string staticID = "FrostWingDash";

        /// <summary>
        /// Sideways spread per shot pair; shotCount must not exceed this array's length of 3.
        /// </summary>
        private static float[] spreadArray = new float[] { 0.225f, 0.525f, 0.9f };

        private FrostWing frostWing;
        private FrostWingProjectile currentFW;
        private Vector2 perpendVec;
        private List<FrostWingProjectile> fwList = new List<FrostWingProjectile>();
        /// <summary>
        /// Pairs of shards per side: 2 normal (4 shards), 3 empowered (6).
        /// </summary>
        private int shotCount = 2;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the FrostWingDash class
        /// </summary>
        /// <param name="fsm">The finite state machine controlling the behavior of this state</param>
        /// <param name="parentPlayer">The Player instance associated with this state.</param>
        public FrostWingDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            isProjectileSkill = true;
            InitChargeSkillSettings(1, 0f, skillData, this);
        }

        #endregion

        #region Action Methods

        /// <summary>
        /// Sets the skill to be empowered.
        /// </summary>
        /// <param name="givenStatus">The status of the given skill.</param>
        /// <param name="givenMod">The given modifier to apply.</param>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Read after base.SetEmpowered so IsEmpowered is current.
            shotCount = IsEmpowered ? 3 : 2;
        }

        /// <summary>
        /// Called when entering the state, creates the wings if the cooldown is ready.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // Ready check.
            if (cooldownReady) CreateWings(parent.attackOriginTrans.position);
        }

        /// <summary>
        /// Called when exiting the state, releases the projectiles.
        /// </summary>
        public override void OnExit()
        {
            // Shards are released after base exit, then the list is cleared so the next dash
            // starts empty.
            base.OnExit();

            // Ready check.
            if (cooldownReady) ReleaseWings();

            // Clear given existing frost wing projectiles.
            fwList.Clear();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the frost wings.
        /// </summary>
        /// <param name="givenPosition">Position to create the wings at.</param>
        private void CreateWings(Vector2 givenPosition)
        {
            // Creates the side icicle waves.
            perpendVec = Globals.GetPerpendicular(inputVector);
            for (int i = 0; i < shotCount; i++)
            {
                // Each pair points backward, tilted left and right by the spread, e.g. 0.225 gives
                // a slight splay and 0.9 nearly sideways.
                CreateFW(givenPosition, ((perpendVec * spreadArray[i]) - inputVector).normalized);
                CreateFW(givenPosition, ((perpendVec * -spreadArray[i]) - inputVector).normalized);
            }

            // The wing object is made once, parented to the player, and reused by later dashes.
            if (frostWing == null)
                frostWing = this.ChaosInst<FrostWing>(FrostWing.Prefab, givenPosition, Globals.GetRotationQuaternion(inputVector), parentTransform: parent.playerObjTrans);

            // Rotation is reset each use since the reused wing may have faced another way.
            frostWing.transform.localEulerAngles = Globals.GetRotationVector(inputVector);
            frostWing.Initialize(parent, parent.attackOriginTrans);

            // SFX and effects.
            SoundManager.PlayWithDistAndSPR("IceSwordSwing", givenPosition);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(12, givenPosition);
        }

        /// <summary>
        /// Releases the Frost Wing object.
        /// </summary>
        private void ReleaseWings()
        {
            // Released in reverse order, so shards removed from the list during Release do not
            // break the loop.
            for (int i = fwList.Count - 1; i >= 0; i--)
                fwList[i].Release();
        }

        /// <summary>
        /// Creates the iceShards for a given vector.
        /// </summary>
        /// <param name="givenPosition">Position to spawn the iceShard at.</param>
        /// <param name="givenVector">The given vector used for input and rotation.</param>
        private void CreateFW(Vector2 givenPosition, Vector2 givenVector)
        {
            // Spawned one vector length ahead of the fire direction, then held near the attack
            // origin until release.
            currentFW = (FrostWingProjectile)Projectile.CreateProjectile(parent, FrostWingProjectile.Prefab, givenPosition - givenVector, Globals.GetRotationQuaternion(givenVector));

            // Initialize the follow for this object using a LTV follow value.
            currentFW.InitFollow(parent.attackOriginTrans, givenVector * 0.5f);

            currentFW.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentFW.attackBox.knockbackOverwriteVector = givenVector;
            currentFW.moveVector = givenVector;

            // Adds the object to the currently referenced list.
            fwList.Add(currentFW);
        }

        #endregion
    }
}
