/*
 * Creates a short shockwave that widens its hit circle from 0.5 to 5 units over 0.25 s while its
 * knockback multiplier drops from 50 to 15, then destroys itself a second after finishing. Struck
 * entities receive a BabylonScalesDotEffect, and the first qualifying hit also applies one to
 * nearby players and lowers their cooldowns.
 */
using UnityEngine;

public class BabylonScales : MonoBehaviour
{
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/BabylonScales.prefab")); }
    }

    private static GameObject prefab;
    private Animator anim;
    [HideInInspector]
    public Attack attack;
    private CircleCollider2D attackCollider;
    private float attackRadius = 5f;

    private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.25f);
    private bool attackCompleted;
    private float lerpValue;

    public float cdrValue = 2f;
    public float buffDuration = 2.25f;
    public float buffSpeed = 0.75f;

    private bool targetHit = false;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attack = transform.Find("Attack").GetComponent<Attack>();
        // Removing before adding keeps OnTargetHit subscribed only once.
        attack.entityCollisionEventHandlers -= OnTargetHit;
        attack.entityCollisionEventHandlers += OnTargetHit;
        attackCollider = attack.transform.GetComponent<CircleCollider2D>();
    }

    private void Start()
    {
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(200, 2, 25, 1, transform.position);
        attackStopwatch.IsRunning = true;
        attackCollider.enabled = true;
        attackCompleted = false;
    }

    private void FixedUpdate()
    {
        if (attackCompleted)
        {
            return;
        }

        // At half time the radius is 0.5 + 0.5 × 4.5 = 2.75 and the knockback multiplier is 32.5.
        lerpValue = attackStopwatch.TimePercentage;
        attackCollider.radius = Mathf.Lerp(0.5f, attackRadius, lerpValue);
        attack.knockbackMultiplierOverride = Mathf.Lerp(50f, 15f, lerpValue);

        if (lerpValue >= 1)
        {
            attackCollider.enabled = false;
            attackCompleted = true;
            Destroy(gameObject, 1f);
        }
    }

    private void OnTargetHit(Entity givenEnt)
    {
        if (givenEnt == null || givenEnt is Destructible)
        {
            return;
        }

        // Entities that ignore slow skip the effect but can still trigger the player bonus below.
        if (givenEnt.health != null && givenEnt.health.ignoreSlow.CurrentValue == false)
        {
            ApplyDoT(givenEnt, false);
        }

        // targetHit makes the player bonus happen at most once per shockwave, however many
        // entities are struck.
        if (targetHit)
        {
            return;
        }

        targetHit = true;
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null)
            {
                continue;
            }

            // Players within attackRadius of the centre get the effect with its flag set to true
            // and have all cooldowns lowered by cdrValue.
            if (Vector2.Distance(player.transform.position, transform.position) <= attackRadius)
            {
                ApplyDoT(player, true);
                player.cooldownManager.LowerAllCoolDownTimers(cdrValue, player);
            }
        }
    }

    private void ApplyDoT(Entity givenEntity, bool givenStatus)
    {
        if (givenEntity.dotManager == null)
        {
            return;
        }
        givenEntity.dotManager.AddDot(new BabylonScalesDotEffect(givenEntity, buffDuration, buffSpeed, givenStatus));
    }
}
