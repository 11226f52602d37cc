/*
 * Fires a stream of wind projectiles that the player can steer by holding the skill input. A
 * stopwatch spawns one projectile per tick, or three side by side in the ultimate; otherwise the
 * first tick adds a burst of four. Each projectile is kept in sbList. HandleTracking bends every
 * live projectile toward the current input each frame. ConcludeSkill keeps the state alive while
 * the button is held and projectiles remain.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Player
{
    public class UseSonicBoom : ProjectileAttackState
    {
        int atkStopwatchID;
        bool atkStarted, firstSpawn;
        Vector2 spawnPosition, perpendVec;
        Projectile currentSB;
        /// <summary>
        /// resetOnHit is copied into each projectile's disableOnHit; SetEmpowered turns it off
        /// while empowered.
        /// </summary>
        bool isTracking, resetOnHit = true;
        string skillStr;
        int itr;
        List<Projectile> sbList = new List<Projectile>();
        public static string staticID = nameof(UseSonicBoom);

        public UseSonicBoom(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            startCooldownOnEnter = false;
            SetAnimTimes(0.18f, 0.2f, 0.3f, 0.5f, 0.6f, 1f);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            resetOnHit = !IsEmpowered;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            atkStarted = false;
            firstSpawn = true;
            isTracking = true;
            sbList.Clear();
            // skillStr is the input button name for this slot, read in ConcludeSkill to tell
            // whether the skill is still held.
            skillStr = "Skill" + SetSkillSlot();
        }

        public override void ExecuteSkill()
        {
            if (!atkStarted)
            {
                atkStarted = true;
                // The stopwatch runs twelve ticks at a 0.05 interval.
                atkStopwatchID = ChaosStopwatch.Begin(0f, true, 0.05f, 12);
                parent.overheadPrompt.DisplayPrompt("Slot" + skillSlot, false, false);
                CameraController.ShakeCamera(0.25f);
            }
            switch (ChaosStopwatch.CheckInterval(atkStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                    // Projectiles spawn 0.6 input-lengths ahead of the attack origin; the ultimate
                    // adds one on each side, offset by the perpendicular.
                    spawnPosition = (Vector2)parent.attackOriginTrans.position + inputVector * 0.6f;
                    CreateSonicBoom(spawnPosition);
                    if (isUltimate)
                    {
                        perpendVec = Globals.GetPerpendicular(inputVector, true);
                        CreateSonicBoom(spawnPosition + perpendVec);
                        CreateSonicBoom(spawnPosition - perpendVec);
                    }
                    else if (firstSpawn)
                    {
                        // Outside the ultimate, only the first tick adds the burst of four, so
                        // that tick spawns five projectiles in all.
                        firstSpawn = false;
                        CreateSonicBurst(spawnPosition);
                    }
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animExecTime);
                    break;
            }
            // Steering runs on every execution frame, including the frames between ticks.
            HandleTracking();
        }

        public override void ConcludeSkill()
        {
            // Tracking continues only while the skill button is held, and HandleTracking also ends
            // it when no projectile is left. Once tracking has stopped, the next call concludes
            // normally.
            if (isTracking)
            {
                isTracking = parent.inputDevice.GetButton(skillStr);
                HandleTracking();
            }
            else
                base.ConcludeSkill();
        }

        public override void OnExit()
        {
            base.OnExit();
            sbList.Clear();
            parent.overheadPrompt.HidePrompt();
        }

        void CreateSonicBurst(Vector2 givenPos)
        {
            for (int i = 0; i < 4; i++)
                CreateSonicBoom(givenPos);
        }

        void CreateSonicBoom(Vector2 givenPos)
        {
            // Random.insideUnitCircle scatters each spawn up to one unit from the given point.
            currentSB = CreateProjectile(SonicBoom.Prefab, givenPos + Random.insideUnitCircle);
            currentSB.disableOnHit = resetOnHit;
            FireProjectile(currentSB, inputVector, true, 10, 3f, "GaleBoomerang");
            sbList.Add(currentSB);
            SoundManager.PlayAudioWithDistance("WindArrowStart", parent.transform.position, null, 24, -1, 1.1f);
            PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect").Emit(1, currentSB.transform.position, ParticleEffectOverrides.StartColorAlpha0p25);
        }

        void HandleTracking()
        {
            if (!isTracking)
                return;
            // A dash can still cancel the state while the player is steering.
            CancelToDash(false);
            inputVector = parent.GetInputVector(!skillExecuted);
            isTracking = false;
            // Each surviving projectile's direction gains 20% of the input and is renormalized;
            // moveVector (1,0) with input (0,1) becomes about (0.98,0.20). isTracking stays true
            // only if at least one entry is non-null.
            for (itr = sbList.Count - 1; itr > -1; itr--)
            {
                if (sbList[itr] == null)
                    continue;
                sbList[itr].moveVector = (sbList[itr].moveVector + (inputVector * 0.2f)).normalized;
                isTracking = true;
            }
        }
    }
}
