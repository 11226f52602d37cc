/*
 * Drives a single lightning bolt's attack and its effects. Start chooses between two modes: either
 * the bolt's own collider deals the hit, or the collider is switched off and a LightningBurst
 * carrying the same attack info does the damage, with extra hit particles. Animation frame events
 * call the callbacks to place a burn mark, shake the camera and play the thunder sound.
 */
using UnityEngine;

public class LightningStrike : MonoBehaviour
{
    #region Static Variables

    private static GameObject prefab;

    #endregion

    #region Static Properties

    public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningStrike.prefab"));

    #endregion

    #region Public Variables

    public bool spawnLightningBurst;
    public bool spawnBurnMark = true;
    public float lightningBurstScale = 1f;
    public bool playAudio = true;

    [HideInInspector] public Animator anim;
    [HideInInspector] public Attack attack;

    #endregion

    #region Private Variables

    public SpriteRenderer spriteRenderer;

    private Collider2D attackCol;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        attackCol = attack.GetComponent<Collider2D>();
    }

    private void Start()
    {
        // If the strike bursts, we don't want the initial frame to double-hit. Have the burst work on single-frame strikes.
        if (spawnLightningBurst)
        {
            attackCol.enabled = false;
            // The burst's own audio is muted on the returned instance.
            LightningBurst.CreateBurst(transform.position, attack.atkInfo, lightningBurstScale).playAudio = false;
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, transform.position);
        }
        else
        {
            attackCol.enabled = true;
        }
    }

    #endregion

    #region Callback Methods

    // These methods are called in the Animation Frame Events.

    public void SpawnBurnMark()
    {
        if (spawnBurnMark)
        {
            PoolManager.GetPoolItem<ParticleEffect>("BurnMarkXSmallEmitter").Emit(1, transform.position);
        }

        // The camera shakes on every strike, even when the burn mark is turned off.
        CameraController.ShakeCamera(0.25f);
    }

    public void PlayLightningAudio()
    {
        if (playAudio)
        {
            SoundManager.PlayWithDistAndSPR("Shockwave", transform.position, 1f);
        }
    }

    #endregion
}
