/*
 * A sword projectile that stops at the first thing it hits, waits and then detonates into a
 * ChaosSwordSummon. OnTargetHit halts it, latches onto a non-destructible entity (LateUpdate then
 * keeps it on that entity's hurt box) and sets the remaining flight time to the detonate delay.
 * Detonate spawns the summon near the ring transform and calls ResetProjectile, which plays a
 * close animation and destroys the object after 0.25 seconds. Destructibles, and followed targets
 * that die or disappear, trigger detonation at once. A wall hit primes it with no entity, so it
 * waits where it stopped.
 */
#region Using...
using UnityEngine;
#endregion

public class ChaosSwordProjectile : Projectile
{
    #region Variables
    public static GameObject Prefab
    {
        //change this to your folder path if needed
        get
        {
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChaosSwordProjectile.prefab");
            return prefab;
        }
    }
    private static GameObject prefab;

    public Transform ringTrans;
    public GameObject bladeObj;
    public bool isUltimate = false;
    public bool targetHit = false;
    public float detonateDelay = 2f;

    private bool followTarget = false;
    private Entity hitEntity;
    private Transform hitTrans;
    private Vector2 detonateLocation;
    private bool detonateCompleted = false;
    private bool resetQueued = false;
    private ChaosSwordSummon currentCS; 
    #endregion

    #region Major Functions
    public override void Start()
    {
        base.Start();

        attackBox.entityCollisionEventHandlers -= OnTargetHit;
        attackBox.entityCollisionEventHandlers += OnTargetHit;
    }

    public override void Update()
    {
        base.Update();

        if (followTarget)
        {
            // The dead check is a substring match on the state name, so any state containing
            // "Dead" counts.
            if (hitEntity == null || hitEntity.currentStateName.Contains("Dead"))
            {
                Detonate();
            }
        }
    }

    /// <summary>
    /// LateUpdate runs after every Update in the frame, so the sword snaps to where the target
    /// ended up this frame.
    /// </summary>
    void LateUpdate()
    {
        if (targetHit && followTarget && hitTrans != null)
        {
            transform.position = hitTrans.position;
        }
    }

    public override void HandleWallCollision(Collider2D other)
    {
        OnTargetHit(null);
        bladeObj.SetActive(false);
    }

    public override void ResetProjectile()
    {
        // ResetProjectile and Detonate call each other; this flag, together with
        // detonateCompleted, ensures each runs its body once.
        if (resetQueued)
        {
            return;
        }
        resetQueued = true;

        attackBox.entityCollisionEventHandlers -= OnTargetHit;
        if (targetHit)
        {
            Detonate();
        }

        updateVelocity = false;
        rigidbody2D.velocity = Vector2.zero;

        anim.Play("Close", -1, 0f);
        SoundManager.PlayAudioWithDistance("ChaosFade", transform.position);

        Destroy(gameObject, 0.25f);
    }

    private void OnTargetHit(Entity givenEnt)
    {
        if (targetHit)
        {
            return;
        }
        targetHit = true;

        // Starting the Primed animation at a random point keeps several stuck swords out of step.
        anim.Play("Primed", -1, Random.value);
        updateVelocity = false;
        rigidbody2D.velocity = Vector2.zero;

        if (givenEnt is Destructible)
        {
            Detonate();
            return;
        }

        if (givenEnt != null)
        {
            followTarget = true;
            hitEntity = givenEnt;
            hitTrans = givenEnt.hurtBoxTransform;
            transform.position = hitTrans.position;
        }

        ringTrans.position = transform.position + Vector3.down;
        // With the default delay of 2, the detonation comes between 1.875 and 2.125 after the hit.
        flyTime = detonateDelay + Random.Range(-0.125f, 0.125f);
        RefreshFlightTime();
    }

    public void Detonate()
    {
        // A sword that never hit anything just closes on reset and spawns no summon.
        if (detonateCompleted || !targetHit)
        {
            return;
        }
        detonateCompleted = true;

        detonateLocation = ringTrans.position;

        if (followTarget)
        {
            // A followed target gets the summon scattered up to 0.75 units from the ring position.
            detonateLocation += Random.insideUnitCircle * 0.75f;
        }

        followTarget = false;
        currentCS = Globals.ChaosInst<ChaosSwordSummon>(ChaosSwordSummon.Prefab,
            givenPosition: detonateLocation);
        // The summon always uses this attack box's level 2 attack info.
        currentCS.attack.SetAttackInfo(attackBox.GetAtkInfoAtLevel(2));
        currentCS.isUltimate = isUltimate;

        ResetProjectile();
    }
    #endregion
}
