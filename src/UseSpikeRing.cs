/*
 * Casts ground spike rings around the player. The regular cast creates one ring and starts the
 * cooldown at once. The ultimate uses a stopwatch to place five rings while the facing alternates
 * left and right. It then queues a final ring at a lower skill level, with wider spacing and more
 * spawns, before starting the cooldown.
 */
using UnityEngine;

public partial class Player
{
    public class UseSpikeRing : SkillState
    {
        /// <summary>
        /// Number of alternating rings in the ultimate; it is also the hitCount value that marks
        /// the final ring in CreateSpikeRing.
        /// </summary>
        static int ultHitCount = 5;
        int ultStopwatchID, hitCount;
        bool ultTimerStarted, ultFinalQueued, switchDirection;
        SpikeRing currentSR;
        public static string staticID = nameof(UseSpikeRing);

        public UseSpikeRing(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            isMeleeSkill = true;
            // The cooldown is started by hand in ExecuteSkill once the rings are out.
            startCooldownOnEnter = false;
            useSmartCD = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.8f, 0.9f, 1f);
        }

        public override string OnEnterAnimStr => parent.GSlamAnimStr;

        public override void OnEnter()
        {
            base.OnEnter();
            hitCount = 0;
            if (isUltimate)
            {
                ultTimerStarted = false;
                ultFinalQueued = false;
                // The first ultimate ring faces the way the player already faces, since PlayAnim
                // faces by switchDirection and then flips it.
                switchDirection = parent.isFacingRight;
                SetSkillLevel(3);
            }
            else
                SetSkillLevel(IsEmpowered ? 2 : 1);
        }

        public override void ExecuteSkill()
        {
            if (isUltimate)
            {
                if (!ultTimerStarted)
                {
                    ultTimerStarted = true;
                    ultStopwatchID = ChaosStopwatch.Begin(0f, true, 0.15f, ultHitCount);
                }
                switch (ChaosStopwatch.CheckInterval(ultStopwatchID))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        PlayAnim(animExecTime);
                        // switchDirection is read after PlayAnim has flipped it, so offsetSpawn
                        // alternates from ring to ring.
                        CreateSpikeRing(switchDirection);
                        break;
                    case StopwatchState.Done:
                        // The first Done queues the finisher on a fresh single-tick stopwatch, and
                        // the second Done ends the skill. Returning here skips the dash-cancel
                        // check on those frames.
                        if (!ultFinalQueued)
                        {
                            ultFinalQueued = true;
                            SetSkillLevel(2);
                            ultStopwatchID = ChaosStopwatch.Begin(0.25f, true, 0.15f, 1);
                        }
                        else
                        {
                            base.ExecuteSkill();
                            StartCooldownTimer();
                        }
                        return;
                }
                CancelToDash(false);
            }
            else
            {
                base.ExecuteSkill();
                CreateSpikeRing();
                StartCooldownTimer();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // On exit the player faces along the input again after the left-right alternation.
            parent.FaceTarget(parent.transform.position + (Vector3)inputVector, 4);
        }

        void PlayAnim(float givenTime)
        {
            parent.FaceTarget(parent.transform.position + (switchDirection ? Vector3.right : Vector3.left), 4);
            parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, givenTime);
            switchDirection = !switchDirection;
        }

        void CreateSpikeRing(bool givenStatus = false)
        {
            currentSR = this.ChaosInst<SpikeRing>(SpikeRing.Prefab, parent.transform.position);
            currentSR.SetSkillData(parent.skillCategory, skillID, currentLevel, isUltimate, false);
            currentSR.isEmpowered = IsEmpowered;
            currentSR.useFloorCrack = true;
            currentSR.maxWaveCount = 4;
            // The pool size matches the wave count of 4.
            currentSR.wavePoolSize = currentSR.maxWaveCount;
            if (isUltimate)
            {
                // Floor cracks appear only on the first ring (hitCount 0) and the final ring.
                // hitCount rises once per alternating ring and reaches 5 after the five ticks.
                currentSR.useFloorCrack = hitCount == 0 || hitCount == ultHitCount;
                if (ultFinalQueued)
                {
                    // These increments add to the value the new instance already holds: +0.25 for
                    // the finisher and +0.125 for the alternating rings.
                    currentSR.ringRadiusIncrement += 0.25f;
                    currentSR.offsetSpawn = false;
                    currentSR.initSpawnCount = 9;
                    SoundManager.PlayAudioWithDistance("EarthExplosion", parent.transform.position, null, 24, -1);
                }
                else
                {
                    currentSR.ringRadiusIncrement += 0.125f;
                    currentSR.offsetSpawn = givenStatus;
                    hitCount++;
                }
            }
        }
    }
}
