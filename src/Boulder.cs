/*
 * A projectile that can show one of several boulder sprites and, when empowered, releases an earth
 * burst once. SetEmpowered sets burstCreated to the opposite of the flag and hooks CreateBurst to
 * the attack box only when empowered. As a result, the burst comes from the first hit or, failing
 * that, from ResetProjectile, and later hits only add the struck object to the burst's ignore
 * list. A reset also emits debris, plays an impact sound and stops the looping earth audio started
 * in Start.
 */
using UnityEngine;

public class Boulder : Projectile
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/Boulder.prefab"));
        }
    }

    public Sprite[] sprites;

    private Vector3 flipVector;

    [HideInInspector]
    public bool playAudio;

    private AudioSource earthLoopAudio;

    public bool isEmpowered;

    private EarthBurst currentEB;

    public bool burstCreated;

    public override void Start()
    {
        base.Start();

        // playAudio has to be set before Start runs. The loop is attached to this transform.
        if (playAudio)
        {
            this.earthLoopAudio = SoundManager.PlayAudioWithDistance("EarthLoop", null, base.transform);
        }
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();

        if (isEmpowered)
        {
            // With a null collider, this call only creates the burst if none exists yet and adds
            // no ignore entry.
            CreateBurst(null);
        }

        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(4, base.transform.position, RockMedDebrisEmitter.SmallCircleExplosionOverride);
        SoundManager.PlayAudioWithDistance("ImpactEarthAlt", transform.position);

        if (earthLoopAudio != null)
        {
            earthLoopAudio.Stop();
        }
    }

    public void SetMode(BoulderType boulderType)
    {
        if (boulderType == BoulderType.FistLeft)
        {
            // FistLeft reuses sprites[1], mirrored by negating the renderer's x scale. A second
            // call on the same renderer flips it back.
            flipVector = projectileSpriteRenderer.transform.localScale;
            flipVector.x *= -1f;
            projectileSpriteRenderer.transform.localScale = flipVector;
            projectileSpriteRenderer.sprite = sprites[1];
        }
        else
        {
            // Other modes index the array by enum value, so the enum's order must match the
            // sprites array.
            projectileSpriteRenderer.sprite = sprites[(int)boulderType];
        }
    }

    public void SetEmpowered(bool givenStatus)
    {
        isEmpowered = givenStatus;
        // When not empowered, burstCreated is true, which blocks CreateBurst from ever creating a
        // burst.
        burstCreated = !isEmpowered;

        // Removing the handler first keeps repeated calls from hooking it twice.
        attackBox.attackCollisionEventHandlers -= this.CreateBurst;
        
        if (givenStatus)
        {
            attackBox.attackCollisionEventHandlers += this.CreateBurst;
        }
    }

    private void CreateBurst(Collider2D col)
    {
        if (!burstCreated)
        {
            burstCreated = true;
            currentEB = EarthBurst.CreateBurst(base.transform.position, attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID, 3, 3.5f);
        }

        if (col != null && currentEB != null)
        {
            // The struck object's instance ID is added to the burst attack's ignore list.
            currentEB.attack.ignoreTargetsList.Add(col.gameObject.GetInstanceID());
        }
    }
}
