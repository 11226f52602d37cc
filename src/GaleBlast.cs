/*
 * Charges a wind blast at its spawn point, then after atkDelay fires seven WindArcherChargedArrow
 * projectiles in a fan around atkVector and removes itself. Start records the position, starts the
 * attack stopwatch, plays a dust-suction effect and works out the fan directions, optionally
 * marking each with a wind rail. FixedUpdate waits for that stopwatch, fires the arrows once,
 * stops the wind particles, and then waits on a short quick stopwatch before it plays a closing
 * sound and schedules its destruction. atkVector, atkDelay, parentEntity and the skill IDs need to
 * be set before Start runs.
 */
using UnityEngine;

public class GaleBlast : MonoBehaviour
{
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/GaleBlast.prefab");
            }
            return prefab;
        }
    }
    public Vector2 atkVector = Vector2.zero;
    Vector2 currentPosition;
    Vector2 targetVector;
    WindArcherChargedArrow currentCA;
    public Entity parentEntity;
    public string skillCategory;
    public string skillID;
    public float atkDelay;
    /// <summary>
    /// Stays -1 until Start begins the stopwatch.
    /// </summary>
    int atkStopwatchID = -1;
    bool atkCompleted;
    ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.25f);
    bool delayQueued;
    float destroyDelay = 0.5f;
    /// <summary>
    /// arrowCount must not exceed this array's length of 7, because the loops index arrowVectors up
    /// to arrowCount.
    /// </summary>
    Vector2[] arrowVectors = new Vector2[7];
    int arrowCount = 7;
    public ParticleSystem[] windPartSysArr;
    ParticleEffect windRailEffect;
    ParticleEffect dustSuctionEffect;
    public bool useRailEffect;

    void Start()
    {
        currentPosition = transform.position;
        SoundManager.PlayAudioWithDistance("WindBuildup", currentPosition);

        dustSuctionEffect = PoolManager.GetPoolItem<DustSuctionEffect>();
        atkStopwatchID = ChaosStopwatch.Begin(atkDelay);

        dustSuctionEffect.Play(100, transform.position + (Vector3)atkVector * 1.5f, null, 1, null, Globals.GetRotationVector(atkVector), 0, true);

        for (int i = 0; i < arrowCount; i++)
        {
            // For seven arrows, (int)(7 * 0.5) is 3, so the offsets run from -3 to 3 and the fan
            // is centred on atkVector.
            arrowVectors[i] = Globals.GetRotatedCircleVector(32, i - (int)(arrowCount * 0.5f), atkVector);
            if (useRailEffect == true)
            {
                // The field is overwritten on each pass; every rail effect is started, and only
                // the last reference is kept.
                windRailEffect = PoolManager.GetPoolItem<LocalSyncParticleEffect>("WindRailEffect");
                windRailEffect.transform.position = currentPosition + arrowVectors[i];
                windRailEffect.transform.localEulerAngles = Globals.GetRotationVector(arrowVectors[i]);
                windRailEffect.Play(null, null, null, 0.25f);
            }
        }
    }

    void FixedUpdate()
    {
        // atkCompleted makes sure the arrows fire only once.
        if (atkCompleted == false && ChaosStopwatch.Check(atkStopwatchID) == true)
        {
            atkCompleted = true;
            CreateAllMultiShots();
            foreach (ParticleSystem item in windPartSysArr)
            {
                if (item == null)
                {
                    continue;
                }
                item.Stop();
                item.Clear();
            }
            // The closing block below runs once this quick stopwatch stops running.
            delayStopwatch.IsRunning = true;
            delayQueued = true;

            // The emitter is cleared before Stop so live particles vanish at once; nulling the
            // field keeps OnDestroy from stopping it again.
            dustSuctionEffect.effectEmitter.Clear();
            dustSuctionEffect.Stop();
            dustSuctionEffect = null;
        }

        // delayQueued makes sure the closing sound and the Destroy call happen only once.
        if (delayQueued == true && delayStopwatch.IsRunning == false && gameObject != null)
        {
            delayQueued = false;
            SoundManager.PlayWithDistAndSPR("WindCircle", currentPosition);
            Destroy(gameObject, destroyDelay);
        }
    }

    void CreateAllMultiShots()
    {
        SoundManager.PlayWithDistAndSPR("WindBlastDeep", currentPosition);

        SoundManager.PlayWithDistAndSPR("WindArrowEnd", currentPosition);

        for (int i = 0; i < arrowCount; i++)
        {
            targetVector = arrowVectors[i];
            // Each arrow spawns at the fan vector's offset from the blast, under the same parent
            // and rotated to face outward; the same vector also sets its knockback and move
            // direction.
            currentCA = Globals.ChaosInst<WindArcherChargedArrow>(WindArcherChargedArrow.Prefab, transform.parent, currentPosition + targetVector, Globals.GetRotationQuaternion(targetVector));

            // Without parentEntity, the arrows keep the owner fields the prefab gives them.
            if (parentEntity != null)
            {
                currentCA.parentEntity = parentEntity;
                currentCA.parentObject = parentEntity.gameObject;
            }

            currentCA.attackBox.SetAttackInfo(skillCategory, skillID);
            currentCA.attackBox.knockbackOverwriteVector = targetVector;
            currentCA.moveVector = targetVector;
            currentCA.moveSpeed = 42;
            currentCA.flyTime = 0.5f;
            currentCA.hitCount = 3;

            currentCA.Show();
            currentCA.Release();

            // The shockwave is placed two fan-vector lengths beyond the arrow's spawn point.
            PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(1, currentCA.transform.position + (Vector3)targetVector * 2, ParticleEffectOverrides.StartLifeTime0p5, Globals.GetRotationVector(targetVector));
        }
    }

    /// <summary>
    /// Covers destruction before the attack fires, while the suction effect is still playing.
    /// </summary>
    void OnDestroy()
    {
        if (dustSuctionEffect != null)
        {
            dustSuctionEffect.Stop();
        }
    }
}
