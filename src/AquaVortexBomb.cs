/*
 * A thrown bomb that leaves a trail of water drops while it flies. On landing it bursts into a
 * splash and spawns an AquaVortex that carries the skill data given through SetSkillData. Start
 * ties the drop emitter to the sprite, InitThrow starts it looping, and OnLanding stops it before
 * the splash.
 */
using UnityEngine;
using Chaos;

public class AquaVortexBomb : ThrownItem
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/AquaVortexBomb.prefab"));
        }
    }

    public WaterDropEmitter waterDropEmitter;
    /// <summary>
    /// This is static, so all bombs share one override. The first Awake builds it, and later
    /// instances reuse it for the landing splash.
    /// </summary>
    private static ParticleSystemOverride pSysOverride;
    private AquaVortex currentAV;
    private string skillCategory = string.Empty;
    private string skillID = string.Empty;
    private int skillLevel = 1;

    public override void Awake()
    {
        base.Awake();
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        spriteTrans = spriteRenderer.transform;
        if (pSysOverride == null)
        {
            pSysOverride = new ParticleSystemOverride()
            {
                startSpeed = 20,
                startLifetime = 0.65f,
                radius = 3.5f,
            };
        }
    }

    public override void Start()
    {
        base.Start();
        // The drops follow the sprite's transform rather than this object's root.
        waterDropEmitter.followTransform = spriteTrans;
        PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, transform.position);
    }

    public override void InitThrow()
    {
        base.InitThrow();
        waterDropEmitter.Play(25, playTime: 4, loop: true);
    }

    public override void OnLanding()
    {
        base.OnLanding();
        waterDropEmitter.Stop();
        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(60, transform.position + Vector3.up * 2, pSysOverride);
        SoundManager.PlayAudioWithDistance("DelugeBomb", transform.position);
        CameraController.ShakeCamera(1f);

        // The vortex takes whatever skill data was set before landing. If SetSkillData was never
        // called, it gets an empty category and ID with level 1.
        currentAV = Globals.ChaosInst<AquaVortex>(AquaVortex.Prefab, transform.parent, transform.position);
        currentAV.attack.SetAttackInfo(skillCategory, skillID, skillLevel, false);
        currentAV.hitCount = 3;
        currentAV.hitInterval = 0.1f;
    }

    public void SetSkillData(string givenCategory, string givenID, int givenLevel)
    {
        skillCategory = givenCategory;
        skillID = givenID;
        skillLevel = givenLevel;
    }
}
