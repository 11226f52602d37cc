/*
 * A loot enemy that wanders near its spawn point and has to be killed within a hurt window: each
 * time the hurt state ends, Reset restores full health and moves it back to myOrigin. Idle leads
 * to Roam, or to GoBack when the enemy is farther than maxRoamDistance from myOrigin. Damage taken
 * outside Hurt and Dead switches to Hurt, which lengthens its own timer on repeat hits and then
 * hands off to Taunt. Death holds a hurt frame, plays the dead animation, and drops gold and a
 * skill once, using the lootPosition that StartLightShow sets.
 */
using Chaos;
using System.Collections;
using UnityEngine;

public class Pinata : Enemy
{
    private Vector2 lootPosition;
    private HealthBar healthBar;
    /// <summary>
    /// Idle compares the straight-line distance to myOrigin against this value to choose between
    /// GoBack and Roam.
    /// </summary>
    protected float maxRoamDistance = 6f;
    /// <summary>
    /// 250 is only a default; Start replaces it with the scaled value, and Reset restores health to
    /// it.
    /// </summary>
    private int startingHealthValue = 250;
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new PinataIdleState("Idle", fsm, this));
        fsm.AddState(new PinataTauntState("Taunt", fsm, this));
        fsm.AddState(new PinataRoamState("Roam", fsm, this));
        fsm.AddState(new PinataGoBackState("GoBack", fsm, this));
        fsm.AddState(new PinataHurtState("Hurt", fsm, this));
        fsm.AddState(new PinataDeadState("Dead", fsm, this));
        fsm.ChangeState(fsm.defaultStateName);
    }
    public override void Start()
    {
        // Health scales with difficulty and then with coop: DifficultyValue 0.5 gives Lerp 300,
        // and coop makes that 300 × 1.5 = 450; FloorToInt drops any fraction.
        startingHealthValue = Mathf.FloorToInt(Mathf.Lerp(250f, 350f, DifficultyValue) * (GameController.coopOn ? 1.5f : 1f));
        health.healthStat.SetInitialBaseValue(startingHealthValue);
        base.Start();
        healthBar = Globals.ChaosInst<HealthBar>(HealthBar.Prefab);
        healthBar.parentTrans = base.transform;
        healthBar.parentHealth = health;
        healthBar.SetBarDimensions(0.44f, 0.56f, 0.45f, 0.46f);
        // Removing the handler before adding it keeps a single subscription even if Start runs
        // again on this object.
        health.takeDamageActualHandlers -= OnTakeDamage;
        health.takeDamageActualHandlers += OnTakeDamage;
        CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.PinataRoom, transform.position, transform.parent, 1f, -1f);
    }
    public void Reset()
    {
        // Portal effects play at the current spot and again at myOrigin after the move. Health
        // goes back to startingHealthValue, so damage dealt in a hurt window that did not finish
        // the kill is lost.
        Player.SpawnAllyPortal(transform.position, .75f, true);
        health.healthStat.CurrentValue = startingHealthValue;
        transform.position = myOrigin;
        Player.SpawnAllyPortal(transform.position, .75f, true);
    }
    public void OnTakeDamage(AttackInfo givenInfo, Entity givenEnt)
    {
        // Damage during Hurt or Dead does not trigger a state change, so hits in the hurt window
        // do not start it over and a dead pinata is not pulled back into Hurt.
        if (fsm.currentStateName != "Hurt" &&
            fsm.currentStateName != "Dead")
        {
            fsm.ChangeState("Hurt");
        }
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        // The null check lets teardown finish when health was never set.
        if (health != null)
        {
            health.takeDamageActualHandlers -= OnTakeDamage;
        }
    }
    public void PlayDeathEffect()
    {
        // Only a pinata that drops loot runs the light show, and that coroutine is the only code
        // here that sets lootPosition, which EnemyDropLoot uses for the gold, sound and confetti.
        if (dropLoot)
        {
            StartCoroutine(StartLightShow());
        }
    }
    public IEnumerator StartLightShow()
    {
        spriteRenderer.material = Globals.SpriteUnlitMaterial;
        spriteRenderer.material.SetFloat("_FlashAmount", 1f);
        // The point sits half a unit above the sprite; the beams and the later loot drop are
        // centred here.
        lootPosition = spriteRenderer.transform.position + new Vector3(0f, 0.5f, 0f);
        yield return null;
        int beamCount = 3;
        bool initialBeams = true;
        float lerpMod = 1f;
        SoundManager.PlayAudioWithDistance("LightBeamWindup", transform.position, null, 24, 0.55f);
        // Beams keep spawning until 85% of the animation has played. The first pass spawns 3
        // beams, and later passes spawn 1 or 2 because integer Random.Range excludes its upper
        // bound.
        while (!anim.AnimPlayed(0.85f))
        {
            if (!initialBeams)
            {
                beamCount = Random.Range(1, 3);
            }
            else
            {
                initialBeams = false;
            }
            for (int i = 0; i < beamCount; i++)
            {
                PoolManager.GetPoolItem<AnimEffect>("LightBeam").Play(lootPosition, string.Empty, Random.Range(0f, 0.15f), default(Vector2), Random.Range(0.5f, 1.25f), 1f, new Vector3?(new Vector3(0f, 0f, Random.Range(0f, 360f))));
            }
            // Waits shrink as the animation advances. At animation time 0 a wait is 0.02–0.15, and
            // at time 1 it is halved to 0.01–0.075. Lerp clamps the time to 0..1.
            lerpMod = Mathf.Lerp(1f, 0.5f, anim.GetAnimTime());
            yield return new WaitForSeconds(Random.Range(0.02f, 0.15f) * lerpMod);
        }
    }
    public void PlayRunEffect()
    {
        PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(2, hurtBoxTransform.position, ConfettiEffect.PinataMinMaxGradient, ConfettiEffect.SmallCircleOverride);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(6, 0.02f, 0.1f, -1f, transform.position);
        SoundManager.PlayAudioWithDistance("Thud", transform.position);
    }
    public class PinataTauntState : State<Pinata>
    {

        private string tauntDialogID = "PinataTaunt";
        private int tauntDialogCount = 3;
        /// <summary>
        /// The taunt animation runs until tauntStopwatch stops, and the dialog is gated by
        /// cdStopwatch, so it shows at most once per cooldown however often Taunt is entered.
        /// </summary>
        private ChaosQuickStopwatch tauntStopwatch = new ChaosQuickStopwatch(2f);
        private ChaosQuickStopwatch cdStopwatch = new ChaosQuickStopwatch(8.5f);
        public PinataTauntState(string newName, FSM newFSM, Pinata newEnt) : base(newName, newFSM, newEnt)
        {
        }
        public override void OnEnter()
        {
            parent.anim.Play("Taunt");
            tauntStopwatch.IsRunning = true;
            if (!DialogManager.dialogInProgress &&
                !cdStopwatch.IsRunning)
            {
                cdStopwatch.IsRunning = true;
                // Integer Random.Range excludes its maximum, so tauntDialogCount + 1 picks an
                // index from 0 to 3, which gives four choices.
                GameUI.dialogManager.DisplayDialog(tauntDialogID, Random.Range(0, tauntDialogCount + 1), string.Empty, string.Empty, string.Empty, true);
            }
        }
        public override void Update()
        {
            if (!tauntStopwatch.IsRunning)
            {
                fsm.ChangeState(fsm.defaultStateName);
            }
        }
        public override void OnExit()
        {
            // Only the taunt's own dialog is closed, so a different dialog that replaced it stays
            // open.
            if (DialogManager.currentDialogID == tauntDialogID)
            {
                GameUI.dialogManager.ResetDialog(tauntDialogID);
                GameUI.dialogManager.Deactivate(false);
            }
        }
    }
    public class PinataIdleState : State<Pinata>
    {
        private int idleStopwatchID;
        private float idleDuration = 2f;
        public PinataIdleState(string newName, FSM newFSM, Pinata newEnt) : base(newName, newFSM, newEnt)
        {
        }
        public override void OnEnter()
        {
            parent.anim.Play("Idle");
            // Idle lasts idleDuration plus Random.value, which is 2 to 3.
            idleStopwatchID = ChaosStopwatch.Begin(idleDuration + Random.value, false, 0f);
        }
        public override void Update()
        {
            if (ChaosStopwatch.Check(idleStopwatchID))
            {
                // For example, at 7 units from myOrigin it goes back; at 5 units it roams again.
                if (Vector2.Distance(parent.transform.position, parent.myOrigin) > parent.maxRoamDistance)
                {
                    fsm.ChangeState("GoBack");
                }
                else
                {
                    fsm.ChangeState("Roam");
                }
            }
        }
    }
    public class PinataRoamState : State<Pinata>
    {
        private int roamStopwatchID;
        private float roamDuration = 1f;
        private Vector2 currentPosition;
        private Vector2 originPosition;
        private Vector2 originVector;
        private float randRange = 2f;
        private Vector2 roamVector;
        public PinataRoamState(string newName, FSM newFSM, Pinata newEnt) : base(newName, newFSM, newEnt)
        {
        }
        public override void OnEnter()
        {
            // A roam lasts roamDuration plus Random.value, which is 1 to 2.
            roamStopwatchID = ChaosStopwatch.Begin(roamDuration + Random.value, false, 0f);
            originPosition = parent.myOrigin;
            currentPosition = parent.transform.position;
            originVector = (originPosition - currentPosition).normalized;
            // The aim point lies randRange beyond myOrigin on the side away from the pinata, and
            // Randomize then scatters it. From (4,0) with origin (0,0), originVector is (-1,0) and
            // the point is (-2,0), so roaming heads back through the origin. When standing on the
            // origin, originVector normalizes to zero and the point is the origin itself.
            roamVector = (originPosition + (originVector * randRange)).Randomize(1f, randRange, 1f) - currentPosition;
            roamVector = roamVector.normalized;
            parent.movement.moveVector = roamVector;
            parent.FaceTarget(currentPosition + roamVector, parent.animFacingDirections, false);
            parent.anim.Play("Move");
        }
        public override void Update()
        {
            // Movement is applied every frame along the moveVector fixed in OnEnter, so the
            // direction does not change during a roam.
            parent.movement.MoveToMoveVector(0f, false);
            if (ChaosStopwatch.Check(roamStopwatchID))
            {
                fsm.ChangeState(fsm.defaultStateName);
            }
        }
        public override void OnExit()
        {
            // Movement stops on every exit, including when Hurt interrupts the roam.
            parent.movement.EndMovement();
        }
    }
    public class PinataGoBackState : State<Pinata>
    {
        public PinataGoBackState(string newName, FSM newFSM, Pinata newEnt) : base(newName, newFSM, newEnt)
        {
        }
        public override void OnEnter()
        {
            parent.anim.Play("Move");
            // The stored path request ID is set to -1 on every entry, before
            // MoveToTargetOrFollowPath is called toward myOrigin each frame.
            parent.requestPathStopwatchID = -1;
        }
        public override void Update()
        {
            parent.MoveToTargetOrFollowPath(false, parent.transform.position, parent.myOrigin, 999f, .5f, "Move");
        }
    }

    public class PinataHurtState : Entity.HurtState
    {
        public Pinata parent;
        public float baseHurtDuration;
        public float maxHurtDuration;
        public float stunOverrideValue = 2f;
        public float durationIncreaseMultiplier = 1f;

        public int hitCounter;
        public int hurtStopwatchID;
        public AttackInfo lastAttackInfo;

        /// <summary>
        /// The token check runs at most once for each run of this stopwatch (built with 5); entries
        /// in between skip it.
        /// </summary>
        private ChaosQuickStopwatch tokenStopwatch = new ChaosQuickStopwatch(5f);
        private bool varsSet;
        public PinataHurtState(string newName, FSM newFSM, Pinata newEnt) : base(newName, newFSM, newEnt)
        {
            this.parent = newEnt;
        }
        public virtual void SetHurtVars()
        {
            // Difficulty shortens the window: DifficultyValue 0 gives 1 and 1 gives 0.875, and the
            // cap is twice that.
            baseHurtDuration = Mathf.Lerp(1f, 0.875f, parent.DifficultyValue);
            maxHurtDuration = baseHurtDuration * 2f;
        }
        public override void OnEnter()
        {
            // If no token check has run recently, active players are searched in order. The first
            // one holding "TokenPinata" loses it, Dead is queued, and this entry returns before
            // any hurt setup. Null players and inventories are skipped.
            if (!tokenStopwatch.IsRunning)
            {
                tokenStopwatch.IsRunning = true;
                foreach (Player activePlayer in GameController.activePlayers)
                {
                    if (activePlayer == null || activePlayer.inventory == null)
                    {
                        continue;
                    }
                    if (activePlayer.inventory.ContainsItem("TokenPinata"))
                    {
                        activePlayer.inventory.RemoveItem("TokenPinata", false, true);
                        fsm.QueueChangeState("Dead");
                        return;
                    }
                }
            }
            // The durations are computed on the first entry only and kept for the life of this
            // state object.
            if (!varsSet)
            {
                varsSet = true;
                SetHurtVars();
            }
            parent.anim.Play("Hurt", -1, 0f);
            PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(10, parent.hurtBoxTransform.position, ConfettiEffect.PinataMinMaxGradient, ConfettiEffect.SmallCircleOverride);
            lastAttackInfo = parent.health.lastAttack;
            // Coming from another state restarts the timer at baseHurtDuration; re-entry from Hurt
            // extends the running timer instead.
            HandleDurationIncrease(fsm.previousStateName != name);
            HandleStunEffect();
            if (parent.health != null)
            {
                parent.ApplyKnockback(lastAttackInfo);
            }
        }
        public override void Update()
        {
            // The timer ID comes from HandleDurationIncrease, which runs on every entry before
            // Update.
            exitHurtState = ChaosStopwatch.Check(hurtStopwatchID);
            if (exitHurtState)
            {
                ExitTransition();
            }
        }
        public override void ExitTransition()
        {
            hitCounter = 0;
            if (stunEffect != null)
            {
                stunEffect.Stop(true);
                stunEffect = null;
            }
            // Reset runs before Taunt, so the pinata taunts at full health back at myOrigin.
            parent.Reset();
            fsm.ChangeState("Taunt", false);
        }
        public virtual void HandleDurationIncrease(bool first = false)
        {
            if (first)
            {
                hitCounter = 1;
                hurtStopwatchID = ChaosStopwatch.Begin(baseHurtDuration);
            }
            else
            {
                if (lastAttackInfo != null &&
                    !lastAttackInfo.isStatusEffect)
                {
                    hitCounter++;
                    // Each non-status hit adds a shrinking bonus to the time left, up to
                    // maxHurtDuration. With base 1 and 0.4 left, hit two gives min(2, 1/2 + 0.4) =
                    // 0.9, and hit three adds 1/3. Status-effect damage does not extend the
                    // window.
                    hurtStopwatchID = ChaosStopwatch.Begin(Mathf.Min(maxHurtDuration, (durationIncreaseMultiplier * baseHurtDuration / hitCounter) + ChaosStopwatch.GetRemainingTime(hurtStopwatchID)));
                }
            }
        }
        public virtual void HandleStunEffect()
        {
            // One stun effect is made per hurt window and retimed to each new stopwatch ID on
            // later hits; ExitTransition stops it and clears the reference so the next window
            // makes a fresh one.
            if (stunEffect == null)
            {
                stunEffect = PoolManager.GetPoolItem<StunEffect>();
                stunEffect.fullStunOverride = stunOverrideValue;
                stunEffect.Play(hurtStopwatchID, parent.transform, Vector3.up * 3.25f);
            }
            else
            {
                stunEffect.Readjust(-1f, hurtStopwatchID);
            }
        }
    }

    public class PinataDeadState : Enemy.EnemyDeadState
    {
        private float timeScaleDelay = 0.4f;
        private bool lootDropped;
        private ChaosQuickStopwatch timeScaleTimer;
        private bool deadPlayed;
        public Pinata parent;
        public PinataDeadState(string newName, FSM newFSM, Pinata newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // The base dead audio is turned off; OnEnter plays EarthExplosion instead.
            this.playDeadEffectAudio = false;
            timeScaleTimer = new ChaosQuickStopwatch(timeScaleDelay);
        }
        public override void OnEnter()
        {
            base.OnEnter();
            AchievementManager.UnlockAchievement(Achievement.DefeatPinata, false);
            parent.movement.EndMovement();
            SoundManager.PlayAudioWithDistance("EarthExplosion", parent.transform.position);
            PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(10, parent.transform.position, ConfettiEffect.PinataMinMaxGradient);

            TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
            RunData.miscPinataRoomFound = true;
            // For the length of this timer (0.4), Update holds the hurt pose before switching to
            // the dead animation.
            timeScaleTimer.IsRunning = true;
            deadPlayed = false;
        }
        public override void Update()
        {
            base.Update();
            if (timeScaleTimer.IsRunning)
            {
                // Replaying Hurt from frame 0 every frame keeps it on its first frame until the
                // timer stops.
                parent.anim.Play("Hurt", -1, 0f);
                return;
            }
            else if (!deadPlayed)
            {
                parent.anim.Play("Dead", -1, 0f);
                deadPlayed = true;
                SoundManager.PlayAudioWithDistance("Stretch", parent.transform.position, null, 24, -1f, SoundManager.StandardPitchRange);
                return;
            }

            if (animPlayed &&
                parent.dropLoot)
            {
                EnemyDropLoot();
            }
        }
        public override void EnemyDropLoot()
        {
            // Update calls this every frame once the animation has played; lootDropped limits the
            // drop to one, and no drop happens before isDead is set.
            if (!isDead ||
                lootDropped)
            {
                return;
            }
            lootDropped = true;
            // Gold is truncated: DifficultyValue 0.5 gives 75, and 0.33 gives 66.5, which becomes
            // 66.
            LootManager.DropGold(parent.lootPosition, (int)Mathf.Lerp(50f, 100f, parent.DifficultyValue));
            LootManager.DropSkill(parent.transform.position, 1);
            SoundManager.PlayAudioWithDistance("TreasureFare", parent.lootPosition);

            PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(75, parent.lootPosition, ConfettiEffect.PinataMinMaxGradient);
        }
    }
}
