/*
 * Runs a circular water strike that repeats its hit on a ChaosStopwatch interval and, when
 * empowered, ends in a frost nova. FixedUpdate keeps the collider on while the timer reports
 * Running and turns it off on each step it reports Ready, so the collider is briefly switched off
 * between hits. On Done the collider goes off for good and hitComplete stops further checks.
 */
using UnityEngine;

public class AquaVortex : MonoBehaviour
{
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/CircleStrike.prefab")); }
    }

    private static GameObject prefab;

    public bool isEmpowered = false;

    public int hitCount = 3;
    public float hitInterval = 0.125f;

    [HideInInspector]
    public Attack attack;
    [HideInInspector]
    public CircleCollider2D attackCol;
    private SpriteRenderer spriteRenderer;

    private int hitStopwatchID;
    private bool hitComplete;

    private void Awake()
    {
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        attackCol = attack.GetComponent<CircleCollider2D>();
        spriteRenderer = transform.Find("CircleSprite").GetComponent<SpriteRenderer>();
        hitComplete = false;
    }

    private void Start()
    {
        hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount);
        WaterDropEmitter.EmitCircle(transform.position);
        SoundManager.PlayWithDistAndSPR("AquaVortex", transform.position);
    }

    public void FixedUpdate()
    {
        if (hitComplete)
        {
            return;
        }

        switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
        {
            case StopwatchState.Running:
                attackCol.enabled = true;
                break;
            case StopwatchState.Ready:
                attackCol.enabled = false;
                break;
            case StopwatchState.Done:
                hitComplete = true;
                attackCol.enabled = false;

                if (isEmpowered)
                {
                    // The empowered finish is a nova passed size 3 and level 2 that carries this
                    // attack's skill category and ID, plus ice effects, a sound and a light camera
                    // shake.
                    FrostNova.CreateFrostNova(transform.position, 3f, attack.atkInfo.skillCategory, attack.atkInfo.skillID, 2);
                    PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(30, transform.position, ParticleEffectOverrides.RadiusTwo);
                    PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(30, transform.position, ParticleEffectOverrides.RadiusTwo);
                    SoundManager.PlayWithDistAndSPR("IceSolidify", transform.position);
                    CameraController.ShakeCamera(0.3f);
                }
                break;
        }
    }

    /// <summary>
    /// Empowered vortices hide the circle sprite instead of moving it to the TargetLineGround
    /// sorting layer.
    /// </summary>
    public void ChangeSortingLayer()
    {
        if (isEmpowered)
        {
            spriteRenderer.enabled = false;
        }
        else
        {
            spriteRenderer.sortingLayerName = "TargetLineGround";
        }
    }
}
