/*
 * A projectile whose poison effect trails it, offset a third of moveVector ahead, with an impact
 * sound on start and again on reset.
 */
using UnityEngine;

public class PoisonBall : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/PoisonBall.prefab")); }
    }
    
    private PoisonEffect poisonEffect;

    public override void Awake()
    {
        base.Awake();

        poisonEffect = Instantiate(PoisonEffect.Prefab, transform.position, Quaternion.identity, transform.parent).GetComponent<PoisonEffect>();
        poisonEffect.worldSpaceSkulls = true;
        poisonEffect.followTrans = transform;
    }

    public override void Start()
    {
        base.Start();

        // The offset is read once here; moveVector (1,0) gives (0.33,0), and later direction
        // changes don't move it.
        poisonEffect.followOffset = moveVector * 0.33f;
        SoundManager.PlayAudioWithDistance("ImpactPoison", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();

        SoundManager.PlayAudioWithDistance("ImpactPoison", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }
}
