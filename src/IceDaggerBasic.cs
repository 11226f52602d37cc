using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Defines the behavior for the IceDaggerBasic state, which handles Garick's basic skill.
    /// </summary>
    public partial class IceDaggerBasic : Player.MeleeAttackState
    {
        #region Private Fields

        /// <summary>The current projectile instance.</summary>
        private Projectile currentProjectile;

        /// <summary>Left side skill instance</summary>
        private IceDagger leftAtkObj;

        /// <summary>Right side skill instance</summary>
        private IceDagger rightAtkObj;

        /// <summary>Local attack position</summary>
        private Vector2 atkTransPos;

        /// <summary>Local atkVector </summary>
        private Vector2 perpendVec;

        /// <summary>Local Vector used for rotation.</summary>
        private Vector3 roteVec;

        /// <summary>The projectile skillID to use for the melee attack.</summary>
        private string projectileSkillID = "IceDaggerProjectile";

        #endregion Private fields

        #region Constructor

        /// <summary>
        /// Constructor for IceDaggerBasic.
        /// </summary>
        /// <param name="parentFSM">The parent FSM for the state.</param>
        /// <param name="parentEntity">The player entity associated with the state.</param>
        public IceDaggerBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            // A 4 hit basic combo that moves the player; each hit can cancel early (0.3, or 0.35
            // on the final hit).
            isBasic = true;
            isMeleeSkill = true;
            isMovementSkill = true;
            attackPrefab = IceDagger.Prefab;
            destroyAttackObjectOnExit = false;
            maxComboCount = 4;
            animStartTime = 0.12f;
            animExecTime = 0.2f;

            // Sets the specific thresholds for this skill too... two hits per set and two combo sets to choose from.
            baseCancelThreshold = 0.3f;
            finalCancelThreshold = 0.35f;
            baseRunThreshold = 0.6f;
            finalRunThreshold = 0.8f;
            baseExitThreshold = 1f;
            finalExitThreshold = 1f;
            // The attack grows over the combo: 1.125, then 1.1875 on the penultimate hit, and 1.25
            // on the last.
            baseAttackScale = 1.125f;
            penultimateAttackScale = 1.1875f;
            finalAttackScale = 1.25f;

            // Overwritten turn off the backhand flip override.
            flipObjectForBackhand = false;

            // Sets the trackables to be adjusted later...
            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 14f, 10, VarStatModType.OverrideWithMods);
            // The final hit moves at 18 versus 14 for the others.
            finalAttackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 18f, 10, VarStatModType.OverrideWithMods);

            // Default on input queue since it can cancel a lot too.
            autoHoldStat.BaseValue = true;

            sfxNames = new string[maxComboCount];
            for (int i = 0; i < maxComboCount; i++)
                sfxNames[i] = "IceDaggerBasic";
        }

        #endregion Constructor

        #region Action methods

        /// <summary>
        /// Plays the attack sprite.
        /// </summary>
        /// <param name="attackCount">The attack combo stage.</param>
        public override void PlayAnimation(int attackCount)
        {
            // X vec is static to prevent multiple values changing and crossover states messing things up.
            flipObjectForBackhand = parent.facingDirection == FacingDirection.Right || parent.facingDirection == FacingDirection.Down;
            // The backhand flip is set from facing before base.PlayAnimation reads it, so right
            // and down facing swings are mirrored.
            base.PlayAnimation(attackCount);
        }

        #endregion Action methods
    }
}
