using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Defines the behavior for the FlameCrossBasic.
    /// Cross-cut with a double-cut on the last hit.
    /// </summary>
    public class FlameCrossBasic : Player.MeleeAttackState
    {
        #region Private Fields

        /// <summary>
        /// The current FlameCrossWave instance
        /// </summary>
        FlameCrossWave currentFC;

        /// <summary>
        /// Targeted vector.
        /// </summary>
        private Vector2 targetVector;

        /// <summary>Wave count for the main skill.</summary>
        int waveCount = 9;

        /// <summary>Wave spawn rate for the main skill.</summary>
        float spawnRate = 0.025f;

        /// <summary>Vector value to use for offsetting the targeted vector.</summary>
        float targetAdjVal = 0.25f;

        #endregion

        #region Static Fields

        /// <summary>Static ID used to identify the FlameCrossBasic</summary>
        public static string staticID = "FlameCrossBasic";

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor for the FlameCrossBasic class.
        /// </summary>
        /// <param name="parentFSM">The parent FSM.</param>
        /// <param name="parentEntity">The entity that the parentFSM belongs to.</param>
        public FlameCrossBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            // Basic attack with a 3 hit combo; attack objects are not parented or destroyed on
            // exit so waves outlive the state.
            isBasic = true;
            setParent = false;
            destroyAttackObjectOnExit = false;
            maxComboCount = 3;
            animStartTime = 0.2f;
            animExecTime = 0.3f;

            baseCancelThreshold = 0.5f;
            finalCancelThreshold = 0.6f;
            baseRunThreshold = 0.7f;
            // The final hit's run threshold uses odPauseValue instead of a fixed fraction.
            finalRunThreshold = odPauseValue;
            baseExitThreshold = 1f;
            finalExitThreshold = 1f;
            flipObjectForBackhand = false;
            // Attack move speed is overridden to 0.125 for every hit, since the final mod is the
            // same object.
            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 0.125f, 10, VarStatModType.OverrideWithMods);
            finalAttackMoveSpeedMod = attackMoveSpeedMod;

            sfxNames = new string[maxComboCount];
            for (int i = 0; i < maxComboCount; i++)
                sfxNames[i] = "FlameLight";

            // Holding the button queues the next hit automatically.
            autoHoldStat.BaseValue = true;
        }

        #endregion
        #region Accessors & Mutators

        /// <summary>
        /// Checks if the next attack is capable of being a double-shot setup.
        /// </summary>
        public bool IsDoubleShot
        { get { return HitsRemaining == 0; } }

        #endregion
        #region Action Methods
        /// <summary>
        /// Sets the skill to its empowered state.
        /// </summary>
        /// <param name="givenStatus">Flag value to set empowerment status.</param>
        /// <param name="givenMod">StatMod to apply when empowered.</param>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);

            if (IsEmpowered)
            {
                // Empowered: 12 waves at 0.02s (about 0.24s) with a tighter 0.16 inward angle;
                // normal is 9 at 0.025s (about 0.225s) with 0.25.
                waveCount = 12;
                spawnRate = 0.02f;
                targetAdjVal = 0.16f;
            }
            else
            {
                waveCount = 9;
                spawnRate = 0.025f;
                targetAdjVal = 0.25f;
            }
        }

        /// <summary>
        /// Sets the movement speed and cancel threshold depending on the attack count.
        /// </summary>
        /// <param name="attackCount">The stage of the current attack combo.</param>
        public override void SetMoveSpeedAndCancelThreshold(int attackCount)
        {
            // The last hit uses the final cancel threshold; others use the base one.
            if (IsDoubleShot)
            {
                cancelThreshold = finalCancelThreshold;
                parent.movement.moveSpeedStat.AddMod(finalAttackMoveSpeedMod);
            }
            else
            {
                // Sets cancel threshold and attack movement speed.
                cancelThreshold = baseCancelThreshold;
                parent.movement.moveSpeedStat.AddMod(attackMoveSpeedMod);
            }
        }

        /// <summary>
        /// Plays the attack sprite.
        /// </summary>
        /// <param name="attackCount">The attack combo stage.</param>
        public override void PlayAnimation(int attackCount)
        {
            if (IsDoubleShot)
                parent.anim.PlayDirectional(parent.PBAoEAnimStr, normalizedTime: animStartTime);
            else
                parent.anim.PlayDirectional(parent.NextHandAnimStr, normalizedTime: animStartTime);
        }

        /// <summary>
        /// Executes the attack, creating a projectile wave on the 4th stage.
        /// </summary>
        public override void ExecuteAttack()
        {
            // Combo count and self transition are updated before IsDoubleShot is read, so the
            // check reflects the hit now running.
            HandleComboCount(comboCounter);
            HandleSelfTransition(comboCounter);
            AnnounceSkillExecuteEvent();

            if (IsDoubleShot)
            {
                // Create the top and botom fire cross.
                CreateFireCross(Globals.GetPerpendicular(inputVector));
                // The second cross comes from the opposite side and is one level higher, so the
                // finisher's two crosses differ in strength.
                CreateFireCross(Globals.GetPerpendicular(inputVector, false), true);

                // Shake the camera on executing the level 4 skill.
                CameraController.ShakeCamera(0.15f, false);
            }
            else
            {
                // Create single fire cross.
                CreateFireCross(parent.isFacingRight ? Globals.GetPerpendicular(inputVector, !parent.forehandAnimPlayed) :
                                                       Globals.GetPerpendicular(inputVector, parent.forehandAnimPlayed));
            }
        }

        /// <summary>
        /// Creates a fire cross based on the given offset vector.
        /// </summary>
        /// <param name="givenOffset">The offset vector to use for the fire cross.</param>
        /// <param name="addLevel">Flag to add a level to the current skill level.</param>
        private void CreateFireCross(Vector2 givenOffset, bool addLevel = false)
        {
            // Create skill instance.
            targetVector = (inputVector - (givenOffset * targetAdjVal)).normalized;
            // The start point is cast from the player toward the offset and stopped at walls, so
            // crosses never spawn inside geometry; 0.7 is the cast length.
            currentFC = this.ChaosInst<FlameCrossWave>(FlameCrossWave.Prefab, Globals.GetSafeLinecastVector(parent.transform.position, givenOffset - (targetVector * 0.25f), 0.7f, ChaosCollisions.layerAllWallAndObst));
            // currentLevel + 1 is used only for the second finisher cross.
            currentFC.SetSkillData(parent.skillCategory, skillID, addLevel ? currentLevel + 1 : currentLevel, false, false);
            currentFC.moveVector = targetVector;
            currentFC.spawnRate = spawnRate;

            // Adjust wavepool count according to bool check.
            if (IsDoubleShot)
            {
                // Finisher crosses get two extra waves, e.g. 9+2=11 normal or 12+2=14 empowered.
                currentFC.wavePoolSize = (waveCount + 2);
                currentFC.maxWaveCount = (waveCount + 2);
            }
            else
            {
                currentFC.maxWaveCount = waveCount;
                currentFC.wavePoolSize = waveCount;
            }
        }
        #endregion
    }
}
