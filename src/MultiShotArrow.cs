/*
 * An arrow that waits until SpeedUp releases it at speed 40 with its attack collider enabled,
 * optionally laying a wind trail. CancelProjectile dissipates only arrows not yet released.
 * ResetProjectile dissipates it once and destroys it after 0.25 s.
 */
using UnityEngine;

public class MultiShotArrow : Projectile
{
    private static GameObject prefab;

    public bool spawnTrail;

    private Collider2D atkCollider;

    private bool destroyQueued;
    private bool isReleased;

    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Air/MultiShotArrow.prefab")); }
    }

    public override void Awake()
    {
        base.Awake();

        atkCollider = attackBox.GetComponent<Collider2D>();
    }

    public override void ResetProjectile()
    {
        // Later calls do nothing once destruction is queued. The arrow slows to 8 while Dissipate
        // plays, with its attack and wall colliders off.
        if (!destroyQueued)
        {
            destroyQueued = true;
            destroyOnDisable = false;
            moveSpeed = 8.0f;

            anim.Play("Dissipate");
            attackBox.gameObject.SetActive(false);
            wallCollider.gameObject.SetActive(false);

            Destroy(gameObject, 0.25f);

            PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect").Emit(particleCount: 1, position: transform.position, localEulerAngles: Globals.GetRotationVector(moveVector));
        }
    }

    public void CancelProjectile()
    {
        if (!isReleased)
        {
            ResetProjectile();
        }
    }

    public void SpeedUp()
    {
        isReleased = true;
        moveSpeed = 40.0f;
        atkCollider.enabled = true;

        if (spawnTrail)
        {
            // The trail runs from one moveVector behind the arrow to 2.5 ahead.
            PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(transform.position - (Vector3)moveVector, transform.position + ((Vector3)moveVector * 2.5f));
        }
    }
}
