/*
 * Runs a player skill that lunges and lashes a lightning whip along the input direction and, if it
 * catches anything, slams the ground to shock every caught target. OnEnter spawns the whip and
 * attaches OnTargetHit, which collects the hit entities' transforms into targetList. ExecuteSkill
 * then steps through phases kept in boolean flags: it announces the skill, plays the slam, and
 * starts a stopwatch. FixedUpdate turns that stopwatch's ticks into ground shocks, and empowered
 * casts finish with thunder blasts. OnExit detaches the handler, stops the aura and destroys the
 * whip.
 */
using UnityEngine;

public partial class Player
{
    public partial class UseShockWhip : SkillState
    {
        public static string staticID = nameof(UseShockWhip);

        public override void OnEnter()
        {
            InitAnimTimes();
            base.OnEnter();
            // The phase flags and the target list are reset so each cast starts again from the
            // first phase.
            skillAnnounced = false;
            targetHit = false;
            targetExists = false;
            slamStarted = false;
            groundAtkStarted = false;
            groundAtkDone = false;
            targetList.Clear();
            // The player lunges along the input; ExecuteSkill ends this movement once it knows
            // whether anything was hit.
            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector(35f);
            // The whip sits a quarter of the input vector ahead of the attack origin; input (1,0)
            // places it 0.25 units in front. The same offset is passed along with
            // attackOriginTrans.
            whipOffset = inputVector * 0.25f;
            curWhip = ShockWhip.Create(
                parent.attackOriginTrans.position + whipOffset,
                parent.skillCategory,
                skillID,
                IsEmpowered ? 2 : 1,
                inputVector,
                parent.facingDirection,
                parent.attackOriginTrans,
                whipOffset
            );
            curWhip.transform.localScale = Vector3.one * (IsEmpowered ? 1.5f : 1.25f);
            // Removing before adding guarantees OnTargetHit is attached to this whip exactly once.
            curWhip.attack.entityCollisionEventHandlers -= OnTargetHit;
            curWhip.attack.entityCollisionEventHandlers += OnTargetHit;
            SoundManager.PlayWithDistAndSPR("BallLightningShort", parent.transform.position, 1f);
            SoundManager.PlayWithDistAndSPR("StandardHeavySwing", parent.transform.position, 1f);
            CameraController.ShakeCamera(0.2f);
        }

        public override void ExecuteSkill()
        {
            // A dash cancel abandons the skill at once, and nothing below runs on that frame.
            if (CancelToDash())
                return;
            // base.ExecuteSkill runs once per cast. skillExecuted is cleared right after it, so
            // the skill stays unfinished until a later branch sets the flag.
            if (!skillAnnounced)
            {
                skillAnnounced = true;
                base.ExecuteSkill();
                skillExecuted = false;
            }
            // With no target caught, the lunge stops and the skill finishes. OnTargetHit clears
            // skillExecuted on its first hit, so a hit that arrives after this still reopens the
            // slam path.
            if (targetList.Count == 0)
            {
                parent.movement.EndMovement();
                skillExecuted = true;
                return;
            }
            // First frame with targets: the anim times are restarted and startPos is recorded as
            // the origin for streams and blast knockback. The slam then plays from 0.1.
            if (!slamStarted)
            {
                slamStarted = true;
                InitAnimTimes();
                startPos = parent.transform.position;
                parent.movement.EndMovement();
                parent.anim.Play(parent.GSlamAnimStr, -1, 0.1f);
            }
            else if (!groundAtkStarted)
            {
                // Next frame: a stopwatch with a 0.1 interval and a count of 3 drives the ground
                // shocks in FixedUpdate. The aura effect is kept so OnExit can stop it.
                groundAtkStarted = true;
                hitTimerID = ChaosStopwatch.Begin(0f, true, 0.1f, 3);
                auraEmitter = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
                auraEmitter.Play(
                    10f,
                    parent.attackOriginTrans.position,
                    null,
                    null,
                    null,
                    null,
                    0f,
                    true
                );
            }
            else if (groundAtkDone)
                skillExecuted = true;
        }

        public override void FixedUpdate()
        {
            // Runs only between the start and the end of the ground-attack phase.
            if (!groundAtkStarted || groundAtkDone)
                return;
            switch (ChaosStopwatch.CheckInterval(hitTimerID))
            {
                case StopwatchState.Ready:
                    parent.anim.Play(parent.GSlamAnimStr, -1, animExecTime);
                    CameraController.ShakeCamera(0.4f);
                    // Each tick replays the slam and shocks every listed target. If none of them
                    // exist any more, the stopwatch is stopped and the phase ends early, which
                    // also skips the empowered thunder blasts.
                    if (!CreateGroundShock())
                    {
                        groundAtkDone = true;
                        ChaosStopwatch.Stop(hitTimerID);
                    }
                    break;
                // Only when all ticks have run do empowered casts add a thunder blast on each
                // target.
                case StopwatchState.Done:
                    groundAtkDone = true;
                    if (IsEmpowered)
                        CreateThunderBlast();
                    break;
            }
        }

