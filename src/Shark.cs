/*
 * Plays a shark summon that circles, then chomps. It loops the Circle animation until its duration
 * stopwatch stops (with useDuration) or anim.AnimPlayed(1F) returns true. It then plays Chomp
 * once, with camera shake, splash and sound, and destroys its linked IceDecoy. If the decoy enters
 * a state whose name contains "Fall" first, the shark destroys itself instead.
 */
using UnityEngine;
using Chaos;

public class Shark : Entity
{
    private static GameObject _prefab;

    public IceDecoy iceDecoy;

    public bool useDuration;
    /// <summary>
    /// Created only in Start and only when useDuration is set, so useDuration and duration must be
    /// set before Start.
    /// </summary>
    ChaosQuickStopwatch durationStopwatch;
    public float duration = 1F;

    bool attackStarted;
    bool attacking;
    public int biteAtkLevel = 2;
    [HideInInspector]
    public SpriteRenderer poolSprite;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/Shark.prefab");
            return _prefab;
        }
    }

    public override void Awake()
    {
        base.Awake();

        anim = GetComponent<Animator>();
        attack = GetComponentInChildren<Attack>();

        poolSprite = transform.Find("PoolSprite").GetComponent<SpriteRenderer>();
    }
    public override void Start()
    {
        base.Start();

        anim.Play("Circle", -1, 0);

        if (useDuration)
        {
            durationStopwatch = new ChaosQuickStopwatch(duration);
            durationStopwatch.IsRunning = true;
        }
    }

    public override void Update()
    {
        base.Update();

        if (iceDecoy != null && iceDecoy.currentStateName.Contains("Fall"))
        {
            Destroy(gameObject);
            return;
        }

        if (useDuration)
        {
            if (durationStopwatch.IsRunning)
                return;
        }
        else
        {
            if (!anim.AnimPlayed(1F))
                return;
        }

        // attackStarted makes the chomp sequence run once, even though later updates keep passing
        // the checks above.
        if (!attackStarted)
        {
            attackStarted = true;
            anim.Play("Chomp", -1, 0);
            CameraController.ShakeCamera(1F, false);
            PoolManager.GetPoolItem<AnimEffect>("WaterBombExplosion").Play(transform.position + Vector3.up);
            SoundManager.PlayAudioWithDistance("AquaBeamStart", this.transform.position);
            if (iceDecoy != null)
                Destroy(iceDecoy.gameObject);
        }
    }

    /// <summary>
    /// Emits particleCount drops at each of pointsOnCircle positions, each from
    /// Globals.GetCirclePositionVector scaled by radius around the shark. The defaults give 18
    /// emitters of 4 drops at radius 2.
    /// </summary>
    public void EmitWaterDropCircle(int pointsOnCircle = 18, float radius = 2F, int particleCount = 4)
    {
        for (int i = 0; i < pointsOnCircle; i++)
        {
            PoolManager.GetPoolItem<WaterDropEmitter>()
                .Emit(particleCount, transform.position + ((Vector3)Globals.GetCirclePositionVector(pointsOnCircle, i) * radius));
        }
    }

    public void ChompBiteEffect()
    {
        // The level changes first, so hits after the bite use biteAtkLevel.
        attack.ChangeAttackInfoLevel(biteAtkLevel);
        SoundManager.PlayAudioWithDistance("SummonSharkExplosion", this.transform.position);
        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(3, transform.position + Vector3.up);
        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(3, transform.position + (Vector3.up * 1.5F));
        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(3, transform.position + (Vector3.up * -1.5F));
        CameraController.ShakeCamera(1F, true);
        PoolManager.GetPoolItem<AnimEffect>("WaterBombExplosion").Play(transform.position + Vector3.up);
    }
    public void ChompEndEffect()
    {
    }
}
