/*
 * Shows a breakable shield that follows a given transform and watches a Health's shield value.
 * Initialize must supply the transform, the health and an optional FinalBoss before Start runs,
 * because with no health Start breaks the shield at once. While the shield is intact, each damage
 * event flashes the sprites. When the shield value reaches zero or the health is gone, BreakShield
 * runs once: it plays the break effects and pushes the final boss into its hurt state.
 */
using System.Collections;
using UnityEngine;

public class ChaosBarrier : MonoBehaviour
{
    private static GameObject prefab = null;
    private static ParticleSystemOverride pSysOverride;

    private SpriteRenderer[] spriteRenderers;

    public Animator anim;

    private Health health;
    private Transform followTrans;
    private FinalBoss finalBoss;

    /// <summary>
    /// Set by BreakShield; it blocks a second break and any further flashes.
    /// </summary>
    private bool destroyQueued = false;

    private WaitForSeconds waitForFlashDelay = new WaitForSeconds(0.1f);

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/ChaosBarrier.prefab");
            }
            return prefab;
        }
    }

    private void Awake()
    {
        anim = GetComponent<Animator>();

        if (pSysOverride == null)
        {
            pSysOverride = new ParticleSystemOverride
            {
                startColor = (Color32)new Color(0.72941f, 0.56863f, 0.76471f, 0.75f),
                startLifetime = 0.66f,
                radius = 2f
            };
        }

        spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
    }

    void Start()
    {
        if (health == null)
        {
            BreakShield();
            return;
        }

        // Unsubscribed in both BreakShield and OnDestroy, so the handler is removed whichever of
        // the two happens first.
        health.takeDamageEventHandlers += DamageEventHandler;

        SoundManager.PlayAudioWithDistance("ChaosBarrier", transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        if (destroyQueued) return;

        if (health == null || health.CurrentShieldValue <= 0)
        {
            BreakShield();
        }
    }

    private void LateUpdate()
    {
        if (followTrans != null)
        {
            transform.position = followTrans.position;
        }
    }

    private void BreakShield()
    {
        if (destroyQueued) return;
        if (health != null)
        {
            health.takeDamageEventHandlers -= DamageEventHandler;
        }

        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(
            40, transform.position + new Vector3(0, 1.25f, 0), pSysOverride);

        anim.Play("Break");

        destroyQueued = true;

        if (finalBoss != null)
        {
            finalBoss.ToggleShieldHurtBox(false);
            // The hurt state is queued only when the boss's current state name does not contain
            // Hurt, so a break during a hurt state does not queue another one.
            if (!finalBoss.fsm.currentStateName.Contains("Hurt"))
            {
                finalBoss.fsm.QueueChangeState(finalBoss.bossHurtState.name);
            }

        }
    }

    void OnDestroy()
    {
        if (health != null)
        {
            health.takeDamageEventHandlers -= DamageEventHandler;
        }
    }

    void DamageEventHandler(AttackInfo attackInfo, Entity attackEntity)
    {
        if (destroyQueued) return;
        StartCoroutine(Flash());
    }

    public void Initialize(Transform givenTrans, Health givenHealth, FinalBoss finalBoss)
    {
        followTrans = givenTrans;
        health = givenHealth;
        this.finalBoss = finalBoss;
    }

    /// <summary>
    /// Sets _FlashAmount to 0.35 on each renderer found in Awake, waits 0.1 s, then sets it back to
    /// 0; renderers destroyed in the meantime are skipped.
    /// </summary>
    public IEnumerator Flash()
    {
        if (spriteRenderers.Length == 0) yield break;
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (spriteRenderers[i] == null) continue;
            spriteRenderers[i].material.SetFloat("_FlashAmount", 0.35f);
        }

        yield return waitForFlashDelay;

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (spriteRenderers[i] == null) continue;
            spriteRenderers[i].material.SetFloat("_FlashAmount", 0f);
        }

        yield break;
    }
}
