/*
 * Sets up a jump-based skill state with zero jump range and speed, a height of 4 over a jump time
 * of 0.25 and a 0.15 landing delay. It also holds fields for moving to a drop position and for
 * lightning effects.
 */
using UnityEngine;

public partial class Player
{
    public partial class UseThunderDrop : BaseJumpState
    {
        Vector2 dropPosition;
        float moveLerpValue = 0f;
        bool moveCompleted = false,
            dropStarted = false,
            attackQueued = false,
            attackFirstFrame;
        ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.125f);
        ParticleEffect lightningField;
        ThunderBlast currentTB;
        ThunderJavelin currentTJ;

        public UseThunderDrop(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            hasSignatureVariant = true;
            isMeleeSkill = true;
            jumpRange = 0f;
            jumpSpeed = 0f;
            jumpTime = 0.25f;
            jumpHeight = 4f;
            jumpBalance = 0.5f;
            landingDelay = 0.15f;
        }
    }
}
