/*
 * Raises a stone one unit above its spawn point over riseDelay, and deactivates its attack object
 * when the rise ends. The stone then stands until Shatter is called or its three-second life
 * stopwatch runs out. Shatter turns the stone's attack into a levelled EarthBurst that also
 * carries NegateProjectiles. Both paths end in BreakStone, which spawns debris and destroys the
 * object.
 */
using UnityEngine;

using Chaos;

public class ShatterStone : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShatterStone.prefab");
            return prefab;
        }
    }

    [HideInInspector]
    public Rigidbody2D rigidbody2D;
    public Attack attack;

    ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(3F);

    Vector2 originPosition;
    Vector2 risePosition;
    bool riseComplete;
    ChaosQuickStopwatch riseStopwatch = new ChaosQuickStopwatch(0F);
    [HideInInspector]
    public float riseDelay = 0.125F;

    public int burstLevel = 2;
    public float burstScale = 2.5F;
    Vector2 shatterPosition;

    public void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    public void Start()
    {
        lifeStopwatch.IsRunning = true;
        originPosition = transform.position;
        risePosition = originPosition + Vector2.up;

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(DustEmitter.DefaultOutburstAmount, 0.5F, 5F, -1F, originPosition);
        // riseStopwatch is built with no delay and given riseDelay here, so riseDelay must be set
        // before Start.
        riseStopwatch.SetDelay(riseDelay, false, true);
    }

    public void Update()
    {
        if (!lifeStopwatch.IsRunning)
            BreakStone();
    }

    public void FixedUpdate()
    {
        if (!riseComplete)
        {
            // Vector2.Lerp clamps the stopwatch's TimePercentage to the range 0 to 1, so at 0.5
            // the stone sits half a unit above its origin.
            rigidbody2D.MovePosition(Vector2.Lerp(originPosition, risePosition, riseStopwatch.TimePercentage));
            riseComplete = !riseStopwatch.IsRunning;
            if (riseComplete)
                attack.gameObject.SetActive(false);
        }
    }
    public void Shatter()
    {
        shatterPosition = transform.position;
        // The level is raised before the burst is created, so the burst receives the upgraded
        // atkInfo.
        attack.ChangeAttackInfoLevel(burstLevel);
        EarthBurst burst = EarthBurst.CreateBurst(shatterPosition, attack.atkInfo, burstScale);
        burst.attack.knockbackOverwriteVector = attack.knockbackOverwriteVector;
        burst.gameObject.AddComponent<NegateProjectiles>();
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(DustEmitter.DefaultOutburstAmount, emitPosition: originPosition);
        SoundManager.PlayWithDistAndSPR("ShatterStone", shatterPosition, 1);
        CameraController.ShakeCamera();
        BreakStone();
    }

    public void BreakStone()
    {
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(3, transform.position, RockDebrisEmitter.SmallCircleExplosionOverride);
        Destroy(gameObject);
    }
}
