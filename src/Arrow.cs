/*
 * Drives an arrow whose light first flares up, then drifts forward and toward the camera while it
 * fades; once the light passes z = -1, the arrow starts losing speed. A homing arrow records each
 * entity its attack box hits. On its first ResetProjectile it retargets once toward the closest
 * enemy within 8 units and keeps flying instead of resetting. Otherwise the reset is spread over
 * several calls: the first plays a break animation and either lets the arrow drift or stops it.
 * The base reset runs only on a call after that animation has played.
 */
using UnityEngine;

public class Arrow : Projectile
{
    public bool useHoming;

    private bool waitingForReset;
    private bool hitWall;
    private bool collided;

    private static GameObject     prefab;
    public static GameObject Prefab
    {
        get { 
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/Arrow.prefab");

            return prefab; }
    }

    private float               elapsedTime;
    private Transform           lightTrans;
    private Vector3             lightPos;
    private Light               light;
    private bool                fullLight;
    private bool                startSpeedDecrement;
    
    private float               speedDecrement;

    public override void Awake()
    {
        base.Awake();

        // Requires a child named Light that carries a Light component.
        lightTrans = transform.Find("Light").transform;
        light = lightTrans.GetComponent<Light>();

        fullLight = false;
        startSpeedDecrement = false;
        // Starting value. FixedUpdate raises it by 50 per second once slowing begins, so the
        // deceleration grows over time.
        speedDecrement = 100f;
    }

    public override void Start()
    {
        base.Start();

        if (useHoming)
        {
            // Removing before adding keeps OnTargetHit from being subscribed twice if Start runs
            // again.
            attackBox.entityCollisionEventHandlers -= OnTargetHit;
            attackBox.entityCollisionEventHandlers += OnTargetHit;
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        
        // Holds the step length, not a running total, so every rate below is per second.
        elapsedTime = Time.fixedDeltaTime;
        if (!fullLight)
        {
            // Range grows 40 per second until it reaches 4. At a 0.02 s step that is 0.8 per step,
            // so 5 steps.
            if (light.range < 4f)
            {
                light.range += elapsedTime * 40f;
            }
            else
            {
                fullLight = true;
            }
        }
        else
        {
            lightPos = lightTrans.position + (Vector3)moveVector * elapsedTime * 8f;
            lightPos.z = lightTrans.position.z - elapsedTime * 5f;
            lightTrans.position = lightPos;
            if (lightTrans.position.z < -1f)
            {
                startSpeedDecrement = true;
            }

            // Slowing is skipped once the reset sequence has begun, so the drift speed set there
            // stays. Example at 0.02 s: speedDecrement goes from 100 to 101 and moveSpeed drops by
            // 2.02, clamped at 0.
            if (startSpeedDecrement && !waitingForReset)
            {
                speedDecrement += elapsedTime * 50f;
                moveSpeed = Mathf.Max(moveSpeed - elapsedTime * speedDecrement , 0);
            }
            light.intensity -= elapsedTime * 5f;
            light.range -= elapsedTime * 5f;
        }
    }

    public override void HandleCollision(Collider2D other)
    {
        collided = true;
        base.HandleCollision(other);
    }

    public override void HandleWallCollision(Collider2D other)
    {
        hitWall = true;
        collided = true;
        base.HandleWallCollision(other);
    }

    public override void ResetProjectile()
    {
        if (useHoming)
        {
            // Cleared first, so homing happens at most once per arrow.
            useHoming = false;

            attackBox.entityCollisionEventHandlers -= OnTargetHit;

            nextTargetInfo = Entity.GetClosestTarget(GameController.enemies,
                transform.position, 8f, false, TargetsHitList, parentObject, true, ChaosCollisions.layerUpperWallAndObst);

            // The hit list is passed to GetClosestTarget, then emptied.
            TargetsHitList.Clear();

            if (nextTargetInfo != null)
            {
                // A target was found: aim at its hurt box and point knockback the same way. Then
                // restart the light flare and slowing, set speed 32, refresh flight time, and
                // return without resetting.
                moveVector = (nextTargetInfo.hurtBoxPosition - transform.position).normalized;
                attackBox.knockbackOverwriteVector = moveVector;
               
                isPointedAtMoveVector = false;

                fullLight = false;
                light.range = 0;
                light.intensity = 8;
                startSpeedDecrement = false;

                moveSpeed = 32f;

                RefreshFlightTime(false);

                return;
            }
        }

        if (!waitingForReset)
        {
            anim.Play("BreakAlt", -1, 0);

            // The arrow drifts at a random 5 to 8 speed unless it struck a wall, or, for a
            // disableOnHit arrow, collided with anything. In that case it stops and plays the
            // wall-hit effect.
            if ((!hitWall && !disableOnHit) || (disableOnHit && !collided))
            {
                this.moveSpeed = UnityEngine.Random.Range(5f, 8f);
                rigidbody2D.velocity = (moveVector * this.moveSpeed);
                anim.speed = UnityEngine.Random.Range(0.75f, 1.5f);
            }
            else
            {
                this.moveSpeed = 0;
                rigidbody2D.velocity = Vector3.zero;
                PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect")
                           .Emit(1, transform.position, null, Globals.GetRotationVector(moveVector));

                anim.speed = UnityEngine.Random.Range(1.25f, 2f);
            }
            waitingForReset = true;
        }
        else if (waitingForReset && !anim.AnimPlayed())
        {
            return;
        }
        else
            base.ResetProjectile();
    }

    private void OnTargetHit(Entity givenEntity)
    {
        if (givenEntity != null)
            TargetsHitList.Add(givenEntity.gameObject);
    }
}
