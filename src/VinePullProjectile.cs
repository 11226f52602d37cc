/*
 * Flies without a contact attack and, when its flight ends, attaches a pooled VinePull from
 * parentTrans to each enemy found within 4.25 units, then destroys itself. ResetProjectile runs
 * that search only once, guarded by activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class VinePullProjectile : Projectile {
    #region Members
    private static GameObject _prefab;
    public static GameObject Prefab {
        get {
            if (_prefab == null) {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/VinePullProjectile.prefab");
            }
            return _prefab;
        }
    }

    public Transform curTargetTrans;
    private Vector3 curTargetPos;
    private VinePull curVine;

    public Transform parentTrans;
    public Vector2 moveVec;
    //for vines
    public string vineSkillCat;
    public string vineSkillID;
    public int vineSkillLevel;
    public bool empowered;

    public bool activated;

    private List<GameObject> targetList;
    private List<GameObject> curTargets;
    private bool targetFound;
    private Enemy tempEnemy;
    #endregion

    public override void Awake() {
        base.Awake();
        // Disabled so the projectile's own attack box does not hit on contact.
        attackBox.enabled = false;
    }
    public override void Start() {
        base.Start();
        // Both fields can be assigned before Start; otherwise the search centres on this object
        // and uses the global enemy list.
        if (parentTrans == null) {
            parentTrans = transform;
        }

        if (targetList == null) {
            targetList = GameController.enemies;
        }
    }

    public void FindTargets() {
        curTargets = Entity.GetAllTargetsInRange(targetList, parentTrans.position, 4.25f,
            false, null, null, true, ChaosCollisions.layerUpperWallAndObst);
        for (int i = 0; i < curTargets.Count; i++) {
            curTargetTrans = null;
            curTargetPos = Vector3.zero;
            // Results may be child objects, so the Enemy is looked up through the parents; enemies
            // without a hurtbox get no vine.
            tempEnemy = curTargets[i].GetComponentInParent<Enemy>();
            if (tempEnemy == null || tempEnemy.hurtBoxTransform == null) {
                continue;
            }
            curTargetTrans = tempEnemy.hurtBoxTransform;
            curVine = PoolManager.GetPoolItem<VinePull>("VinePull");
            curVine.Initialize(parentTrans, curTargetTrans, curTargetPos, Vector2.zero, moveVec, vineSkillCat, vineSkillID, vineSkillLevel, empowered);
            curVine.stopRotateOnPull = true;
            // Set when at least one vine is created; ResetProjectile uses it to choose the destroy
            // delay.
            targetFound = true;
        }
    }

    public override void ResetProjectile() {
        if (activated) {
            return;
        }
        base.ResetProjectile();
        gameObject.SetActive(true);
        FindTargets();
        activated = true;
        rotation = false;
        if (targetFound) {
            // With vines attached the object stays for 0.25 s more; otherwise it is destroyed at
            // once.
            Destroy(gameObject, 0.25f);
        } else {
            Destroy(gameObject);
        }
    }
}
