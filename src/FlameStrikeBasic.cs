using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Defines the FlameStrikeBasic swing.
    /// </summary>
    public class FlameStrikeBasic : Player.NegMeleeState
    {
        #region Fields

        /// <summary>The current berserk effect state.</summary>
        private ParticleEffect currentEffect;

        /// <summary>Used to prevent duplicate effect emitters.</summary>
        private bool effectCreated;

        /// <summary>Static ID used to identify the FlameStrikeBasic state.</summary>
        public static string staticID = "FlameStrikeBasic";

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Constructor for the FlameStrikeBasic class.
        /// </summary>
        /// <param name="parentFSM">The parent FSM.</param>
        /// <param name="parentEntity">The player entity in context.</param>
        public FlameStrikeBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            // Basic melee combo of 3 hits; the attack object outlives the state and is not
            // parented to the player.
            isBasic = true;
            isMeleeSkill = true;
            attackPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/FlameStrikeBasic.prefab");
            setParent = false;
            destroyAttackObjectOnExit = false;
            maxComboCount = 3;
            animStartTime = 0.12f;
            animExecTime = 0.3f;
            baseCancelThreshold = 0.5f;
            finalCancelThreshold = 0.6f;
            // The base run threshold uses odPauseValue while the final hit uses 0.85.
            baseRunThreshold = odPauseValue;
            finalRunThreshold = 0.85f;
            baseExitThreshold = 1f;
            finalExitThreshold = 1f;
            flipObjectForBackhand = false;
            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 6f, 10, VarStatModType.OverrideWithMods);
            finalAttackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 8f, 10, VarStatModType.OverrideWithMods);
            // Move speed while a charged attack executes, above the 6 and 8 used for normal hits.
            chargeAtkMoveSpeed = 15f;

            // Sets the SFXNames to the skill name.
            sfxNames = new string[maxComboCount];
            for (int i = 0; i < maxComboCount; i++)
                sfxNames[i] = staticID;

            autoHoldStat.BaseValue = true;
        }

        #endregion Constructor

        #region Action Methods

        /// <summary>
        /// Called when entering the state, sets the effect created flag to false.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // Reset each enter so OnCharged can build a fresh effect.
            effectCreated = false;
        }

        /// <summary>
        /// Called to execute the attack, sets the isFinal flag to True.
        /// </summary>
        public override void ExecuteAttack()
        {
            base.ExecuteAttack();

            // Only applies when the attack uses the non-base object; the cast assumes
            // currentAttackObject is a FlameStrike in that case.
            if (useBaseMAS == false)
            {
                FlameStrike i = currentAttackObject as FlameStrike;
                i.isFinal = true;
                i.isCharged = isCharged;
                i.isEmpowered = IsEmpowered;
            }

            // Cleanup the current effect.
            CleanUpEffect();
        }

        /// <summary>
        /// Called when the state exits, cleans up the effect.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            // Also runs here since the state can exit while charging without ever executing.
            CleanUpEffect();
        }

        /// <summary>
        /// Called when charged, creates a berserk effect.
        /// </summary>
        public override void OnCharged()
        {
            base.OnCharged();

            // Check for double effect creation, return if true.
            if (effectCreated) return;
            // OnCharged can fire more than once per enter; this flag keeps it to one effect.
            effectCreated = true;

            // Cleanup the current effect.
            CleanUpEffect();

            // Create / play the berserk effect.
            currentEffect = Globals.ChaosInst<ParticleEffect>(Player.BerserkState.EffectPrefab, parentTransform: null, givenPosition: parent.transform.position);
            // Spawned unparented, then moved by followTransform so the player's rotation or scale
            // does not affect it.
            currentEffect.Emit(20);

            // Initializes the transform setting and plays the effect.
            currentEffect.followTransform = parent.transform;
            currentEffect.Play();

            // A flame burst at the attack origin marks the moment of charge.
            FlameBurst.CreateBurst(parent.attackOriginTrans.position);
        }

        #endregion Action methods

        #region Cleanup methods

        /// <summary>
        /// Stops emission and destroys the effect after 1.5s so existing particles can fade;
        /// clearing the reference makes repeated calls harmless.
        /// </summary>
        private void CleanUpEffect()
        {
            // Destroy the current berserk charge effect if it exists.
            if (currentEffect != null)
            {
                currentEffect.Stop();

                if (currentEffect.gameObject != null)
                    GameObject.Destroy(currentEffect.gameObject, 1.5f);

                currentEffect = null;
            }
        }

        #endregion Cleanup methods
    }
}
