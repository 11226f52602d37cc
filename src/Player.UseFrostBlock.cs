/*
 * Hold-to-block skill. OnEnter makes the player invulnerable for the block time plus 0.1 s, starts
 * a stopwatch shown on the cast bar, disables enemy floor collisions and spawns a FrostBlock on
 * the player. When empowered, it also spawns a ring of ice traps. HandleHoldButton ends the hold
 * once the stopwatch completes. OnExit ends the cast bar, restores collisions and stops the block
 * following if ExecuteSkill has not already released it.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseFrostBlock : SkillState
    {
        public static string staticID = nameof(UseFrostBlock);

        private static float blockDuration = 0.625f;
        
        private int blockStopwatchID;
        private FrostBlock currentFB;
        private IceTrap currentIT;

        public UseFrostBlock(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            isHoldSkill = true;
            
            SetAnimTimes(0f, 0f, 0.35f, 0.35f, 0.5f);
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;
        public override string OnHoldAnimStr => parent.PBAoEAnimStr;

        public override void OnEnter()
        {
            base.OnEnter();
            // With the extra 0.1 s, invulnerability lasts 0.725 s and so slightly outlasts the
            // 0.625 s block.
            parent.health.SetInvulnerabilityDuration(blockDuration + 0.1f);

            blockStopwatchID = ChaosStopwatch.Begin(blockDuration);
            parent.hud.castBar.StartCast(blockStopwatchID, false);
            parent.ToggleEnemyFloorCollisions(false);
            CreateFrostBlock();

            if (IsEmpowered)
                CreateTrapRing(parent.transform.position);
        }

        public override void HandleHoldButton()
        {
            parent.anim.PlayDirectional(OnHoldAnimStr, -1, animHoldTime);

            // holdReleased depends only on the stopwatch, so the hold lasts the full block
            // duration whatever the button does.
            holdReleased = ChaosStopwatch.Check(blockStopwatchID);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animExecTime);
            // Clearing the reference here means OnExit calls StopFollow only when the state exits
            // before execution.
            currentFB = null;
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.hud.castBar.EndCast();
            parent.ToggleEnemyFloorCollisions(true);

            if (currentFB != null)
                currentFB.StopFollow();
        }

        private void CreateFrostBlock()
        {
            currentFB = this.ChaosInst<FrostBlock>(FrostBlock.Prefab, parent.transform.position);
            // The block is given the player transform, the block duration and a final argument of
            // 3 when empowered or 2.5 otherwise.
            currentFB.Init(parent.transform, blockDuration, parent.skillCategory, skillID, 1, IsEmpowered ? 3f : 2.5f);
            CameraController.ShakeCamera(0.2f);
        }

        private void CreateTrapRing(Vector2 givenPosition)
        {
            // The odd indices 1, 3, ..., 11 pick every other slot of a 12-point circle, so six
            // traps land at distance 2 from the player.
            for (int i = 1; i < 12; i += 2)
                CreateIceTrap(givenPosition, Globals.GetCirclePositionVector(12, i) * 2f);
        }

        private void CreateIceTrap(Vector2 givenStart, Vector2 givenOffset)
        {
            currentIT = this.ChaosInst<IceTrap>(IceTrap.Prefab, givenStart);
            currentIT.attack.SetAttackInfo(parent.skillCategory, skillID, 2);
            currentIT.armTime = 0.1f;
            currentIT.duration = 0.5f;
            currentIT.attackEnemies = true;

            currentIT.throwScript.throwHeight = 1f;
            currentIT.throwScript.moveSpeed = 24f;
            currentIT.throwScript.baseFlightTime = 0.125f;
            currentIT.throwScript.layerMask = ChaosCollisions.layerAll;
            // Each trap starts on the player and is thrown to its start plus offset, with a layer
            // mask that covers all layers.
            currentIT.throwScript.ThrowToTargetVector(givenStart + givenOffset);
        }
    }
}
