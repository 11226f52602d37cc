/*
 * A pot that breaks once, releasing eight debris particles, hiding its sprites and colliders, and
 * destroying itself three seconds later.
 */
using UnityEngine;

public class Pot : Destructible
{
    private ParticleSystem debrisEmitter;

    public override void Awake()
    {
        base.Awake();
        debrisEmitter = transform.Find("DebrisEmitter").GetComponent<ParticleSystem>();
    }

    public override void Break()
    {
        // Stops repeated breaks from emitting debris again.
        if (destroyed)
        {
            return;
        }

        base.Break();
        transform.localEulerAngles = Vector3.zero;
        debrisEmitter.Emit(8);

        for (int i = 0; i < health.entitySprites.Count; i++)
        {
            health.entitySprites[i].enabled = false;
        }

        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }

        // The delay leaves time for the debris particles, whose emitter is a child of this object,
        // before the object goes away.
        Destroy(gameObject, 3);
    }
}
