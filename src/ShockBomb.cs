using Chaos;
using UnityEngine;

/* This class is a general purpose class used by aoe lightning spells to create a lingering area effect during the skill's decision delay
*/

public class ShockBomb : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShockBomb.prefab"));
        }
    }

    /// <summary>
    /// Starts at the shared default radius; Init replaces it with the override when one above zero
    /// is given.
    /// </summary>
    private float curBurstRadius = burstRadius;
    private static int strikeCount = 5; //amount of strikes before a burst
    private static float burstRadius = 2.25f; //radius of the impact burst
    private float delayTime = 0.625f; //amount of delay before the impact burst triggers

    private float lerpThreshold = 0.1f;

    private string skillCat = string.Empty; //The category of the skill that instantiated the encapsulating instance
    private string skillID = string.Empty; //The ID of the skill that instantiated the encapsulating instance

    private ParticleEffect currentLF;
    private ParticleSystemOverride lfOverride;

    private int delayStopwatchID; //id of the stopwatch that counts the time to burst
    private float lerpValue;
    private bool playAudio = false;

    private bool destroyQueued = false; //bool to determine if this instance should be destroyed after its delay is fulfilled


    //vectors
    Vector2 currentPosition;

    public bool useCastingCircle = false;
    private CastingCircle currentCC;

    #region Generic Initialization

    //generic init func
    public void Init(string givenCat, string givenID, bool givenAudio, float givenDelayTime = 0.625f, float radiusOverride = 0f)
    {
        skillCat = givenCat;
        skillID = givenID;
        playAudio = givenAudio;
        delayTime = givenDelayTime;

        // Zero or a negative override keeps the default 2.25 radius, so callers pass 0 to mean "no
        // override".
        if(radiusOverride > 0f)
        {
            curBurstRadius = radiusOverride;
        }
        else
        {
            curBurstRadius = burstRadius;
        }
    }

    #endregion

    #region Main Functionality

    // Use this for initialization
    void Start()
    {
        currentPosition = transform.position;

        //Lightning Field
        currentLF = PoolManager.GetPoolItem<ParticleEffect>("LightningField");
        currentLF.Play(emissionRate: 10f, position: currentPosition);
        lfOverride = new ParticleSystemOverride { simulationSpace = ParticleSystemSimulationSpace.Local, radius = 0.25f };

        delayStopwatchID = ChaosStopwatch.Begin(delayTime);

        if (useCastingCircle)
        {
            // The circle is drawn 0.25 inside the burst radius and over the same delay, so it
            // finishes drawing as the burst fires.
            currentCC = CastingCirclePool.Spawn("Draw", currentPosition, false, null, true, false, 0f, curBurstRadius - 0.25f, 0f, CastingCircle.enemyColor, delayTime);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (destroyQueued)
        {
            return;
        }

        lerpValue = ChaosStopwatch.GetTimePercentage(delayStopwatchID);

        // Once the delay is used up, the burst fires a single time; destroyQueued keeps later
        // frames out of this branch.
        if (lerpValue >= 1f)
        {
            destroyQueued = true; //this is done to insure this isn't done twice
            
            //Damage
            LightningBurst.CreateBurst(currentPosition, skillCat, skillID, 1, curBurstRadius, false);
            CameraController.ShakeCamera(0.25f);

            if (playAudio)
            {
                SoundManager.PlayWithDistAndSPR("ThunderClap", currentPosition, 1f);
            }
            // Pooled effects are returned before Destroy; OnDestroy calls this again, which is
            // harmless because both references are nulled.
            ResetObjs();

            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        }
        else if(lerpValue > lerpThreshold)
        {
            lerpThreshold += 0.1f;
            // The emission radius grows with progress, e.g. at 50% of a 2.25 burst the ring sits
            // at about 1.125.
            lfOverride.radius = Mathf.Lerp(0f, curBurstRadius, lerpValue);

            if (currentLF != null)
            {
                currentLF.Emit(particleCount: 3, position: currentPosition, overrides: lfOverride);
            }

            if (playAudio)
            {
                SoundManager.PlayWithDistAndSPR("SparkLoopShort", currentPosition, 1);
            }
        }
    }

    //temp method to stop all child objects after reaching the desired radius
    void ResetObjs()
    {
        if (currentLF != null)
        {
            currentLF.Stop();
            currentLF = null;
        }

        if(currentCC != null)
        {
            currentCC.Reset(false);
            currentCC = null;
        }
    }

    #endregion

    #region Self Destruction

    //Called on destruction
    void OnDestroy()
    {
        ResetObjs();
    }

    #endregion

}
