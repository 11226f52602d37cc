/*
 * A bouncing projectile whose velocity is set once from moveVector and moveSpeed and then left to
 * the physics body. FixedUpdate watches the speed, and the first time it drops below minVelocity,
 * it pins the speed at minVelocity and removes drag. Wall collisions replay a bounce animation,
 * turn the bubble toward the contact point's main cardinal direction and raise the global wall
 * collision event. ResetProjectile pops small bubbles immediately, while large bubbles are put
 * into a pop animation without the base reset.
 */
using UnityEngine;

public class BubbleProjectile : Projectile
{
    private static GameObject prefab;

    public bool markedForDestroy;

    public float minVelocity;

    private bool isMinVelocity;

    public bool isLarge;

    private Vector2 initialVelocity;

    public float initialMagnitude;

    public Attack attack;

    public AnimationRandomizer animRand;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/Bubble.prefab"));
        }
    }

    public override void Start()
    {
        base.Start();

        // Normalizing and rescaling sets the speed to exactly moveSpeed. For example, a moveVector
        // of (1, 1) with a moveSpeed of 5 gives a velocity of magnitude 5, and a zero moveVector
        // gives no velocity.
        initialVelocity = this.moveVector.normalized * this.moveSpeed;
        initialMagnitude = initialVelocity.magnitude;
        rigidbody2D.velocity = initialVelocity;

        if (this.isLarge)
        {
            this.anim.Play("IdleLarge", -1, 0f);
            this.animRand.enabled = false;
            // A large bubble's attack area is scaled up by 1.5 on each axis.
            this.attack.transform.localScale *= 1.5f;
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // isMinVelocity is never cleared here, so the clamp happens only once. For example, with
        // minVelocity 2, a speed of 1.5 is rescaled to 2 along the same direction.
        if (!isMinVelocity)
        {
            if (rigidbody2D.velocity.magnitude < minVelocity)
            {
                isMinVelocity = true;
                rigidbody2D.velocity = rigidbody2D.velocity.normalized * minVelocity;
                rigidbody2D.drag = 0f;
            }
        }
    }

    public void OnCollisionEnter2D(Collision2D col)
    {
        // Once a large bubble has started popping, further bounces are ignored.
        if (markedForDestroy)
        {
            return;
        }

        this.anim.Play("Bounce" + (this.isLarge ? "Large" : string.Empty), -1, 0f);
        // Uses the first contact point. The bubble is rotated to face the main cardinal direction
        // from itself toward that point.
        transform.localEulerAngles = Globals.GetRotationVector(-Globals.GetPrimaryCardinalVec(((Vector2)transform.position - col.contacts[0].point).normalized));

        if (Projectile.globalProjectileWallCollisionEvents != null)
        {
            Projectile.globalProjectileWallCollisionEvents(this);
        }
    }

    public override bool OnReflect(Vector2 givenVec, float givenMod)
    {
        if (!base.OnReflect(givenVec, givenMod))
        {
            return false;
        }

        // After the base accepts the reflection, speed returns to full moveSpeed along the new
        // direction. Drag stays at 0 if the earlier clamp has already happened.
        this.rigidbody2D.velocity = givenVec.normalized * this.moveSpeed;

        return true;
    }

    public override void ResetProjectile()
    {
        // Repeated resets on a popping large bubble do nothing.
        if (markedForDestroy)
        {
            return;
        }

        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(this.isLarge ? 3 : 6, transform.position, WaterDropEmitter.LargeWaterExplosionOverride);

        SoundManager.PlayAudioWithDistance("BubblePopAlt", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        
        if (this.isLarge)
        {
            // A large bubble skips the base reset here. The flag blocks bounces and further resets
            // while the PopLarge animation plays.
            this.markedForDestroy = true;
            this.anim.Play("PopLarge", -1, 0f);
        }
        else
        {
            PoolManager.GetPoolItem<ParticleEffect>("BubblePopEffect").Emit(1, transform.position);
            base.ResetProjectile();
        }
    }
}
