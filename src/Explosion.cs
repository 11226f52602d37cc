/*
 * Explosion effect that owns a child dust emitter. Explode scales the object, emits 100 dust
 * particles scaled to match and plays the explosion animation.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab { get { prefab = prefab ?? ChaosBundle.Get("Assets/Prefabs/Effects/Explosion.prefab"); return prefab; } }

    DustEmitter dustEmitter;
    Animator anim;
    Light light;

    float explosionScale;

    // Use this for initialization
    private void Awake()
    {
        explosionScale = 1;
        dustEmitter = Globals.ChaosInst<DustEmitter>(DustEmitter.Prefab, transform, transform.position);
        anim = GetComponent<Animator>();
        light = transform.Find("ExplosionLight").GetComponent<Light>();
    }

    public void Explode(float newExplosionScale = 1)
    {
        explosionScale = newExplosionScale;
        // The scale multiplies, so repeated Explode calls compound it.
        transform.localScale *= explosionScale;
        dustEmitter.EmitCircle(100, explosionScale, 22, 1.2f);
        anim.Play("Explosion");
    }

    public void LateUpdate()
    {
        // When the scale is not 1, the intensity is multiplied again every frame; for example,
        // scale 2 doubles it on each LateUpdate.
        if (explosionScale != 1)
        {
            light.intensity *= explosionScale;
        }
    }
}
