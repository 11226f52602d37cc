/*
 * Moves the player to reqTeleLocation while unseen. Entry disables the sprites, hurt box and floor
 * contact, marks the player airborne, drops them from allies, ends any throw and attaches a
 * fall-move effect. FixedUpdate eases the position toward the target over a 0.2 s stopwatch. The
 * next Update after arrival spawns an ally portal and returns to the default state, and OnExit
 * restores everything.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity
{
    public class PlayerTeleToLocState : State<Player>
    {
        private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.2f);
        private float moveLerpValue = 0f;
        private bool moveCompleted = false;
        private FallMoveEffect currentFMEffect;
        private BoolVarStatMod airborneMod;

        public PlayerTeleToLocState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer)
        {
            airborneMod = new BoolVarStatMod(newName, true);
        }

        public override void OnEnter()
        {
            parent.anim.PlayDirectional("Hurt" + parent.facingDirection);
            ToggleTeleVars(false);
            GameController.allies.Remove(parent.gameObject);
            moveStopwatch.IsRunning = true;
            moveCompleted = false;
            // An effect left from an earlier teleport is reset before a new one is created.
            if (currentFMEffect != null)
            {
                currentFMEffect.Reset();
            }

            currentFMEffect = Globals.ChaosInst<FallMoveEffect>(FallMoveEffect.Prefab,
                parent.playerObjTrans, parent.attackOriginTrans.position);
            currentFMEffect.followTransform = parent.transform;
            SoundManager.PlayAudioWithDistance("FallRecover", parent.transform.position, null,
                24f);

            if (parent.throwScript != null)
            {
                parent.throwScript.EndThrow(parent.transform.position);
            }
        }

        public override void Update()
        {
            if (!moveCompleted)
            {
                return;
            }

            SpawnAllyPortal(parent.transform.position);
            fsm.ChangeState(fsm.defaultStateName);
        }

        public override void FixedUpdate()
        {
            if (moveCompleted)
            {
                return;
            }

            moveLerpValue = moveStopwatch.TimePercentage;
            // Each step lerps from the current position rather than the start, by the elapsed
            // fraction, so the player closes in quickly and lands exactly on the target once the
            // fraction reaches 1.
            parent.transform.position =
                Vector2.Lerp(parent.transform.position, parent.reqTeleLocation, moveLerpValue);

            if (moveLerpValue >= 1.0f)
            {
                moveCompleted = true;
            }
        }

        public override void OnExit()
        {
            ToggleTeleVars(true);
            GameController.allies.Add(parent.gameObject);
            if (currentFMEffect != null)
            {
                currentFMEffect.Reset();
            }
        }

        private void ToggleTeleVars(bool givenStatus)
        {
            parent.spriteRenderer.enabled = givenStatus;
            parent.shadowSprite.enabled = givenStatus;
            // The airborne mod is applied when hiding (false) and removed when restoring (true),
            // the inverse of the other toggles.
            parent.airborneStat.Modify(airborneMod, !givenStatus);
            parent.hurtBoxCollider.enabled = givenStatus;
            parent.floorContact.gameObject.SetActive(givenStatus);
            parent.TogglePreventFallCollider(givenStatus);
        }
    }
}
