using UnityEngine;

/* this script controls the shockbox effect for the lightning boss
*/
public class ShockBox : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShockBox.prefab"));
        }
    }

    #region Inspector Connections

    public Transform[] transArr;
    public SpriteRenderer[] spriteArr;
    public Sprite shockSprite;

    #endregion

    #region Connections

    private LightningBoss parentBoss;

    #endregion

    #region Variables

    //Stopwatches & Lerping
    private int moveStopwatchID;
    private float moveLerpValue;
    private bool moveCompleted;

    private int delayStopwatchID;
    private bool delayCompleted;

    //Properties
    Vector2 centerPosition = Vector2.zero;
    Vector2[] cornerArr = new Vector2[4];
    string skillID = string.Empty;
    float hitRange = 1f;
    int hitCount = 1;
    float moveTime = 0.35f;
    float delayTime = 0.25f;

    //flags
    bool destroyQueued = false;

    #endregion

    #region Initialization

    //optimized init to save computation from doing this twice
    public void Initialize(LightningBoss givenBoss, string givenID, float givenRange, int givenCount, float givenMove, float givenDelay)
    {
        parentBoss = givenBoss;
        skillID = givenID;
        hitRange = givenRange;
        hitCount = givenCount;
        moveTime = givenMove;
        delayTime = givenDelay;

        //Properties
        centerPosition = transform.position;
        // Corners run clockwise from top-left, so pairing i with (i + 1) % 4 walks the four sides
        // of the square.
        cornerArr[0] = centerPosition + (new Vector2(-1, 1) * hitRange);
        cornerArr[1] = centerPosition + (new Vector2(1, 1) * hitRange);
        cornerArr[2] = centerPosition + (new Vector2(1, -1) * hitRange);
        cornerArr[3] = centerPosition + (new Vector2(-1, -1) * hitRange);
    }

    #endregion

    #region Main Functionality

    // Use this for initialization
    void Start()
    {
        moveStopwatchID = ChaosStopwatch.Begin(moveTime);
    }

    //moving to fixed update so the movement looks smoother and less staggered
    void FixedUpdate()
    {
        if (destroyQueued)
        {
            return;
        }

        // Stage one slides the four markers from the centre out to the corners over moveTime;
        // later stages wait until it ends.
        if (!moveCompleted)
        {
            // The smoothed value is compared to 1 below, so the stage ends only once the smoothing
            // returns a full 1.
            moveLerpValue = Globals.GetSmoothLerpValue(ChaosStopwatch.GetTimePercentage(moveStopwatchID));
            for (int i = 0; i < 4; i++)
            {
                transArr[i].position = Vector2.Lerp(centerPosition, cornerArr[i], moveLerpValue);
            }

            //this if statement processes while the above statement works
            if (moveLerpValue >= 1f)
            {
                moveCompleted = true;
                delayStopwatchID = ChaosStopwatch.Begin(delayTime);

                SoundManager.PlayWithDistAndSPR("IonSpike", transform.position, 0.9f);

                //create warning; each projectile is a pair of points based off a path of shifting by 1, so that 0,1 creates one watchdog, 1,2 creates one watchdog, etc
                for (int i = 0; i < 4; i++)
                {
                    // One warning per side, using the same corner pairs the streams use later, so
                    // each warning matches the beam that follows.
                    CreateWarning(cornerArr[i], cornerArr[(i + 1) % 4]);
                }
            }
            else
            {
                return;
            }
        }


        // Stage two holds the warning for delayTime before any damage.
        if (!delayCompleted)
        {
            //ends here if stopwatch not complete
            if(!ChaosStopwatch.Check(delayStopwatchID))
            {
                return;
            }

            delayCompleted = true;
        }

        //burst code here. start code by changing sprite!
        for(int i = 0; i < 4; i++)
        {
            //gernerates a stream for each corner
            CreateStream(cornerArr[i], cornerArr[(i+1)%4]);
            spriteArr[i].sprite = shockSprite;
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, transArr[i].position);
            PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(2, transArr[i].position);
        }

        CameraController.ShakeCamera(0.25f);

        destroyQueued = true;
        // The object lives one eighth of a second per hit, e.g. 4 hits give 0.5 s, so the streams
        // can play out before the markers break.
        Destroy(gameObject, hitCount * 0.125f);
    }

    void CreateStream (Vector2 givenStart, Vector2 givenEnd)
    {
        if(parentBoss != null)
        {
            // Streams need the boss; without one the box still animates but deals no damage.
            parentBoss.CreateStream(skillID, givenStart, givenEnd, hitCount, 0.1f, 0.375f);
        }
    }

    void CreateWarning (Vector2 givenStart, Vector2 givenEnd)
    {
        if(parentBoss != null)
        {
            parentBoss.CreateWarning(givenStart, givenEnd);
        }
    }

    #endregion


    //Called on destruction
    void OnDestroy()
    {
        ParticleEffect iceShardEmitter = PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter");
        ParticleEffect iceSparkEmitter = PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter");

        for (int i = 0; i < 4; i++)
        {
            // transArr must still hold four entries here, because the debris is thrown from each
            // corner marker.
            iceShardEmitter.Emit(5, transArr[i].position, ParticleEffectOverrides.StartSpeed1);
            iceSparkEmitter.Emit(8, transArr[i].position);
        }
    }
}
