/*
 * Runs an ice sword effect. Awake finds its animator, attack box and snow emitter. Start picks
 * player or boss spawn animation and plays it from initAnimTime. EndSwing shatters the sword,
 * destroys it, and also destroys the rotator parent when there is one.
 */
using UnityEngine;

public class IceSword : MonoBehaviour
{
    // Variables - Prefab
    private static GameObject prefab = null;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceSword.prefab")); }
    }

    // Variables - Public
    [HideInInspector]
    public Attack attack;
    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public float initAnimTime;
    public bool destroyParentRotator = true;

    // Variables - Private
    private string initialAnim;
    private GameObject parentRotator;

    // Variables - Component
    [HideInInspector]
    public ParticleSystem snowEmitter;

    private void Awake()
    {
        anim        = GetComponent<Animator>();
        attack      = transform.Find("IceSwordSprite/AttackBox").GetComponent<Attack>();
        snowEmitter = transform.Find("SnowEmitter").GetComponent<ParticleSystem>();
    }
    /// <summary>
    /// Runs from Start rather than Awake because it reads the attack's skill category, which has to
    /// be set after creation. Any category without "Player" uses "BossSpawn".
    /// </summary>
    private void InitializeMode()
    {
        initialAnim = "Spawn";

        if (!attack.atkInfo.skillCategory.Contains("Player"))
            initialAnim = "Boss" + initialAnim;

        // The parent is recorded only when it is named "IceSwordRotator"; any other parent is left
        // alone by EndSwing.
        if (transform.parent != null && transform.parent.gameObject.name == "IceSwordRotator")
            parentRotator = transform.parent.gameObject;
    }
    private void Start()
    {
        InitializeMode();
        anim.Play(initialAnim, -1, initAnimTime);
    }

    public void EndSwing()
    {
        // Three shard bursts at offsets of 3, 4 and 5 added to localPosition and mapped through
        // TransformPoint, spread along the blade. The lower point gets the larger count.
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(20, transform.TransformPoint(transform.localPosition + new Vector3(0, 3.0f, 0)));
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.TransformPoint(transform.localPosition + new Vector3(0, 4.0f, 0)));
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.TransformPoint(transform.localPosition + new Vector3(0, 5.0f, 0)));

        SoundManager.PlayAudioWithDistance("IceBreak", transform.position, null);
        SoundManager.PlayAudioWithDistance("Shatter", transform.position, null, 0.9f);

        Destroy(gameObject);
        // destroyParentRotator set to false keeps a shared rotator alive after this sword is gone.
        if (destroyParentRotator && parentRotator != null)
            Destroy(parentRotator);
    }
}
