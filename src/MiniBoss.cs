/*
 * Builds the mini-boss enemy on top of Enemy: its health scales with difficulty, and it gets a
 * health bar, a pooled aura and an armor outline. AllowHurtState is the single switch between
 * armored (no hurt state, no knockback, outline flashing) and vulnerable, and the nested states
 * flip it as control moves between them. The ready state waits out a windup and then hands control
 * to the exit logic. The hurt state turns repeated hits into a growing stun timer and a combo
 * count, and the regen state shields the boss while it heals. The dead state also kills everything
 * the boss summoned. Static delegates let other code react to any mini-boss spawning or finishing
 * a combo.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;

public class MiniBoss : Enemy {
    private const int BaseHealthValue = 750;
    private const int DiffHealthInc   = 75;
	
    /// <summary>
    /// These are static, so handlers stay registered across every mini-boss instance; they are
    /// invoked only when non-null.
    /// </summary>
    public static MiniBossSpawnEvent globalMiniBossSpawnEventHandlers;
    public static MiniBossComboEvent miniBossComboEventHandlers;

    [HideInInspector]
    public EnemyHealthBar healthBar;
    [HideInInspector]
    public string bossDisplayName = string.Empty;

    [HideInInspector]
    public MiniBossAura auraEmitter;

    protected List<Entity> summonedEnemies = new List<Entity>();
    [HideInInspector]
    public List<Entity> summonedLaserOrbs  = new List<Entity>();
	public static int miniBossPaletteIndex = 3;

    protected const int miniBossAuraEmitRate = 2;

    [HideInInspector]
    public bool isFinalRoom = false;

    /// <summary>
    /// A single modifier instance is reused, so AllowHurtState can switch it on and off on both
    /// ignore stats without stacking copies.
    /// </summary>
    BoolVarStatMod bossIgnoreMod = new BoolVarStatMod("BossIgnoreMod", true);

	public delegate void MiniBossSpawnEvent(MiniBoss miniBoss);
    public delegate void MiniBossComboEvent(MiniBoss miniBoss, int comboCount);
	
    public class MiniBossReadyState : State<MiniBoss> {
        public string animName = string.Empty;
        public int readyStopwatchID;

        public MiniBossReadyState(string newName, FSM newFSM, MiniBoss newEnt) : 
            base(newName, newFSM, newEnt) {
        }

        public override void OnEnter() {
            if(animName != string.Empty) {
                parent.anim.PlayDirectional(animName);
            }

            // Mathf.Lerp clamps DifficultyValue to 0..1, so the base windup runs from 0.75 s down
            // to 0.5 s before the skill multiplier; for example, DifficultyValue 0.5 gives 0.625 s
            // times WindupMultiStat.
            readyStopwatchID = ChaosStopwatch.Begin(Mathf.Lerp(0.75f, 0.5f, parent.DifficultyValue) * Enemy.SkillState.WindupMultiStat.CurrentValue);
            // Entering the windup re-arms the boss, so hits during it neither interrupt nor knock
            // it back.
            parent.AllowHurtState(false);
        }

        public override void Update() {
            if(ChaosStopwatch.Check(readyStopwatchID)) {
                parent.HandleExitTransitions(false);
            }
        }

    }

    public class MiniBossHurtState : Enemy.EnemyHurtState {
        public string animName = "Hurt";
        public float baseHurtDuration;
        public float maxHurtDuration;
        public float durationIncreaseMultiplier = 0.75f;
        public float stunOverrideValue = 2f;
        public float hitToDmgRatio = 0.02f;
        public int hurtStopwatchID;
        public int minComboCount = 5;
        public AttackInfo lastAttackInfo;
        public NumVarStatMod kbMod;
        public int hitCounter;

        public MiniBoss parent;

        /// <summary>
        /// SetHurtVars runs on the first OnEnter only, so the knockback mod is added to the stat a
        /// single time and the durations read the difficulty values current at that moment.
        /// </summary>
        bool varsSet = false;

        public MiniBossHurtState(string newName, FSM newFSM, MiniBoss newEnt) : 
            base(newName, newFSM, newEnt) {
            parent = newEnt;
            // Override modifier that limits the boss's knockback stat to 0.25 while it is applied.
            kbMod = new NumVarStatMod("BossKnockback", 0.25f, 10, VarStatModType.Override, false);
            Reset();
        }

        public virtual void SetHurtVars() {
            // With DifficultyValue 0 and a multiplier of 1, a first hit stuns for 1 s and stacked
            // hits cap at 2 s; at DifficultyValue 1 the values are 0.625 s and 1.25 s.
            baseHurtDuration = Mathf.Lerp(1f, 0.625f, parent.DifficultyValue) * Boss.BaseHurtDurationMultiplier.CurrentValue;
            maxHurtDuration = baseHurtDuration * 2f;

            parent.health.knockbackModifierStat.AddMod(kbMod);
        }

        public override void OnEnter() {
            if(!varsSet) {
                varsSet = true;
                SetHurtVars();
            }

            if(animName != string.Empty) {
                parent.anim.Play(animName);
            }

            PlayHurtAudio();
            lastAttackInfo = parent.health.lastAttack;
            // Entering from a different state starts a new combo; re-entering from this same hurt
            // state counts as a follow-up hit that extends the existing timer.
            HandleDurationIncrease(fsm.previousStateName != name);
            HandleStunEffect();

            if(parent.health != null) {
                parent.ApplyKnockback(lastAttackInfo);
            }

            // The running combo count is shown on screen once it reaches minComboCount, except in
            // boss rush mode.
            if(!Level.isBossRushMode && hitCounter >= minComboCount) {
                GameUI.BroadcastNoticeMessage(hitCounter + TextManager.GetUIText("bossRoom-comboCounter"), 3f);
            }
        }

        public override void Update() {
            exitHurtState = ChaosStopwatch.Check(hurtStopwatchID);

            if(exitHurtState) {
                // The combo is announced and reported to listeners only when the stun finally runs
                // out, using the final hit count; 50 or more hits also unlock an achievement.
                if(hitCounter >= minComboCount) {
                    GameController.stageTitleUI.AnnounceCombo(hitCounter);
                    if(hitCounter >= 50) {
                        AchievementManager.UnlockAchievement(Achievement.HitSpellCombo);
                    }
                    if(miniBossComboEventHandlers != null) {
                        miniBossComboEventHandlers(parent, hitCounter);
                    }
                }
                
                ExitTransition();
            }
        }

        public override void OnExit() {
            // Moving from hurt to hurt keeps the combo and the stun effect; any other next state
            // clears them and re-arms the boss.
            if(!parent.fsm.nextStateName.Contains("Hurt")) {
                Reset();
            }
        }

        public override void ExitTransition() {
            // The Ready state is used when registered, so the boss winds up again before acting;
            // otherwise the generic exit logic picks the next state.
            if(fsm.HasState("Ready")) {
                fsm.ChangeState("Ready", false);
            }
            else {
                parent.HandleExitTransitions(false);
            }
        }

        public virtual void Reset() {
            hitCounter = 0;
            parent.AllowHurtState(false);
            if(stunEffect != null) {
                // The argument is false when the next state is a Dead or Fall state; the reference
                // is then dropped so the next hit fetches a fresh effect.
                stunEffect.Stop(!parent.fsm.nextStateName.Contains("Dead") && !parent.fsm.nextStateName.Contains("Fall"));
                stunEffect = null;
            }
        }

        /// <summary>
        /// Each extra hit adds less time: with base 1 s, multiplier 0.75, a second hit and 0.4 s
        /// remaining, the new timer is 0.75 * 1 / 2 + 0.4 = 0.775 s, never more than
        /// maxHurtDuration. Status-effect hits and a null attack still add time but do not raise
        /// the count.
        /// </summary>
        public virtual void HandleDurationIncrease(bool first = false) {
            if(first) {
                hitCounter = 1;
                hurtStopwatchID = ChaosStopwatch.Begin(baseHurtDuration);
            }
            else {
                if(lastAttackInfo != null && !lastAttackInfo.isStatusEffect) {
                    hitCounter++;
                }
                hurtStopwatchID = ChaosStopwatch.Begin(
                    Mathf.Min(maxHurtDuration, (durationIncreaseMultiplier * baseHurtDuration / hitCounter) 
                    + ChaosStopwatch.GetRemainingTime(hurtStopwatchID)));
            }
        }

        /// <summary>
        /// The first hit takes a pooled stun effect 3.25 units above the boss and ties it to the
        /// hurt stopwatch; later hits only retarget the existing effect to the restarted stopwatch.
        /// </summary>
        public virtual void HandleStunEffect() {
            if(stunEffect == null) {
                stunEffect = PoolManager.GetPoolItem<StunEffect>();
                stunEffect.fullStunOverride = stunOverrideValue;
                stunEffect.Play(hurtStopwatchID, parent.transform, Vector3.up * 3.25f);
            }
            else {
                stunEffect.Readjust(-1f, hurtStopwatchID);
            }
        }
    }

    /// <summary>
    /// On death the aura stops and the armor drops, then every summoned enemy and laser orb still
    /// alive is forced to zero health and queued into its own Dead state; null entries are skipped.
    /// </summary>
    public class MiniBossDeadState : Enemy.EnemyDeadState {
        public MiniBoss parent;

        public MiniBossDeadState(string newName, FSM newFSM, MiniBoss newEnt) : 
            base(newName, newFSM, newEnt) {
            parent = newEnt;
        }

        public override void OnEnter() {
            if(parent.auraEmitter != null) {
                parent.auraEmitter.Stop();
            }

            parent.AllowHurtState(true);

            base.OnEnter();

            foreach(Entity ent in parent.summonedEnemies) {
                if(ent == null) continue;
                ent.health.CurrentHealthValue = -1;
                ent.fsm.QueueChangeState("Dead");
            }

            foreach(Entity ent in parent.summonedLaserOrbs) {
                if(ent == null) continue;
                ent.health.CurrentHealthValue = -1;
                ent.fsm.QueueChangeState("Dead");
            }
        }
    }

    /// <summary>
    /// Heals once health falls under 75 percent, at 8 plus 2 per difficulty level every 0.25 s
    /// (difficulty 3 gives 14 per tick, 56 per second), while an override shield of 100 is applied.
    /// </summary>
    public class MiniBossRegenState : Enemy.RegenState {
        public int shieldValue = 100;
        NumVarStatMod shieldMod;
        float baseCDTime;

        public MiniBoss parent;

        public MiniBossRegenState(string newName, FSM newFSM, MiniBoss newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : 
            base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
            parent = newEnt;
            healThreshold = 0.75f;
            healthPerInterval = 8 + GameController.CurrentDifficulty * 2;
            intervalTime = 0.25f;
            baseCDTime = newCD;
            shieldMod = new NumVarStatMod("FinalBossShield", shieldValue, 10, VarStatModType.Override, true);
        }

        public override void OnEnter() {
            // The boss is left vulnerable to hurt states while regenerating, so only the shield
            // absorbs damage.
            parent.AllowHurtState(true);
            base.OnEnter();
            parent.health.shieldStat.AddMod(shieldMod);

            SoundManager.PlayAudioWithDistance("ChaosBarrier", parent.transform.position);
        }

        public override void OnExit() {
            base.OnExit();
            // The cooldown restarts from the constructor's value each time the state is left.
            StartCooldown(baseCDTime);
        }
        
        public override void ExitTransition() {
            // Leaving regen re-arms the boss and removes the shield modifier; the current shield
            // is zeroed so leftover shield does not carry over.
            base.ExitTransition();
            parent.AllowHurtState(false);
            parent.health.shieldStat.RemoveMod(shieldMod);
            parent.health.shieldStat.CurrentValue = 0f;
        }
    }

    public override void Awake() {
        // The flag comes from the scene name and is set before base.Awake runs; the summon states
        // later read it.
        isFinalRoom = (Application.loadedLevelName.Contains("FinalBoss"));
        base.Awake();
    }

    public override void InitComponents() {
        base.InitComponents();
        health.ignoreSlow.Modify(Health.baseIgnoreMod);
        health.ignoreFreeze.Modify(Health.baseIgnoreMod);
        
        // Overrides the health stat to 750 plus 75 per difficulty level, so difficulty 2 gives 900
        // HP.
        health.healthStat.AddMod(new NumVarStatMod("MiniBossHP", BaseHealthValue + DiffHealthInc * GameController.CurrentDifficulty, 10, VarStatModType.Override, true));
        healthBar = Globals.ChaosInst<EnemyHealthBar>(EnemyHealthBar.Prefab);
        healthBar.Claim(this);
        
        // The bar is claimed for this boss and named while inactive, then faded in.
        healthBar.gameObject.SetActive(false);
        healthBar.SetName(bossDisplayName);
        healthBar.FadeIn();
    }
	
    public override void Start() {
        base.Start();
        targetGroup = GameController.players;
        onlyTargetPlayers = true;
        chestLootTableID = "TreasureChestMiniBoss";
        // A mask of 0 selects no layers for the line-of-sight check.
        lineOfSightLayerMask = 0;
		
        if(spriteRenderer.material.HasProperty("_PaletteCount")) {
            int paletteCount = (int)spriteRenderer.material.GetFloat("_PaletteCount");
            // The mini-boss palette is only applied if the material has more palettes than the
            // element palettes plus one, so materials without it keep their default.
            if(paletteCount > EnemyElementCount + 1) {
                spriteRenderer.material.SetFloat("_PaletteIndex", miniBossPaletteIndex);
                paletteIndex = miniBossPaletteIndex;
            }
        }

        auraEmitter = PoolManager.GetPoolItem<MiniBossAura>("MiniBossAura");
        StartAura();
        SetOutlineColor(true);

        // Listeners are notified last, after palette, aura and outline are set up.
        if(globalMiniBossSpawnEventHandlers != null) {
            globalMiniBossSpawnEventHandlers(this);
        }
    }

    public virtual void StartAura() {
        auraEmitter.Play(miniBossAuraEmitRate, transform.position, hurtBoxTransform);
    }

    /// <summary>
    /// Passing true lets hurt states and knockback through and clears the outline; passing false
    /// arms the boss and flashes the outline. Becoming vulnerable also bursts 15 armor particles,
    /// unless the skip flag is set or the current state is a Dead state.
    /// </summary>
    public virtual void AllowHurtState(bool status = true, bool skipBreakEffect = false, bool skipOutline = false) {
        if(health == null) {
            return; //For Debug Reset.
        }

        health.ignoreHurtVarStat.Modify(bossIgnoreMod, !status);
        health.ignoreKnockbackVarStat.Modify(bossIgnoreMod, !status);
        health.flashRedOnHit = status;
        health.faceHurtDirection = status;

        if(!skipOutline) {
            SetOutlineColor(!status);
        }

        if(status && !skipBreakEffect && !fsm.currentStateName.Contains("Dead")) {
            PoolManager.GetPoolItem<ParticleEffect>("ArmorDissipateEffect").Emit(15, transform.position);
        }
    }

    public virtual void SetOutlineColor(bool status) {
        // Any running outline flash is stopped first, so a new flash or a clear never races an
        // older coroutine.
        if(armorFlashInCoroutine != null) {
            StopCoroutine(armorFlashInCoroutine);
        }

        if(spriteRenderer != null) {
            if(status) {
                armorFlashInCoroutine = StartCoroutine(FlashInOutline(armorCastColor, armorCastColor2));
            }
            else {
                spriteRenderer.material.SetColor("_OutlineColor", Color.clear);
                spriteRenderer.material.SetColor("_OutlineColor2", Color.clear);
            }
        }
    }

    void OnDestroy() {
        // The aura is a pooled item, so it is stopped explicitly when the boss is destroyed.
        if(auraEmitter != null) {
            auraEmitter.Stop();
        }
    }

}
