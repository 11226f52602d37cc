/*
 * Breakable scene object built on Entity. It breaks when its state machine enters Dead, or when a
 * trigger collider named with one of two Globals contact names touches it. Awake caches child
 * colliders and sprite renderers and builds an Idle/Dead/Hurt state machine. Start gathers the
 * children under a SubObjects transform. Break is the central path: it plays the destroyed
 * animation, may hide sprites and disable colliders, plays audio, may drop loot and emits
 * particles, then breaks or destroys the sub objects. Subclasses override Break and call the base
 * version to add their own effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Destructible : Entity {
    /// <summary>
    /// Set by Break and cleared by Reset; while it is true, trigger contact is ignored.
    /// </summary>
    public bool destroyed;
    /// <summary>
    /// Seconds the Dead state waits before destroying the whole GameObject when autoDestroyOnDeath
    /// is set.
    /// </summary>
    public float autoDestroyDelay = 1.4f;
    public string destroyedAudioID;
    public bool autoDestroyOnDeath;
    public bool hideSpritesOnBreak;
    public bool disableCollidersOnBreak;

    public bool useFacingDirOverride;
    public FacingDirection facingDirOverride;

    public string particleEffectName = String.Empty;
    public bool emitParticleEffectOnBreak;
    public int particleCount;
    public Vector3 breakParticleOffset;

    public bool dropLoot = true;
    public string lootTableName = "Destructible";
    /// <summary>
    /// Added to transform.position where loot spawns; it is zero here and protected so subclasses
    /// can shift it.
    /// </summary>
    protected Vector3 lootDropOffset = Vector3.zero;

    public Transform subObjectTrans;
    public Destructible[] subObjDestructibles;
    /// <summary>
    /// Plain children of the SubObjects transform, which are destroyed outright on break; child
    /// Destructibles are kept in subObjDestructibles and broken instead.
    /// </summary>
    public GameObject[] subObjs;

    /// <summary>
    /// Cached once in Awake from all children, so Break only hides or disables the components that
    /// were present at that time.
    /// </summary>
    protected Collider2D[] colliders;
    protected SpriteRenderer[] spriteRenderers;

    protected string incColliderName = String.Empty;
    /// <summary>
    /// True when the last accepted trigger contact was the ally collider; Break then drops loot
    /// even without a player attack.
    /// </summary>
    protected bool allyContact;

    public bool destroyOnContact = true;
    public bool destroyScriptOnBreak;

    public override void Awake() {
        disablePreventFallCollider = true;

        base.Awake();

        destroyed = false;
        colliders = GetComponentsInChildren<Collider2D>();
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>();


        // Sprite lookup prefers a child named DestructibleSprite, then one named Sprite, then the
        // first SpriteRenderer anywhere below.
        Transform spriteTrans = transform.Find("DestructibleSprite") ?? transform.Find("Sprite");
        if(spriteTrans != null) {
            spriteRenderer = spriteTrans.GetComponent<SpriteRenderer>();
        } else {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        // The state machine is built in Awake, so subclasses that override InitFSM add their
        // states after Idle has already been entered.
        InitFSM();
    }

    public override void InitComponents() {
        base.InitComponents();

        if(health != null) {
            health.ignoreSlow.Modify(Health.baseIgnoreMod, true);
            health.ignorePoison.Modify(Health.baseIgnoreMod, true);
            health.ignoreFreeze.Modify(Health.baseIgnoreMod, true);
        }
    }

    public virtual void InitFSM() {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new DestructibleIdleState("Idle", fsm, this));
        fsm.AddState(new DestructibleDeadState("Dead", fsm, this));
        fsm.AddState(new DestructibleHurtState("Hurt", fsm, this));
        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void Start() {
        base.Start();

        if(useFacingDirOverride) {
            facingDirection = facingDirOverride;
            if(facingDirection == FacingDirection.Left) {
                isFacingRight = true;
            } else {
                isFacingRight = false;
            }
        }

        subObjectTrans = transform.Find("SubObjects");
        if(subObjectTrans != null) {
            // Direct children are collected first; Destructible children are then removed, so only
            // non-destructible objects end up in subObjs.
            List<GameObject> subObjs = new List<GameObject>();

            foreach(Transform g in subObjectTrans) {
                subObjs.Add(g.gameObject);
            }

            // GetComponentsInChildren searches every depth, so nested destructibles are gathered
            // too, while the removal below only affects the direct children held in the list.
            subObjDestructibles = subObjectTrans.GetComponentsInChildren<Destructible>();
            for(int i = 0; i < subObjDestructibles.Length; i++) {
                subObjs.Remove(subObjDestructibles[i].gameObject);

                //Turn off colliders if not automatically turned off since child destructibles will be broken by parent.
                if(subObjDestructibles[i].hurtBoxCollider != null)
                    subObjDestructibles[i].hurtBoxCollider.gameObject.SetActive(false);
                if(subObjDestructibles[i].floorCollider != null)
                    subObjDestructibles[i].floorCollider.gameObject.SetActive(false);
            }

            this.subObjs = subObjs.ToArray();
        }

        if(health != null) {
            health.entitySprites = new List<SpriteRenderer>();
            health.entitySprites = health.entitySprites.Where(y => !y.gameObject.name.Contains("Shadow")).ToList();
            // Only sprites on objects whose name lacks Shadow are handed to health.
            health.entitySprites.AddRange(GetComponentsInChildren<SpriteRenderer>().Where(y => !y.gameObject.name.Contains("Shadow")));
        }
    }

    /// <summary>
    /// Returns to the Idle animation and to the position stored in myOrigin, and re-arms trigger
    /// contact by clearing destroyed.
    /// </summary>
    public virtual void Reset() {
        destroyed = false;
        if(anim != null) {
            anim.Play("Idle");
        }

        transform.position = myOrigin;
    }

    /// <summary>
    /// Child Destructibles go through their own Break, so their effects, loot and sub objects run
    /// as well; plain sub objects are destroyed outright.
    /// </summary>
    public void DestroySubObjects(int maxRetry = 4) {
        if(subObjDestructibles != null) {
            for(int i = 0; i < subObjDestructibles.Length; i++) {
                if(subObjDestructibles[i] != null) {
                    subObjDestructibles[i].Break();
                }
            }
        }

        if(subObjs != null) {
            for(int i = 0; i < subObjs.Length; i++) {
                Destroy(subObjs[i]);
            }
        }
    }

    public void EmitParticlesOnBreak() {
        // All three settings are needed: the flag on, a positive count and a non-empty effect
        // name. The burst is placed at the hurt box plus breakParticleOffset.
        if(emitParticleEffectOnBreak && particleCount > 0 && particleEffectName != String.Empty) {
            PoolManager.GetPoolItem<ParticleEffect>(particleEffectName).Emit(particleCount, hurtBoxTransform.position + breakParticleOffset);
        }
    }

    /// <summary>
    /// Knockback reads health.lastAttack before the loot check reads it too, so a subclass that
    /// clears lastAttack before calling here changes both.
    /// </summary>
    public virtual void Break() {
        if(health != null) {
            ApplyKnockback(health.lastAttack);
        }

        destroyed = true;

        if(anim != null) {
            anim.Play("Destroyed");
        }

        if(hideSpritesOnBreak) {
            for(int i = 0; i < spriteRenderers.Length; i++) {
                if(spriteRenderers[i] != null) {
                    spriteRenderers[i].enabled = false;
                }
            }
        }

        if(disableCollidersOnBreak) {
            for(int i = 0; i < colliders.Length; i++) {
                if(colliders[i] != null) {
                    colliders[i].enabled = false;
                }
            }
        }

        if(destroyedAudioID != String.Empty) {
            SoundManager.PlayAudioWithDistance(destroyedAudioID, transform.position, overridePitch: UnityEngine.Random.Range(0.8f, 1.2f));
        }

        if(dropLoot) {
            // Loot drops after an ally-collider contact or a last attack whose category contains
            // Player; for example, an enemy attack with no ally contact drops nothing.
            if(allyContact || (health != null && health.lastAttack != null && health.lastAttack.skillCategory.Contains("Player"))) {
                LootManager.DropLoot(lootTableName, transform.position + lootDropOffset);
            }
        }

        EmitParticlesOnBreak();

        // Unity defers Destroy to the end of the frame, so DestroySubObjects below still runs.
        if(destroyScriptOnBreak) {
            Destroy(this);
        }

        DestroySubObjects();
    }

    /// <summary>
    /// Only colliders named Globals.allyFCStr or Globals.enemyFCStr break the object; any other
    /// name just updates incColliderName and allyContact.
    /// </summary>
    public virtual void OnTriggerEnter2D(Collider2D col) {
        if(destroyOnContact) {
            if(!destroyed && col != null) {
                incColliderName = col.gameObject.name;

                allyContact = incColliderName == Globals.allyFCStr;
                if(allyContact || incColliderName == Globals.enemyFCStr) {
                    Vector3 pos = col.transform.position;
                    CameraController.ShakeCamera(0.125f);
                    PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small, pos, pos);
                    SoundManager.PlayAudioWithDistance("ImpactPhysicalLight", pos, overridePitch: SoundManager.StandardPitchRange);
                    Break();
                }
            }
        }
    }

    public class DestructibleIdleState : State<Destructible> {
        public DestructibleIdleState(string stateName, FSM parentFSM, Destructible parentEntity) : base(stateName, parentFSM, parentEntity) {
        }
    }

    public class DestructibleDeadState : State<Destructible> {
        public DestructibleDeadState(string stateName, FSM parentFSM, Destructible parentEntity) : base(stateName, parentFSM, parentEntity) {
        }

        public override void OnEnter() {
            // A kill by an attack whose category lacks Player turns dropLoot off for good, so the
            // Break below drops nothing, even after an ally contact.
            if(parent.dropLoot && parent.health != null && parent.health.lastAttack != null && !parent.health.lastAttack.skillCategory.Contains("Player")) {
                parent.dropLoot = false;
            }

            parent.Break();

            if(parent.autoDestroyOnDeath && parent.gameObject != null) {
                // Removal happens autoDestroyDelay seconds later, 1.4 by default, after Break has
                // already run.
                Destroy(parent.gameObject, parent.autoDestroyDelay);
            }
        }
    }

    public class DestructibleHurtState : Entity.HurtState {
        public DestructibleHurtState(string stateName, FSM parentFSM, Destructible parentEntity) : base(stateName, parentFSM, parentEntity) {
            // Hurt handling comes from Entity.HurtState unchanged, except that the hurt animation
            // is not played.
            playHurtAnim = false;
        }
    }
}
