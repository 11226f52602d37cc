/*
 * Throws a primary whirling axe that persists between casts and, when empowered, follow-up axes
 * kept in a reusable list. While the primary axe exists, readiness comes from it. Its death event,
 * not the cast start, starts the cooldown and clears the follow-up list: immediately if the player
 * has left this state, otherwise on OnExit. Each empowered ExecuteSkill call throws one follow-up,
 * reusing list entries before creating new ones, until the count fixed on entry is reached; after
 * that, base.ExecuteSkill runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;
using Chaos.ListExtensions;

public partial class Player
{
    public class UseWhirlingAxe : SkillState
    {
        public static string staticID = "UseWhirlingAxe";

        private WhirlingAxe primaryWA;
        private WhirlingAxe currentWA;
        private WhirlingAxe createdWA;
        private List<WhirlingAxe> axeList = new List<WhirlingAxe>();

        private int atkMaxCount;
        private int atkCounter;
        private bool atkCompleted;

        private bool queueListClear;

        public UseWhirlingAxe(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            isProjectileSkill = true;
            disableStartCooldown = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.55f, odPauseValue, 1f);
        }

        /// <summary>
        /// While a primary axe exists, its own isReady gates recasting; base readiness applies only
        /// before one is made.
        /// </summary>
        public override bool IsReady() { return primaryWA != null ? primaryWA.isReady : base.IsReady(); }

        public override string OnEnterAnimStr { get { return parent.ForehandAnimStr; } }

        // Start is called before the first frame update
        public override void OnEnter()
        {
            base.OnEnter();

            CameraController.ShakeCamera(0.2f);

            // Ultimate casts start from scratch: old follow-ups and the primary are reset, so a
            // new primary is made below.
            if (isUltimate)
            {
                ClearList(); // Empty list first, so we can start off fresh!
                if (primaryWA != null) { primaryWA.Reset(); primaryWA = null; } // Needed for visual fidelity.
            }

            if (primaryWA == null) { primaryWA = CreateWhirlingAxe(false); }
            primaryWA.ThrowAxe(inputVector);

            createdWA = null;
            axeList.RemoveNullValues();
            // The follow-up count is 6 for ultimate; otherwise it is one per surviving listed axe,
            // with a minimum of one. For example, 3 live axes give 3, and an empty list gives 1.
            atkMaxCount = isUltimate ? 6 : axeList.Count > 1 ? axeList.Count : 1;
            atkCounter = 0;
            // Non-empowered casts start completed, so ExecuteSkill goes straight to the base
            // behavior.
            atkCompleted = !IsEmpowered;

            queueListClear = false;
        }

        public override void ExecuteSkill()
        {
            if (CancelToDash()) { return; }

            if (!atkCompleted)
            {
                parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animStartTime);

                // The axe at this index is reused if the list reaches it. currentWA was nulled
                // after the last throw, so otherwise a new follow-up is created and appended.
                if (axeList.Count > atkCounter) { currentWA = axeList[atkCounter]; }
                if (currentWA == null)
                {
                    currentWA = CreateWhirlingAxe(true, atkCounter);
                    axeList.Add(currentWA);
                }

                // Adds a random offset of up to 0.08 to the aim for each follow-up.
                currentWA.ThrowAxe(inputVector + (Random.insideUnitCircle * 0.08f));
                currentWA = null;

                atkCounter++;
                atkCompleted = atkCounter >= atkMaxCount;
            }
            else
            {
                base.ExecuteSkill();
                return;
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            if (queueListClear) { ClearList(); }
        }

        private WhirlingAxe CreateWhirlingAxe(bool isSecondary = false, int givenIndex = 0)
        {
            createdWA = ChaosInst<WhirlingAxe>(WhirlingAxe.Prefab);
            createdWA.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
            createdWA.followTrans = parent.transform;
            createdWA.isEmpowered = IsEmpowered;
            createdWA.isUltimate = isUltimate;
            // Follow-ups get their 1-based index and atkMaxCount + 2. Only the primary subscribes
            // to the death event, and the handler is removed first so it is never subscribed
            // twice.
            if (isSecondary) { createdWA.InitFollowup(givenIndex + 1, atkMaxCount + 2); }
            else
            {
                createdWA.onDeadEventHandlers -= OnAxeDead;
                createdWA.onDeadEventHandlers += OnAxeDead;
            }

            return createdWA;
        }

        private void OnAxeDead(WhirlingAxe givenAxe)
        {
            if (givenAxe != null) { givenAxe.onDeadEventHandlers -= OnAxeDead; }
            if (isUltimate) { return; } //No need to increment this timer

            // If the player is still in this skill, the clear is deferred to OnExit through
            // queueListClear.
            if (parent.currentStateName != skillID) { ClearList(); }
            else { queueListClear = true; }

            StartCooldownTimer();
        }

        private void ClearList()
        {
            // Resets every live axe before emptying the list, and drops any pending deferred
            // clear.
            queueListClear = false;
            foreach (WhirlingAxe axe in axeList)
            {
                if (axe != null) { axe.Reset(); }
            }
            axeList.Clear();
        }
    }
}
