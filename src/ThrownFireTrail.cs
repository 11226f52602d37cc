/*
 * A thrown item that marks its landing area with a row of casting circles at launch and spins its
 * sprite in the air. On landing it releases a brief circular attack, an explosion, a camera shake
 * and two fire walls that run in opposite directions. Initialize must run before Start, or the
 * object destroys itself, because the marker row and both walls depend on the skill data and trail
 * vector it stores.
 */
using UnityEngine;

public class ThrownFireTrail : ThrownItem
{
    public float rotationsPerSecond = 1f;

    private static GameObject prefab = null;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            { prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThrownFireTrail.prefab"); }
            return prefab;
        }
    }

    [HideInInspector]
    public Color castColor;

    private Vector3 rotationVector;
    private FacingDirection facingDir;
    private bool initialized = false;

    private CastingCircle castingCircle;
    private int trailCount = 5;

    private string skillCategory;
    private string skillID;

    private Vector2 trailVector;
    private float explosionSize = 1.5f;

    private Vector3 landedPosition;

    public override void Awake()
    {
        base.Awake();

        // This tint is applied once, in Start, so any change must come after instantiation and
        // before Start.
        castColor = CastingCircle.enemyColor;
    }

    public void Initialize(string givenCategory, string givenID, Vector2 givenVector,
        FacingDirection facingDir)
    {
        skillCategory = givenCategory;
        skillID = givenID;
        trailVector = givenVector;
        initialized = true;
        this.facingDir = facingDir;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // rotationVector stays zero until Start computes it, so the sprite does not turn before
        // then.
        spriteRenderer.transform.Rotate(rotationVector * Time.fixedDeltaTime);
    }

    public override void Start()
    {
        // Start runs on the first frame after instantiation, so Initialize must be called in the
        // same frame as the spawn.
        if (!initialized)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            base.Start();

            // With trailCount 5, i runs from -4 to 4 and places nine circles at targetPosition + i
            // * trailVector. For trailVector (1,0), they sit at x offsets -4 through 4.
            for (int i = -trailCount + 1; i < trailCount; i++)
            {
                // Only the centre circle (i == 0) is a "Draw" circle sized by explosionSize. The
                // eight others are "Spin" circles of size 0.5.
                string itemType = i == 0 ? "Draw" : "Spin";
                CastingCirclePool.Spawn(itemType, targetPosition + i * trailVector, true, gameObject, false, false, 0f, i == 0 ? explosionSize : 0.5f, 0f, castColor, baseFlightTime);
            }

            // With rotationsPerSecond 1, the sprite turns 360 degrees per second around z. The
            // sign is negative unless the item faces right.
            rotationVector = new Vector3(0f, 0f, rotationsPerSecond * 360f * (facingDir == FacingDirection.Right ? 1f : -1f));
        }

    }

    public override void OnLanding()
    {
        base.OnLanding();

        landedPosition = transform.position;
        Attack circleAttack = Globals.ChaosInst<Attack>(Attack.CirclePrefab, transform.parent, landedPosition);
        circleAttack.SetAttackInfo(skillCategory, skillID, 1, false);
        // With explosionSize 1.5, the attack is scaled to 3 units.
        circleAttack.transform.localScale = Vector3.one * explosionSize * 2f;
        Destroy(circleAttack.gameObject, 0.125f);

        FireExplosion.SpawnExplosion(landedPosition, 1f, 1f);
        CameraController.ShakeCamera();
        CreateTrail(trailVector);
        CreateTrail(-trailVector);
             
    }

    /// <summary>
    /// Each wall starts at the landing point and moves along givenVector. Its wave pool and wave
    /// cap both equal trailCount, so one call gives at most five waves spaced 1 unit apart.
    /// </summary>
    private void CreateTrail(Vector2 givenVector)
    {
        FireWall fireWall = Globals.ChaosInst<FireWall>(FireWall.Prefab, transform.parent, landedPosition);
        fireWall.SetSkillData(skillCategory, skillID, 2, false);
        fireWall.wavePoolSize = trailCount;
        fireWall.maxWaveCount = trailCount;
        fireWall.spawnWaveThroughStopLayermask = false;
        fireWall.loseDamageOnCollisions = true;
        fireWall.moveVector = givenVector;
        fireWall.spacing = 1f;
        fireWall.spawnRate = 0.025f;
        fireWall.destroyDelay = 0.0625f;
    }

}
