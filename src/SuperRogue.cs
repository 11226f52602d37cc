/*
 * A mini-boss enemy that cycles through stealth, teleport, shuriken and regen skills and summons
 * Rogue clones to fight beside it. Nested state classes are registered in InitFSM, and they drive
 * each other by changing the shared FSM. Hurt and stealth both route through the boss's
 * AllowHurtState override, which ignores its arguments while stealthed. Clones live in cloneList;
 * SummonClone spawns or recycles them up to maxCloneCount, and DestroyClones kills them when the
 * boss dies or its hurt duration is first increased.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Chaos;
using Rewired;
using Chaos.AnimatorExtensions;
using Chaos.ListExtensions;

public class SuperRogue : MiniBoss
{
    protected SuperRogueStealthState stealthState;
    protected SuperRogueAttackState attackState;
    protected SuperRogueHurtState hurtState;
    protected SkillState teleportState;
    protected SkillState regenState;

    /// <summary>
    /// A single instance is added to the health stat of every newly spawned clone in SummonClone.
    /// </summary>
    NumVarStatMod cloneHealthMod = new NumVarStatMod("RogueClone", 5.0f, 10, VarStatModType.Override, false);

    protected List<Rogue> cloneList = new List<Rogue>();
    /// <summary>
    /// Only the starting value; each stealth entry resets it to 3 or 4.
    /// </summary>
    protected int maxCloneCount = 2;

    /// <summary>
    /// False before InitFSM has built the stealth state, so the overrides below can be called
    /// early.
    /// </summary>
    protected bool IsStealthed => stealthState != null && stealthState.isStealthed;

    public class SuperRogueHurtState: MiniBossHurtState
    {
        public SuperRogue parent;

        public SuperRogueHurtState (string newName, FSM newFSM, SuperRogue newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            // Re-entering Hurt from Hurt skips the stealth break and teleport escape and goes
            // straight to the base hurt behaviour.
            if (fsm.previousStateName != this.name)
            {
                if (parent.stealthState != null && parent.IsStealthed)
                    parent.stealthState.EndStealth();

                // If teleport is ready and the closest target is at least its minimum activation
                // radius away, the boss escapes instead of being hurt; returning here skips
                // base.OnEnter entirely.
                if (parent.teleportState != null && parent.teleportState.IsReady() && (Vector2.Distance(parent.closestTargetInfo.position, parent.transform.position) >= parent.teleportState.minActivationRadius))
                {
                    fsm.ChangeState(parent.teleportState.name);
                    parent.AllowHurtState(false, true);
                    return;
                }
            }

            base.OnEnter();
        }

        public override void HandleDurationIncrease(bool first = false)
        {
            base.HandleDurationIncrease(first);

            // Only the first increase of the hurt duration destroys the clones; later extensions
            // leave cloneList alone.
            if (first)
                parent.DestroyClones();
        }
    }

    public class SuperRogueDeadState: MiniBossDeadState
    {
        public SuperRogue parent;

        public SuperRogueDeadState (string newName, FSM newFSM, SuperRogue newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Runs after the base death logic so every clone queues its own Dead state.
            parent.DestroyClones();
        }
    }

    public class SuperRogueAttackState: AttackStateRotational
    {
        bool hurtStateAllowed = false;
        bool firstFrame;

        public bool stealthAttack = false;

        public SuperRogue parent;

        public SuperRogueAttackState (string newName, FSM newFSM, SuperRogue newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        
        public override void OnEnter()
        {
            base.OnEnter();
            hurtStateAllowed = false;
            firstFrame = true;
        }

        public override void Update()
        {
            base.Update();

            // The animation check is skipped on the first Update after entry, so AnimPlayed is
            // first read one frame later.
            if (firstFrame)
            {
                firstFrame = false;
                return;
            }

            // Opens the hurt window once per entry after AnimPlayed(0.8f); stealthAttack is passed
            // as skipBreakEffect, so an attack that began from stealth opens it without the break
            // effect.
            if (!hurtStateAllowed && parent.anim.AnimPlayed(0.8f))
            {
                hurtStateAllowed = true;
                parent.AllowHurtState(true, stealthAttack);
            }
        }

        public override void ExitTransition()
        {
            // Until AnimPlayed(2.0f) is true, the state does not exit. Going to a state whose name
            // contains "Stealth" closes the hurt window without drawing the outline.
            if (parent.anim.AnimPlayed(2.0f))
            {
                parent.AllowHurtState(false, false, parent.fsm.nextStateName.Contains("Stealth"));
                base.ExitTransition();
            }
        }

        public override void OnExit()
        {
            // Reset so the flag only applies to the attack during which stealth was dropped.
            stealthAttack = false;
            base.OnExit();
        }
    }

    public class SuperRogueStealthState: StealthState
    {
        Vector2 spawnPosition;

        int cloneCount = 3;

        public SuperRogue parent;

        public SuperRogueStealthState (string newName, FSM newFSM, SuperRogue newEnt, 
                                     int newReq, int newPriority, 
                                     float newMin, float newMax, float newCD, bool newAuto = true) : 

                                  base (newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;

            requireLineOfSight = false;
            castingAnimName = "Stealth";

            parentSprite = parent.spriteRenderer;
            stealthDuration = 60.0f;
        }

        public override bool IsReady()
        {
            // Prevents choosing stealth again while already stealthed.
            return ((parent.IsStealthed == false) && base.IsReady());
        }

        public override void OnEnter()
        {
            // Already stealthed: start the cooldown and leave at once, with no clones or teleport.
            if (parent.IsStealthed)
            {
                StartCooldown(-1.0f);
                ExitTransition();
                return;
            }

            base.OnEnter();
            prevOutlineColor = Color.clear;

            SoundManager.PlayAudioWithDistance("RogueStealth", parent.transform.position);

            // If regen is ready, one extra clone position is used; the clone cap is raised to
            // match.
            if (parent.regenState.IsReady())
            {
                cloneCount = 4;
                parent.maxCloneCount = 4;
            }

            else
            {
                cloneCount = 3;
                parent.maxCloneCount = 3;
            }

            int circles = 3;
            // spawnCount points lie on the circle and the loop takes every third one, so
            // cloneCount evenly spaced positions are used. Example: cloneCount 3 gives 9 points;
            // with startIndex 4 the indices are 4, 7 and 10, spaced three points apart.
            int spawnCount = cloneCount * circles;

            int startIndex = Random.Range(0, spawnCount);

            Enemy.PlayTeleportSmokeEffect(parent.transform.position);

            for (int i = 0; i < spawnCount; i = i + circles)
            {
                spawnPosition = (Vector2)parent.myOrigin + (Globals.GetCirclePositionVector(spawnCount, (i + startIndex)) * 10.0f);
                // The position is pulled back along a linecast from the origin against walls and
                // obstacles, so no one is placed inside geometry.
                spawnPosition = Globals.GetLinecastVector(parent.myOrigin, spawnPosition, ChaosCollisions.layerAllWallAndObst);

                // The first position is taken by the boss itself, so only cloneCount − 1 clones
                // are summoned here, leaving one cap slot free.
                if (i == 0)
                {
                    parent.transform.position = spawnPosition;
                    Enemy.PlayTeleportSmokeEffect(parent.transform.position);
                }

                else
                    parent.SummonClone(spawnPosition, "Stealth");
            }
        }

        public override void ExitTransition()
        {
            // Leaving stealth goes to regen whenever regen is ready, instead of the normal exit.
            if (parent.regenState.IsReady())
                fsm.ChangeState(parent.regenState.name);

            else
                base.ExitTransition();
        }

        public override void ToggleStealth(bool status = false, bool ignoreFlash = false)
        {
            base.ToggleStealth(status, ignoreFlash);
            // While in Attack or Hurt, the break effect is skipped. The outline is skipped when
            // turning stealth on or while in Hurt or Dead.
            parent.AllowHurtState(true, (fsm.currentStateName.Contains("Attack") || fsm.currentStateName.Contains("Hurt")), (status || fsm.currentStateName.Contains("Hurt") || fsm.currentStateName.Contains("Dead")));

            if (status)
            {
                parent.auraEmitter.Stop();
                parent.auraEmitter.ClearAll();
            }

            else
            {
                parent.StartAura();

                if (parent.fsm.currentState == parent.attackState)
                    parent.attackState.stealthAttack = true;
            }
        }
    }

    public class SuperRogueTeleportState: RandomTeleportState
    {
        Vector2 initVector;
        Vector2 perpendVector;

        public SuperRogue parent;

        public SuperRogueTeleportState (string newName, FSM newFSM, SuperRogue newEnt, 
                                     int newReq, int newPriority, 
                                     float newMin, float newMax, float newCD, bool newAuto = true) : 

                                  base (newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;

            exitTime = 0.25f;
            spawnInitialPortal = false;
        }
        
        public override void OnEnter()
        {
            Enemy.PlayTeleportSmokeEffect(parent.transform.position);
            // Target info is refreshed before base.OnEnter, and targetPosition is then overwritten
            // with the closest target's position, so the lunge clones flank that target.
            parent.UpdateTargetInfo();
            base.OnEnter();
            parent.anim.Play("Charging");
            targetPosition = parent.closestTargetInfo.position;
            // The hurt window is closed, with no break effect or outline, for the whole teleport.
            parent.AllowHurtState(false, true, true);
        }

        public override void ExitTransition()
        {
            // Replaces the base exit: clones are summoned and the FSM always moves on to the
            // shuriken throw.
            SummonLungeClones();
            fsm.ChangeState("SuperRogueShuriken");
        }

        public void SummonLungeClones()
        {
            // If the boss stands on the target position, Unity's normalized returns a zero vector,
            // and both clones then appear at the target.
            initVector = (targetPosition - (Vector2)parent.transform.position).normalized;
            perpendVector = Globals.GetPerpendicular(initVector);

            // The two clones are placed teleportRange away on either side of the target,
            // perpendicular to the boss-to-target line, each clipped by a wall and obstacle
            // linecast.
            parent.SummonClone(Globals.GetLinecastVector(targetPosition, targetPosition + (perpendVector * teleportRange), ChaosCollisions.layerAllWallAndObst), "Lunge");
            parent.SummonClone(Globals.GetLinecastVector(targetPosition, targetPosition - (perpendVector * teleportRange), ChaosCollisions.layerAllWallAndObst), "Lunge");
        }
    }

    public class SuperRogueShurikenState: SkillState
    {
        Vector2 perpendVector;
        public SuperRogue parent;

        public SuperRogueShurikenState (string newName, FSM newFSM, SuperRogue newEnt, 
                                     int newReq, int newPriority, 
                                     float newMin, float newMax, float newCD, bool newAuto = true) : 

                                  base (newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;

            disablePowerUpEffect = true;

            castingAnimName = "Backhand";
            exitTime = 1.0f;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Replaces the windup timer started by the base with one 1.25 times the standard
            // windup.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.25f);
            SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
        }

        public override void WindupUpdate()
        {
            // Holds the casting animation on its first frame for the whole windup.
            parent.anim.Play(castingAnimName, -1, 0.0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // The hurt window opens when the throw happens and closes again in ExitTransition.
            parent.AllowHurtState(true);

            // Jumps to the middle of the backhand animation so the throw frame matches the
            // release.
            parent.anim.Play(castingAnimName, -1, 0.5f);
            perpendVector = Globals.GetPerpendicular(targetVector);

            ThrowShuriken(targetVector);
            // Summing the aim and its perpendicular gives side throws; with equal-length vectors
            // these are 45 degrees either side of the centre shuriken.
            ThrowShuriken((targetVector + perpendVector).normalized);
            ThrowShuriken((targetVector - perpendVector).normalized);
        }

        void ThrowShuriken(Vector2 givenVector)
        {
            Shuriken newShuriken = this.ChaosInst<Shuriken>(Shuriken.Prefab, parent.hurtBoxTransform.position);
            newShuriken.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            newShuriken.moveVector = givenVector;

            // A homing target is only set when closest target info exists; otherwise the shuriken
            // just follows moveVector.
            if (parent.closestTargetInfo != null)
                newShuriken.targetTrans = parent.closestTargetInfo.hurtBoxTransform;
        }

        public override void ExitTransition()
        {
            base.ExitTransition();
            
            parent.AllowHurtState(false);
        }
    }

    public Rogue SummonClone(Vector2 givenPosition, string givenStateName = "")
    {
        // Destroyed clones leave null entries in the list, which are dropped here so they don't
        // count toward the cap.
        cloneList.RemoveNullValues();
        Rogue cloneEnt;

        if (cloneList.Count < maxCloneCount)
        {
            cloneEnt = (Rogue)Spawn(Enemy.EName.Rogue, givenPosition, transform.parent, false, true);
            cloneEnt.health.healthStat.AddMod(cloneHealthMod);
            cloneEnt.summoned = true;
            // The clone shares the boss's target info object, so it starts chasing the same
            // target.
            cloneEnt.closestTargetInfo = closestTargetInfo;
            cloneList.Add(cloneEnt);
        }

        else
        {
            // At the cap, the oldest clone is recycled. Moving it to the end rotates the list, so
            // [A, B, C] becomes [B, C, A] and B is reused next.
            cloneEnt = cloneList[0];

            cloneList.Remove(cloneEnt);
            cloneList.Add(cloneEnt);

            Enemy.PlayTeleportSmokeEffect(cloneEnt.transform.position);
            cloneEnt.transform.position = givenPosition;
        }

        // A portal is spawned at the destination whether the clone is new or recycled.
        SpawnEnemyPortal(givenPosition);

        if (givenStateName != string.Empty)
        {
            // Lunge clones are forced out of stealth first. An empty state name leaves the clone's
            // current state unchanged.
            if (givenStateName == "Lunge" && cloneEnt.stealthState != null && cloneEnt.IsStealthed)
                cloneEnt.stealthState.EndStealth();

            cloneEnt.fsm.QueueChangeState(givenStateName);
        }

        return cloneEnt;
    }

    public void DestroyClones()
    {
        // The list is not cleared here; dead clones are pruned as nulls on the next SummonClone.
        foreach (Rogue cloneEnt in cloneList)
        {
            // Flash values are reset and flash-altering states are ignored before EndStealth, so
            // the clone reappears without a leftover flash.
            cloneEnt.stealthState.prevFlashColor = Color.white;
            cloneEnt.stealthState.prevFlashAmount = 0.0f;
            cloneEnt.stealthState.ignoreFlashAlteringStates = true;
            
            cloneEnt.stealthState.EndStealth();            
            cloneEnt.fsm.QueueChangeState("Dead");
        }
    }

    public override void Awake()
    {
        // Set before base.Awake so the base setup sees the localized boss name.
        bossDisplayName = TextManager.GetUIText("enemyName-minibossRogue");
        base.Awake();
    }

    public override void InitComponents()
    {
        base.InitComponents();
        // Runs after the base setup so it replaces whatever attack component that setup assigned.
        attack = transform.Find("EnemyAttackBox").GetComponent<Attack>();
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "SuperRogueAttack";

        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));

        fsm.AddState(attackState = new SuperRogueAttackState("Attack", fsm, this));
        fsm.AddState(stealthState = new SuperRogueStealthState("Stealth", fsm, this, 0, 5, 0.0f, alertRadius, 10.0f));
        // In this class, teleport is entered from the hurt state, shuriken from the teleport exit
        // and regen from the stealth exit; all three pass false as their last argument.
        fsm.AddState(teleportState = new SuperRogueTeleportState("Teleport", fsm, this, 1, 9, 4.0f, alertRadius, 12.0f, false));
        fsm.AddState(new SuperRogueShurikenState("SuperRogueShuriken", fsm, this, 1, 7, 0.0f, alertRadius, 0.0f, false));
        fsm.AddState(regenState = new MiniBossRegenState("Regen", fsm, this, 2, 3, 0.0f, 30.0f, 20.0f, false){castingAnimName = "Crouch"});

        // The laser summon state exists only in the final room.
        if (isFinalRoom)
            fsm.AddState(new MiniBossLaserSummonState(fsm, this, "Crouch"));

        fsm.AddState(new MiniBossReadyState("Ready", fsm, this){animName = "Ready"});
        fsm.AddState(new SuperRogueHurtState("Hurt", fsm, this));
        fsm.AddState(new SuperRogueDeadState("Dead", fsm, this));

        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void InitAudio()
    {
        base.InitAudio();

        attackAnimAudioPlayTime = 0.5f;
        attackAudioID = "RogueAttack";

        minPitch = 0.85f;
        maxPitch = 0.95f;
    }

    public override void AllowHurtState(bool status, bool skipBreakEffect = false, bool skipOutline = false)
    {
        // While stealthed, the arguments are ignored: hurt is allowed with both the break effect
        // and the outline skipped.
        if (IsStealthed)
            base.AllowHurtState(true, true, true);

        else
            base.AllowHurtState(status, skipBreakEffect, skipOutline);
    }

    public override void SetOutlineColor(bool status)
    {
        // While stealthed, the outline uses the stealth colour with a clear second colour, and
        // nothing is changed if there is no sprite renderer.
        if (IsStealthed)
        {
            if (spriteRenderer != null)
                SetOutlineColor(stealthState.stealthColor, Color.clear);
        }

        else
            base.SetOutlineColor(status);
    }
}
