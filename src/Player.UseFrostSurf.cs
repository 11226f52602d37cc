/*
 * Sets up a jump-based movement skill through its constructor. It is flagged as a movement and
 * melee skill but not a jump skill, and uses jump range 4, jump time 0.3, height 1 and balance
 * 0.6.
 */
using Chaos;
using UnityEngine;

public partial class Player
{
    public partial class UseFrostSurf : BaseJumpState
    {
        private float duration;
        private int maxHitCount;
        private float hitDelay;
        private ChaosQuickStopwatch dashTimer = new ChaosQuickStopwatch(0f);

        private NumVarStatMod moveSpeedMod;
        private Vector2 lastInputVec;
        private Surfboard curSurfboard;
        private IcicleFormEffect icicleFormEffect;
        private AudioSource iceSFX;
        private ParticleEffect snowEmitter;

        public UseFrostSurf(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
        {
            isMovementSkill = true;
            isMeleeSkill = true;
            isJumpSkill = false;
            
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, 0.8f);
            // An override mod that sets move speed to 16 wherever it is applied.
            moveSpeedMod = new NumVarStatMod(skillID, 16f, 10, VarStatModType.Override, false);
            
            jumpRange = 4f;
            jumpTime = 0.3f;
            jumpHeight = 1;
            jumpBalance = 0.6f;
        }
    }
}