        void OnTargetHit(Entity givenEnt)
        {
            // Nulls, Destructibles and already listed entities are ignored, so each entity appears
            // once however often the whip touches it.
            if (
                givenEnt == null
                || givenEnt is Destructible
                || targetList.Contains(givenEnt.transform)
            )
                return;
            // The first real hit reopens the skill, so ExecuteSkill goes on to the slam even if it
            // had finished on an empty list.
            if (!targetHit)
            {
                targetHit = true;
                skillExecuted = false;
            }
            targetList.Add(givenEnt.transform);
        }

        public override void OnExit()
        {
            base.OnExit();
            targetList.Clear();
            if (auraEmitter != null)
                auraEmitter.Stop();
            // The handler is detached before the whip is destroyed, and the reference is cleared.
            if (curWhip != null)
            {
                curWhip.attack.entityCollisionEventHandlers -= OnTargetHit;
                Destroy(curWhip.gameObject);
                curWhip = null;
            }
        }

        void CreateThunderBlast()
        {
            targetExists = false;
            for (int i = 0; i < targetList.Count; i++)
            {
                // Unity's overloaded equality makes destroyed objects compare equal to null, so
                // targets that have died are skipped.
                if (
                    targetList[i] == null
                    || targetList[i].gameObject == null
                    || targetList[i].transform == null
                )
                    continue;
                if (!targetExists)
                    targetExists = true;
                // Knockback points from the target back toward startPos, and its strength grows
                // with distance as Lerp(10, 50, clamp01(distance × 0.1)). A distance of 5 gives
                // 30, and a distance of 10 or more gives 50.
                targetPos = targetList[i].position;
                curBlast = this.ChaosInst<ThunderBlast>(ThunderBlast.Prefab, targetPos);
                curBlast.SetSkillData(parent.skillCategory, skillID, 4, false);
                curBlast.knockbackOverwriteVector = (startPos - targetPos).normalized;
                curBlast.delayTime = 0.15f;
                curBlast.atkRadius = 1.25f;
                curBlast.knockbackMultiplierOverride = Mathf.Lerp(
                    10f,
                    50f,
                    Mathf.Clamp01(Vector2.Distance(startPos, targetPos) * 0.1f)
                );
            }
        }

        bool CreateGroundShock()
        {
            targetExists = false;
            for (int i = 0; i < targetList.Count; i++)
            {
                if (
                    targetList[i] == null
                    || targetList[i].gameObject == null
                    || targetList[i].transform == null
                )
                    continue;
                if (!targetExists)
                    targetExists = true;
                // Each strike lands within 0.3 units of the target. targetPos is a shared field
                // that CreateStream reads, so it must be set before that call.
                targetPos = targetList[i].position + (Vector3)Random.insideUnitCircle * 0.3f;
                curStrike = this.ChaosInst<LightningStrike>(LightningStrike.Prefab, targetPos);
                curStrike.spriteRenderer.sortingLayerName = "TargetLineAir";
                CreateStream();
                LightningBurst.CreateBurst(targetPos, parent.skillCategory, skillID, 3, 1f);
            }
            // False when every listed target is gone, which tells FixedUpdate to end the phase.
            return targetExists;
        }

        void CreateStream()
        {
            // Builds a bent three-segment line from startPos to targetPos. Its inner points sit
            // 40% of the distance away along a direction tilted 0.2 toward a random side. For
            // example, with start (0,0), target (10,0) and a perpendicular of (0,1), the distance
            // term is 4 and the tilt is (1,0.2) normalized ≈ (0.98,0.20). That gives the points
            // (0,0), (3.92,0.78), (6.08,−0.78) and (10,0).
            streamDist = Vector2.Distance(startPos, targetPos) * 0.4f;
            streamVec = (targetPos - startPos).normalized;
            streamOffset = (
                streamVec + (Vector3)Globals.GetPerpendicular(streamVec, Globals.RandBool) * 0.2f
            ).normalized;
            streamVecs[0] = startPos;
            streamVecs[1] = startPos + streamOffset * streamDist;
            streamVecs[2] = targetPos - streamOffset * streamDist;
            streamVecs[3] = targetPos;
            // One stream is created for each consecutive pair of points.
            for (int i = 0; i < streamVecs.Length - 1; i++)
                LightningStream.Create(
                    streamVecs[i],
                    streamVecs[i + 1],
                    string.Empty,
                    string.Empty,
                    0,
                    null,
                    1
                );
        }
    }
}
