/*
 * Spawns, fires and breaks a rock ball effect. Spawn places it, attaches its FollowTransform to
 * the given transform (or clears it when none is given) and plays a rock-forming particle effect.
 * Activate restarts the fire animation from its first frame. Break emits 15 debris pieces and, by
 * default, destroys the object.
 */
using UnityEngine;

public class EarthSpikeBall : MonoBehaviour
{
    public FollowTransform followTransform;
    public Animator anim;
    public Attack attack;

    public static ParticleSystemOverride FormEffectSettings = new ParticleSystemOverride
    {
        startSpeed = -25f,
        radius = 2.0f,
        startLifetime = 0.25f,
        emissionRate = 20.0f
    };

    private static GameObject _prefab;
    public static GameObject Prefab { get { _prefab = _prefab ?? ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthSpikeBall.prefab"); return _prefab; } }

    public void Spawn(Vector3 position, Transform followTransform = null)
    {
        transform.position = position;
        this.followTransform.followTransform = followTransform;
        anim.Play("Spawn");
        PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Play(position: transform.position, overrides: FormEffectSettings, followTransform: followTransform);
    }

    public void Activate()
    {
        anim.Play("Fire", -1, 0);
    }

    public void Break(bool destroyObject = true)
    {
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(15, transform.position);
        anim.Play("Inactive");
        // Passing false keeps the object alive in its inactive animation after the debris burst.
        if (!destroyObject) return;

        Destroy(gameObject);
    }
}
