/*
 * A minion fireball trailed by a pooled smoke emitter that follows it. Its reset runs once: it
 * stops the smoke, freezes and hides itself, disables its attack and wall colliders, explodes, and
 * destroys the object half a second later. Update and FixedUpdate skip the base logic during that
 * half second.
 */
using UnityEngine;

public class FireMinionProjectile : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FireMinionProjectile.prefab"));

    private ParticleEffect smokeEmitter;

    private bool destroyQueued;

    public override void Start()
    {
        base.Start();

        smokeEmitter = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
        smokeEmitter.followTransform = transform;
        smokeEmitter.transform.position = transform.position;
        smokeEmitter.Play(50f);

        SoundManager.PlayAudioWithDistance("FireChargeup", null, transform, 24f, -1f, SoundManager.StandardPitchRange, false);
    }

    public override void Update()
    {
        if(destroyQueued)
            return;

        base.Update();
    }

    public override void FixedUpdate()
    {
        if (destroyQueued)
            return;
        
        base.FixedUpdate();
    }

    public override void ResetProjectile()
    {
        // Later calls return early, so the explosion and sound happen only once.
        if(destroyQueued)
            return;

        smokeEmitter.Stop();

        destroyQueued = true;
        rigidbody2D.velocity = Vector2.zero;

        projectileSpriteRenderer.enabled = false;

        attackBox.gameObject.SetActive(false);
        wallCollider.gameObject.SetActive(false);

        FireExplosion.SpawnExplosion(transform.position, 0.25f, 0.5f, 6, 8);

        SoundManager.PlayAudioWithDistance("FireArcEnd", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);

        // The object is destroyed rather than handed to the base reset.
        Destroy(gameObject, 0.5f);
    }
}
