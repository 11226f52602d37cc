/*
 * An arrow that charges before release, then flies with speed and damage scaled by its charge and
 * trades damage with projectiles it meets. Awake gathers and disables every child collider and
 * hides the sprite. While unreleased, Update shows the sprite and sets speed between 30 and 60
 * from the charge ratio. On the first Update after released is set, it enables the colliders and
 * multiplies base damage by the charge. ResetProjectile either plays a wind hit effect after a
 * wall hit or a disabling hit, or slows the arrow and plays a dissipate animation, destroying the
 * arrow once that animation has played.
 */
#region Using...
using UnityEngine;

using Chaos;
using Chaos.AnimatorExtensions;
#endregion

public class ChargedArrow : Projectile
{
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChargedArrow.prefab")); }
    }
    private static GameObject prefab;


    #region Variables
    private bool hitWall = false;
    private bool collided = false;
    private bool waitingForReset = false;
    private Collider2D[] colliders;

    private int baseDamage;
    private bool releaseVarsSet = false;

    [HideInInspector]
    public bool released = false;
    [HideInInspector]
    public int currentCharge = 0;

    /// <summary>
    /// For example, charge 2 of 4 gives 0.5, so Update sets the speed to 45.
    /// </summary>
    private float LerpValue { get { return (float)currentCharge / maxCharge; } }
    private float chargeProgress = 0f;

    [HideInInspector]
    public int maxCharge = 1;
    #endregion

    #region Public Functions
    public override void Awake()
    {
        base.Awake();

        colliders = GetComponentsInChildren<Collider2D>();
        EnableColliders(false);
        //Disable the sprite renderer while charging
        Hide();
    }

    public void EnableColliders(bool status = true)
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = status;
        }
    }
    #endregion

    #region Major functions
    public override void Start()
    {
        base.Start();

        // Captured at Start, before release multiplies calculatedDamage by the charge.
        baseDamage = calculatedDamage;
    }

    public override void Update()
    {
        if (!released)
        {
            chargeProgress = LerpValue;
            moveSpeed = Mathf.Lerp(30f, 60f, chargeProgress);

            if (!projectileSpriteRenderer.enabled)
            {
                Show();
            }
        }
        else
        {
            if (!releaseVarsSet)
            {
                releaseVarsSet = true;

                EnableColliders();
                // Base 10 with charge 3 gives 30; a charge of 0 releases a harmless arrow.
                calculatedDamage = baseDamage * currentCharge;

                anim.Play("Idle");
            }
            base.Update();
        }
    }

    //alot of collisions
    public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true)
    {
        // Only the initiating side computes and then notifies the other with doCalculations false,
        // so each pair is settled once. For example, 50 against 20 leaves this at 30 and the other
        // at -30.
        if (doCalculations)
        {
            int tempDmg = calculatedDamage - otherProjectile.calculatedDamage;
            otherProjectile.calculatedDamage -= calculatedDamage;
            calculatedDamage = tempDmg;
            otherProjectile.OnProjectileCollision(other, this, false);
        }

        // Above 10 the arrow survives with its charge recomputed and rounded up (30 over base 20
        // gives 2) and zeroes the other. Otherwise it is spent and handled as a normal hit.
        if (calculatedDamage > 10)
        {
            currentCharge = Mathf.CeilToInt((float)calculatedDamage / baseDamage);
            otherProjectile.calculatedDamage = 0;
        }
        else
        {
            currentCharge = 0;
            calculatedDamage = 0;
            HandleCollision(other);
        }

        collidedProjectiles.Add(otherProjectile);
    }

    public override void HandleWallCollision(Collider2D other)
    {
        hitWall = true;
        base.HandleWallCollision(other);
    }

    public override void HandleCollision(Collider2D other)
    {

        //handle dmg
        collided = true;
        base.HandleCollision(other);
    }

    public override void ResetProjectile()
    {
        // While dissipating, each later call only checks the animation and destroys the arrow once
        // it has played.
        if (waitingForReset)
        {
            if (anim.AnimPlayed())
            {
                GameObject.Destroy(gameObject);
            }
            return;
        }

        if (hitWall || (collided && disableOnHit))
        {
            //new wind hit
            PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect").Emit(1, transform.position, null, Globals.GetRotationVector(moveVector));
            base.ResetProjectile();
        }
        else
        {
            //dissipate
            ChaosStopwatch.Stop(flyStopwatchID);
            ChaosStopwatch.Stop(lifeStopwatchID);

            moveSpeed *= 0.15f;

            attackBox.enabled = false;
            wallCollider.enabled = false;

            destroyOnDisable = false;

            anim.Play("Dissipate", -1, 0f);
            waitingForReset = true;
        }
    }
    #endregion
}
