/*
 * A chaos projectile that splits on landing and spawns ChaosPillar attacks. A primer cluster
 * hovers briefly once it starts falling and is then rethrown onto its own spot. On landing it
 * scatters a ring of smaller non-primer clusters, and each of those spawns a pillar where it
 * lands. In ultimate mode the primer also spawns a pillar and chains a new centre primer while
 * cascadeCount stays above zero. Skill data from SetSkillInfo is copied to every child and pillar,
 * and FixedUpdate destroys a cluster once its lifeStopwatch stops.
 */
using UnityEngine;
using Chaos;

public class ChaosCluster : ThrownItem
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ChaosCluster.prefab"));
        }
    }

    private ChaosCluster currentCC;
    public bool isPrimer = true;
    /// <summary>
    /// This is built with 4 and started in Start. Once it is no longer running, FixedUpdate
    /// destroys the cluster, and a primer stops it itself after landing.
    /// </summary>
    private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(4);
    private ChaosQuickStopwatch floatStopwatch = new ChaosQuickStopwatch(0.125f);
    private string skillCategory = string.Empty;
    private string skillID = string.Empty;
    private Vector2 currentPosition;
    private Vector2 seedVector;
    private int clusterCount = 6;
    public int pillarHitCount = 8;
    public float pillarInterval = 0.1f;
    public int pillarFinalLevel = 2;
    private Vector3 floatPosition;
    private Vector3 floatOffsetPos;
    private bool floatStarted;
    private bool floatCompleted;
    private int skillLevel;
    private bool skillIsUltimate;
    private ChaosPillar currentCP;

    /// <summary>
    /// Counts the remaining primer landings in ultimate mode. Each primer decrements it on landing
    /// and hands the new value to its centre child. Starting at 3, primers land with 2, 1 and 0
    /// left, so three primers fire before the chain stops.
    /// </summary>
    public int cascadeCount;
    public bool skipStartParticles;

    public override void Start()
    {
        base.Start();
        lifeStopwatch.IsRunning = true;
        currentPosition = transform.position;

        if (isPrimer)
        {
            ChaosBurst.Spawn(currentPosition, 5);
            if (!skipStartParticles)
            {
                PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, currentPosition);
            }
            SoundManager.PlayWithDistAndSPR("ChaosBeamStart", currentPosition, 1);
        }
    }

    public override void FixedUpdate()
    {
        if (!lifeStopwatch.IsRunning && gameObject != null)
        {
            Destroy(gameObject);
        }

        // While the cluster hovers, the base movement is skipped so the sprite holds its lerped
        // height instead of continuing the fall.
        if (!floatStarted || floatCompleted)
        {
            base.FixedUpdate();
        }

        if (!isPrimer)
        {
            return;
        }

        // The hover begins the first time a primer starts falling. The sprite is raised one unit
        // from its local position at that moment over the floatStopwatch span.
        if (!floatStarted && isFalling)
        {
            floatStarted = true;
            floatStopwatch.IsRunning = true;
            floatPosition = spriteTrans.localPosition;
            floatOffsetPos = floatPosition + Vector3.up;
        }

        if (floatStarted && !floatCompleted)
        {
            if (floatStopwatch.IsRunning)
            {
                spriteTrans.localPosition = Vector3.Lerp(floatPosition, floatOffsetPos, floatStopwatch.TimePercentage);
            }
            else
            {
                // When the hover stopwatch stops, the primer is rethrown at its own position with
                // a short flight, a lower landing height and a reduced arc. For a throw height of
                // 5, the new height is 5 * 0.5 + 0.5 = 3.
                floatCompleted = true;
                spriteStartPosition = spriteRenderer.transform.localPosition;
                landedHeight = 0.4f;
                baseFlightTime = 0.1f;
                throwHeight = throwHeight * 0.5f + 0.5f;
                ThrowToTargetVector(transform.position);
                PoolManager.GetPoolItem<DashAirBurst>().Burst(transform.position + Vector3.up * 3, Vector2.up, false);
                PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(1, transform.position + Vector3.up * 3, ParticleEffectOverrides.StartColorAlpha0p25, Globals.GetRotationVector(Vector3.up));
                SoundManager.PlayWithDistAndSPR("ChaosBall", transform.position, 1);
            }
        }
    }

    public override void OnLanding()
    {
        base.OnLanding();
        currentPosition = transform.position;

        if (isPrimer)
        {
            cascadeCount -= 1;
            // Ultimate mode fires a pillar here and chains a centre primer. Otherwise a small
            // non-primer dropped on the same spot puts the pillar there.
            if (skillIsUltimate)
            {
                CreateChaosPillar(currentPosition);
                if (cascadeCount > 0)
                {
                    CreateSecondaryCluster(currentPosition, currentPosition, true);
                }
            }
            else
            {
                CreateSecondaryCluster(currentPosition, currentPosition);
            }
            seedVector = Random.insideUnitCircle.normalized;
            // Six clusters are spaced around a random seed direction by GetRotatedCircleVector,
            // and each is thrown a random 2.75 to 5.5 units out.
            for (int i = 0; i < clusterCount; i++)
            {
                CreateSecondaryCluster(currentPosition, currentPosition + (Globals.GetRotatedCircleVector(clusterCount, i, seedVector) * Random.Range(2.75f, 5.5f)));
            }
            PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(5, currentPosition);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.33f, emitPosition: currentPosition);
            CameraController.ShakeCamera(0.4f);
            SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", currentPosition);
            SoundManager.PlayAudioWithDistance("ChaosBeamStart", currentPosition);
            ChaosBurst.Spawn(currentPosition, 50);
            // Stopping the stopwatch makes the next FixedUpdate destroy the primer.
            lifeStopwatch.IsRunning = false;
        }
        else
        {
            CreateChaosPillar(currentPosition);
            ChaosBurst.Spawn(currentPosition, 5);
        }
    }

    public void SetSkillInfo(string givenCategory, string givenID, int givenLevel, bool givenUlt)
    {
        skillCategory = givenCategory;
        skillID = givenID;
        skillLevel = givenLevel;
        skillIsUltimate = givenUlt;
    }

    private void CreateSecondaryCluster(Vector2 givenPosition, Vector2 givenLocation, bool isCenter = false)
    {
        currentCC = Globals.ChaosInst<ChaosCluster>(Prefab, transform.parent, givenPosition);
        currentCC.SetSkillInfo(skillCategory, skillID, skillLevel, skillIsUltimate);
        if (isCenter)
        {
            currentCC.cascadeCount = cascadeCount;
            // A centre child is only made while cascadeCount is above zero, so it is always a
            // primer with a slower, higher throw.
            currentCC.isPrimer = cascadeCount > 0;
            currentCC.baseFlightTime = 0.75f;
            currentCC.throwHeight = 5;
        }
        else
        {
            // Ring children are drawn at 0.625 scale and thrown faster and lower. As non-primers
            // they skip the hover and spawn a pillar on landing.
            currentCC.spriteTrans.localScale = Vector3.one * 0.625f;
            currentCC.isPrimer = false;
            currentCC.baseFlightTime = 0.35f;
            currentCC.throwHeight = 3;
        }
        currentCC.ThrowToTargetVector(givenLocation);
    }

    private void CreateChaosPillar(Vector2 givenPosition)
    {
        currentCP = Globals.ChaosInst<ChaosPillar>(ChaosPillar.Prefab, transform.parent, givenPosition);
        // Pillars share the cluster's skill data and fire pillarHitCount hits pillarInterval
        // apart, by default 8 hits every 0.1 seconds, with no cast circle or charge effect.
        currentCP.attack.SetAttackInfo(skillCategory, skillID, skillLevel, skillIsUltimate);
        currentCP.finalAttackLevel = pillarFinalLevel;
        currentCP.useCastCircle = false;
        currentCP.readyTime = 0.0625f;
        currentCP.hitInterval = pillarInterval;
        currentCP.maxHitCount = pillarHitCount;
        currentCP.useChargeEffect = false;
        currentCP.playSFXOnInterval = true;
    }
}
