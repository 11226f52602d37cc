/*
 * Applies a skill hit to whatever its 2D trigger touches. OnTriggerEnter2D runs CheckCollision,
 * which rejects allies, the attack's own originator, ignored IDs, disabled components, targets
 * still immune in the shared history, and names outside atkInfo.targetNames. ExecuteAttack then
 * works on a fresh copy of atkInfo: it rolls evasion, applies the modifier, override, knockback,
 * shake, crit and ultimate multipliers, calls Health.TakeDamage and records the hit. The history
 * is static and keyed by attackInfoKey, so every Attack instance reads and writes it. atkInfo must
 * be set through SetAttackInfo or GenerateAttackInfo before any collision counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[AddComponentMenu("Chaos/Components/Attack")]
public class Attack : ComponentBase {
	#region nested types
	public delegate void AttackCollisionEventHandler(Collider2D col);
	public delegate void CritEventHandler(AttackInfo attackInfo, Entity atkEntity = null, Entity hurtEntity = null);
	public delegate void EntityCollisionEventHandler(Entity entity);
    #endregion

    #region variables
	/// <summary>
	/// Created lazily on first read with a default of 0.02. ExecuteAttack multiplies damage by its
	/// current value and caps the shake at 2, so 50 damage gives 1.0 and 150 damage gives 2.0.
	/// </summary>
	public static SyncedNumVarStat _camShakeMultiplier;
    public static SyncedNumVarStat CamShakeMultiplier {
        get {
            if(_camShakeMultiplier == null) {
                _camShakeMultiplier = new SyncedNumVarStat(0.02f);
                _camShakeMultiplier.Initialize(0.02f, true);
            }
            return _camShakeMultiplier;
        }
    }

    private static GameObject circlePrefab;
    /// <summary>
    /// Loaded from ChaosBundle on first access and cached in the static field for later reads;
    /// BoxPrefab below works the same way.
    /// </summary>
    public static GameObject CirclePrefab {
        get {
            return circlePrefab ?? (circlePrefab = ChaosBundle.Get("Assets/Prefabs/AttackCircle.prefab"));
        }
    }

    private static GameObject boxPrefab;
    public static GameObject BoxPrefab {
        get {
            return boxPrefab ?? (boxPrefab = ChaosBundle.Get("Assets/Prefabs/AttackBox.prefab"));
        }
    }

    public AttackInfo atkInfo;
	public StatData statData;
	public new Collider2D collider;
    [HideInInspector]
    public string attackerName;
    /// <summary>
    /// Invoked by AnnounceCollisionEvent on each hit that gets past the pass-through and evasion
    /// checks, before the crit roll.
    /// </summary>
    public AttackCollisionEventHandler attackCollisionEventHandlers;
    public EntityCollisionEventHandler entityCollisionEventHandlers;

    /// <summary>
    /// Static, so one subscriber hears about crits from every Attack; it fires before the crit
    /// damage is applied.
    /// </summary>
    public static CritEventHandler globalCritEventHandlers;
    private int _attackerObjID;
    /// <summary>
    /// Falls back to this GameObject's instance ID while the stored value is 0. Giving several
    /// Attack objects the same ID makes their hits count as one attacker for same-attack immunity.
    /// </summary>
    public int AttackerObjID {
        get {
            if(_attackerObjID == 0) {
                _attackerObjID = gameObject.GetInstanceID();
            }
            return _attackerObjID;
        }
        set {
            _attackerObjID = value;
        }
    }
    [HideInInspector]
    public List<int> ignoreTargetsList = new List<int>();

    #region static info
    /// <summary>
    /// Shared by all instances and created by the first Awake. Each key holds a FixedSizeQueue with
    /// capacity attackHistoryQueueSize, and CheckAttackHistory scans exactly that many slots.
    /// </summary>
    public static Dictionary<string, FixedSizeQueue<AttackInfo>> attackHistory;
    const int attackHistoryQueueSize = 15;
	#endregion
    
	#region knockback variables
	/// <summary>
	/// Direction used instead of target minus attacker when knockbackOverwrite is set;
	/// attackerPosOffet is added to the computed direction otherwise.
	/// </summary>
	public Vector2 knockbackOverwriteVector;
	public Vector2 attackerPosOffet;
	[HideInInspector]
	public bool disableKnockbackOverwrite = false;
	#endregion

	#region damage and modifier
	[HideInInspector]
	public int damageOverride = -1;
	[HideInInspector]
	public float damageModifier = 1.0f;
	/// <summary>
	/// Keeps the damage modifier from being applied more than once to the same hit.
	/// </summary>
	private bool damageModifierApplied = false;

	[HideInInspector]
	public float knockbackMultiplierOverride = -1.0f;

	/// <summary>
	/// Rebuilt from atkInfo on every hit, so per-hit changes never reach the template.
	/// </summary>
	private AttackInfo onHitAtkInfo;

    #endregion

    #region temp for attack history
    /// <summary>
    /// Scratch fields that are overwritten on each check or hit. targetHealth is also read by
    /// EvadeAttack, so it refers to the target of the latest ExecuteAttack.
    /// </summary>
    private const float defaultEvadeImmuneTime = 0.5f;
	private Health targetHealth;
	private float sameTargetTimeVal;
	private float sameAttackTimeVal;
	private float timeDiff;
    private FixedSizeQueue<AttackInfo> atkHistQueue;
    private AttackInfo atkHistInfo;
    #endregion
    private AttackInfo generatedAtkInfo;
    private Entity generatedEntity;
    private Vector2 calcKnockbackVector;
    private string checkColObjNameStr;
	#endregion

	#region MonoBehavior methods
	void Awake() {
        collider = GetComponent<Collider2D>();
        // The name includes the instance ID, so two attackers that share a name still get distinct
        // attacker strings.
        attackerName = transform.parent == null ? gameObject.name + gameObject.GetInstanceID() : transform.parent.gameObject.name + transform.parent.gameObject.GetInstanceID();
        if(attackHistory == null) {
            attackHistory = new Dictionary<string, FixedSizeQueue<AttackInfo>>();
        }

        knockbackOverwriteVector = Vector2.zero;
        attackerPosOffet = Vector2.zero;
        disableKnockbackOverwrite = false;
    }

	public void AnnounceCollisionEvent(Collider2D col, Entity ent) {
		if(attackCollisionEventHandlers != null) {
            attackCollisionEventHandlers(col);
        }
        if(entityCollisionEventHandlers != null) {
            entityCollisionEventHandlers(ent);
        }
    }
	#endregion

	#region collision methods
	/// <summary>
	/// True when the other collider's parent is this attack's parentObject or has a name containing
	/// the skill category, so an attack does not hit the hierarchy that cast it.
	/// </summary>
	bool IsSkillOriginator(GameObject other) {
		return other != null && other.transform.parent != null && (other.transform.parent.gameObject == parentObject || other.transform.parent.gameObject.name.Contains(atkInfo.skillCategory));
	}

	/// <summary>
	/// With PvP off, attacks whose category starts with "Player" skip targets whose names start
	/// with "Ally".
	/// </summary>
	bool IsAllyCheck(string attackName, string targetName) {
		return !GameController.pvpOn && attackName.StartsWith("Player") && targetName.StartsWith("Ally");
	}

	/// <summary>
	/// The order matters. Evasion is rolled before the modifiers, crit comes after the collision
	/// event, the ultimate multiplier compounds the crit result, and isDamageOverride finally
	/// discards every change.
	/// </summary>
	public void ExecuteAttack(Collider2D col) {
		// Looks for Health on the hit collider first and then on its parent, so child hitboxes
		// still damage their owner.
		targetHealth = col.gameObject.GetComponent<Health>() ?? col.transform.parent.gameObject.GetComponent<Health>();
		if(targetHealth == null)
        {
			// We have nothing to do with nothing to take damage on, so bail out
			return;
		}
        
        onHitAtkInfo = new AttackInfo(atkInfo);
        damageModifierApplied = false;
        onHitAtkInfo.time = Time.time;

        //initialize the atkInfo variables when we know we can deal damage
        onHitAtkInfo.targetObjID = col.gameObject.GetInstanceID();
        onHitAtkInfo.attackerPosition = transform.position;
        onHitAtkInfo.targetPosition = col.transform.position;

        // Pass-through targets receive the copy without evasion, modifiers, crit or a history
        // entry.
        if(targetHealth.passThroughAttack) {
            targetHealth.TakeDamage(onHitAtkInfo, onHitAtkInfo.entity, true);
            return;
        }

        //check for attack evasion
        if(UnityEngine.Random.value < targetHealth.evadeStat.CurrentValue) {
            EvadeAttack(onHitAtkInfo, col);
            return;
        }

        if(!damageModifierApplied && onHitAtkInfo.damage > 0) {
            damageModifierApplied = true;
            onHitAtkInfo.damage = Mathf.Max(1, Mathf.FloorToInt(onHitAtkInfo.damage * damageModifier));
        }

        ///HANDLE DAMAGE OVERRIDE DISABLING HITSTUN/EFFECT/NUMBER
        if(damageOverride > -1) {
            onHitAtkInfo.damage = damageOverride;
        }

        if(damageOverride == 0) {
            onHitAtkInfo.canHitStun = false;
            onHitAtkInfo.showDamageEffect = false;
            onHitAtkInfo.showDamageNumber = false;
        }

        // Normalised direction from this attack to the target, stored before knockback is worked
        // out from the same two positions.
        onHitAtkInfo.attackingVector = (col.transform.position - transform.position).normalized;
        onHitAtkInfo.knockbackVector = GetKnockbackVector(col.transform.position, transform.position, onHitAtkInfo.knockbackMultiplier,
            onHitAtkInfo.knockbackOverwrite, attackerPosOffet);
        if(onHitAtkInfo.shakeCamera) {
            CameraController.ShakeCamera(Mathf.Min(onHitAtkInfo.damage * CamShakeMultiplier.CurrentValue, 2.0f));
	    }

	    //send attack event
	    AnnounceCollisionEvent(col, targetHealth.entityScript);

	    // Invulnerable targets are never crit. A target with evadeCrit turns a successful crit
	    // roll into an evade. For example, 40 damage with critDmgModifier 1.5 becomes 60.
	    if (!targetHealth.invulnerable && UnityEngine.Random.value < (onHitAtkInfo.critHitChance)) {
		    if(targetHealth.evadeCrit) {
                EvadeAttack(onHitAtkInfo, col);
                return;
            }
            if (globalCritEventHandlers != null) {
                globalCritEventHandlers(onHitAtkInfo, onHitAtkInfo.entity, targetHealth.entityScript);
            }
            onHitAtkInfo.isCritical = true;
            onHitAtkInfo.damage = Mathf.FloorToInt(onHitAtkInfo.critDmgModifier * onHitAtkInfo.damage);
        }
	    // Applied after the crit, so 60 with odDmgModifier 2 becomes 120.
	    if(onHitAtkInfo.isUltimate) {
            onHitAtkInfo.damage = Mathf.FloorToInt(onHitAtkInfo.odDmgModifier * onHitAtkInfo.damage);
        }

        // Restores the template's base damage, undoing the modifier, override, crit and ultimate
        // steps.
        if(onHitAtkInfo.isDamageOverride) {
            onHitAtkInfo.damage = atkInfo.damage;
        }
	    targetHealth.TakeDamage(onHitAtkInfo, onHitAtkInfo.entity, true);

        // Recorded after the damage is dealt, so the next CheckAttackHistory for this target sees
        // the hit.
        UpdateAttackHistory(onHitAtkInfo.attackInfoKey, onHitAtkInfo);
    }

    public void OnTriggerEnter2D(Collider2D col) {
	    // CheckCollision performs the same atkInfo null check, and ExecuteAttack only runs for
	    // colliders that pass every filter.
	    if (atkInfo == null || !CheckCollision(col, col.gameObject.GetInstanceID())) {
		    return;
	    }

	    ExecuteAttack(col);
    }
	#endregion

	#region center attack methods
	/// <summary>
	/// Creates the queue for a key the first time it is used; after that every entry goes into the
	/// same queue.
	/// </summary>
	public void UpdateAttackHistory(string givenKey, AttackInfo givenAtkInfo) {
        if(!attackHistory.ContainsKey(givenKey)) {
            attackHistory[givenKey] = new FixedSizeQueue<AttackInfo>(attackHistoryQueueSize);
        }

        attackHistory[givenKey].Enqueue(givenAtkInfo);
    }

    /// <summary>
    /// Returns false while the target is still immune. Same-target immunity blocks any attacker
    /// that shares the attackInfoKey, while same-attack immunity only blocks entries with a
    /// matching atkObjID. For example, with sameTargetImmunityTime 0.5, a hit recorded 0.3 s ago
    /// blocks and one recorded 0.6 s ago does not. When both times are 0, it always returns true.
    /// </summary>
    public bool CheckAttackHistory(int targetObjID) {
        if(!attackHistory.ContainsKey(atkInfo.attackInfoKey)) {
            return true;
        }

        sameTargetTimeVal = atkInfo.sameTargetImmunityTime;
        sameAttackTimeVal = atkInfo.sameAttackImmunityTime;
        atkHistQueue = attackHistory[atkInfo.attackInfoKey];
        if(sameTargetTimeVal > 0.0f) {
            if(sameAttackTimeVal > 0.0f) {
                // Every slot is visited, newest index first. Empty slots and entries for other
                // targets are skipped.
                for(int i = attackHistoryQueueSize-1; i >= 0; --i) {
                    atkHistInfo = atkHistQueue.GetAtIndex(i);
                    if(atkHistInfo == null || atkHistInfo.targetObjID != targetObjID) {
                        continue;
                    }

                    timeDiff = Time.time - atkHistInfo.time;
                    if(sameTargetTimeVal > timeDiff
                        || (sameAttackTimeVal > timeDiff && atkHistInfo.atkObjID == AttackerObjID)) {
                        return false;
                    }
                }
            } else {
                for(int i = attackHistoryQueueSize-1; i >= 0; --i) {
                    atkHistInfo = atkHistQueue.GetAtIndex(i);
                    if(atkHistInfo == null || atkHistInfo.targetObjID != targetObjID) {
                        continue;
                    }

                    if(sameTargetTimeVal > Time.time - atkHistInfo.time) {
                        return false;
                    }
                }
            }
        } else if(sameAttackTimeVal > 0.0f) {
            for(int i = attackHistoryQueueSize-1; i >= 0; --i) {
                atkHistInfo = atkHistQueue.GetAtIndex(i);
                if(atkHistInfo == null || atkHistInfo.targetObjID != targetObjID) {
                    continue;
                }

                if(sameAttackTimeVal > Time.time - atkHistInfo.time && atkHistInfo.atkObjID == AttackerObjID) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Categories that contain "Player" and end in "0" or "1" take their entity from
    /// GameController.playerScripts at that index; every other category uses this component's
    /// entityScript.
    /// </summary>
    public AttackInfo GenerateAttackInfo(StatData curStatData, int skillLevel, bool isUltimate) {
        if (curStatData == null) { return null; }
        if (curStatData.category.Contains("Player")) {
            if (curStatData.category.EndsWith("0")) {
                generatedEntity = GameController.playerScripts[0];
            }
            else if (curStatData.category.EndsWith("1")) {
                generatedEntity = GameController.playerScripts[1];
            }
        }
        else {
            generatedEntity = entityScript;
        }
        generatedAtkInfo = AttackInfo.GetInfoFromData(generatedEntity, curStatData, skillLevel, isUltimate);
        // Overwritten knockback is kept only when the data asks for it and
        // disableKnockbackOverwrite is false.
        generatedAtkInfo.knockbackOverwrite = !disableKnockbackOverwrite && generatedAtkInfo.knockbackOverwrite;
        generatedAtkInfo.attacker = attackerName;
        generatedAtkInfo.atkObjID = AttackerObjID;
        // The owner object is the entity if there is one, otherwise the parent, otherwise this
        // object.
        if (entityScript != null) {
            generatedAtkInfo.gameObject = entityScript.gameObject;
        }
        else if (transform.parent != null) {
            generatedAtkInfo.gameObject = transform.parent.gameObject;
        }
        else {
            generatedAtkInfo.gameObject = gameObject;
        }
        return generatedAtkInfo;
    }

    /// <summary>
    /// Shows the evade text in a colour chosen by whether the attacker's category is a player's. It
    /// then records the attempt with a 0.5 s same-attack immunity, so the same attacker object
    /// cannot retry the target at once.
    /// </summary>
    public void EvadeAttack(AttackInfo givenInfo, Collider2D givenCol) {
        OverheadNumberPool.DisplayOverheadNumber(TextManager.GetUIText("combat-evade"), givenCol.transform.position,
        	givenInfo.skillCategory.Contains("Player") ? Globals.evadeEnemyColor : Globals.evadeColor, OverheadNumber.defaultBorderColor, givenCol.transform.position, givenCol.transform,
            defaultEvadeImmuneTime);

        givenInfo.sameAttackImmunityTime = 0.5f;
        UpdateAttackHistory(givenInfo.attackInfoKey, givenInfo);

        if(targetHealth != null) {
            targetHealth.AnnounceEvadeEvent();
        }
        SoundManager.PlayWithDistAndSPR("ImpactEvade", transform.position);
    }

	/// <summary>
	/// For example, target (3,4), attacker (0,0), no offset and multiplier 2 give (0.6,0.8) × 2 =
	/// (1.2,1.6). A multiplier of 0 returns zero before any direction is computed.
	/// </summary>
	public Vector2 GetKnockbackVector(Vector2 targetPos, Vector2 attackerPos, float kbMultiplier, bool kbOverwrite, Vector2 atkOffset = default(Vector2)) {
        if(knockbackMultiplierOverride >= 0.0f) {
            kbMultiplier = knockbackMultiplierOverride;
        }

        if(kbMultiplier == 0.0f) {
			return Vector2.zero;
		}
        
		if(kbOverwrite) {
			return knockbackOverwriteVector.normalized * kbMultiplier;
		}
        else {
			calcKnockbackVector = targetPos - attackerPos + atkOffset;
			return calcKnockbackVector.normalized * kbMultiplier;
		}
    }

    public bool CheckCollision(Collider2D col, int targetObjID) {
		if(atkInfo == null || col == null) {
			return false;
		}
        checkColObjNameStr = col.gameObject.name;
        // The cheap name and list checks run first, and the history scan runs only for candidates
        // that pass them.
        return !IsAllyCheck(atkInfo.skillCategory, checkColObjNameStr) &&
               !IsSkillOriginator(col.gameObject) &&
               !ignoreTargetsList.Contains(targetObjID) &&
               isActiveAndEnabled &&
               CheckAttackHistory(targetObjID) &&
               atkInfo.targetNames.Contains(checkColObjNameStr);
    }
    #endregion

    #region helper behaviors
    /// <summary>
    /// Looks up the skill's StatData and rebuilds atkInfo from it. The result replaces the current
    /// template and is also returned.
    /// </summary>
    public AttackInfo SetAttackInfo(string newSkillCat, string newSkillID, int newSkillLevel = 1, bool newIsUltimate = false) {
        statData = StatManager.GetSkillData(newSkillCat, newSkillID);
        atkInfo = GenerateAttackInfo(statData, newSkillLevel, newIsUltimate);
        return atkInfo;
    }

    public void SetAttackInfo(AttackInfo newAtkInfo, int givenLevel = -1) {
        statData = StatManager.GetSkillData(newAtkInfo.skillCategory, newAtkInfo.skillID);
        // Copies the given info, so later edits to newAtkInfo do not affect this attack. A level
        // of 0 or more then regenerates the info from stat data at that level.
        atkInfo = new AttackInfo(newAtkInfo);
        if(givenLevel > -1) {
            ChangeAttackInfoLevel(givenLevel);
        }
    }

    public AttackInfo ChangeAttackInfoLevel(int level) {
        // Regenerates from the same category, ID and ultimate flag, so any fields set directly on
        // atkInfo are lost.
        return atkInfo == null ? null : SetAttackInfo(atkInfo.skillCategory, atkInfo.skillID, level, atkInfo.isUltimate);
    }
    
    public AttackInfo GetAtkInfoAtLevel(int givenLevel) {
        // Builds info for another level without touching atkInfo.
        return statData == null || atkInfo == null ? null : GenerateAttackInfo(statData, givenLevel, atkInfo.isUltimate);
    }

    void OnDestroy() {
        if(atkInfo != null) {
            // Drops this attack's ID from Health's shared dictionary when the object is destroyed.
            Health.atkObjIDDict.Remove(atkInfo.atkObjID);
        }
    }

    // used by skill monobehaviors to play & destroy particles
    public void EnableForOneFrame(bool destroyOnDisable = false, bool enableComponent = false) {
        StartCoroutine(HandleEnableForOneFrame(destroyOnDisable, enableComponent));
    }

    /// <summary>
    /// Turns the collider on, waits one fixed step, and waits a second one when the coroutine
    /// resumes inside a fixed step, so at least one physics step runs with the collider on. It then
    /// turns the collider off and optionally destroys the object.
    /// </summary>
    IEnumerator HandleEnableForOneFrame(bool destroyOnDisable = false, bool enableComponent = false) {
        if(enableComponent) {
            enabled = true;
        }
        
        collider.enabled = true;
        yield return new WaitForFixedUpdate();
        if(Time.inFixedTimeStep) {
            yield return new WaitForFixedUpdate();
        }
        collider.enabled = false;

        if(destroyOnDisable) {
            GameObject.Destroy(gameObject);
        }
    }
	#endregion
}
