/*
 * Fires a delayed mortal-coil attack. On Start it begins a timer of targetTime seconds, aims and
 * shows the target line, records the sprite's position as the launch point and plays burst,
 * crackle and charge effects. Update polls that timer and, when it expires, spawns a single
 * MortalCoil at the launch point and hides the line. From then on the orb stays alive only until
 * the coil object is gone, and then destroys itself. StopCoil lets an outside caller end both
 * early.
 */
using UnityEngine;

public class ChaosCoilOrb : MonoBehaviour {
    /// <summary>
    /// Loaded from the bundle on first access and cached in this static field for every later
    /// instance.
    /// </summary>
    static GameObject prefab;
    public static GameObject Prefab => 
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosCoilOrb.prefab"));

    #region Attributes
    public string skillCategory, skillID;
    Transform spriteTrans;
    TargetLine targetLine;
    [HideInInspector] public Vector2 targetVector;
    int targetStopwatchID;
    [HideInInspector] public float targetTime = 1f;
    [HideInInspector] public GameObject parentObject;
    public Vector2 lineStartPos;
    Vector2 lineEndPos;
    float lineLength;
    public MortalCoil currentMC;
    bool coilCreated;
    /// <summary>
    /// Handlers attached to the coil's attack box when the coil is created and detached again in
    /// StopCoil.
    /// </summary>
    public Attack.EntityCollisionEventHandler chaosCoilHitHandlers;
    float attackDiameter = 1f;
    float attackRange = 24f;
    #endregion

    void Awake() {
        spriteTrans = transform.Find("Sprite");
        targetLine = transform.Find("TargetLine").GetComponent<TargetLine>();
    }

    void Start() {
        // start timed target
        targetStopwatchID = ChaosStopwatch.Begin(targetTime);

        // show target line
        targetLine.aimVector = targetVector;
        targetLine.PointTowards(targetVector);
        targetLine.IsVisible(true);

        // init vectors
        lineStartPos = spriteTrans.position;

        // play sound effect
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(
            2, lineStartPos
        );
        SoundManager.PlayAudioWithDistance(
            "ChaosLightningCrackle", lineStartPos,
            maxDistFromListener: 24f, overridePitch: Random.Range(0.8f, 1.2f)
        );
        // The charge effect plays for 30% of the targeting time, so 0.3 s with the default
        // targetTime of 1.
        PoolManager.GetPoolItem<ParticleEffect>("ChaosBlobChargeEffect").Play(
            20f, (Vector3)lineStartPos + new Vector3(0f, 0.15f, 0f), playTime: targetTime * 0.3f
        );
    }

    void Update() {
        if (!coilCreated) {
            if (ChaosStopwatch.Check(targetStopwatchID)) {
                // turn off target line
                coilCreated = true;
                CreateMortalCoil();
                targetLine.IsVisible(false);
            }
            return;
        }

        // Unity's null check is also true once the coil object has been destroyed, so this line
        // lets Update fall through to cleanup after the coil ends.
        if (currentMC != null) return;
        CleanUpObjects();
    }

    #region Attack Functions
    void CreateMortalCoil() {
        currentMC = Globals.ChaosInst<MortalCoil>(
            MortalCoil.Prefab, transform, lineStartPos
        );
        currentMC.Initialize(
            spriteTrans.position, targetVector, skillCategory, skillID, true,
            parentObject == null ? transform : parentObject.transform,
            attackRange
        );
        currentMC.returningSnapDistance = 0.5f;
        currentMC.goThroughWalls = true;
        currentMC.delayStopwatchTime = 0.3f;
        // Removing before adding keeps the handlers from being attached twice to the same attack
        // box.
        currentMC.attackBox.entityCollisionEventHandlers -= chaosCoilHitHandlers;
        currentMC.attackBox.entityCollisionEventHandlers += chaosCoilHitHandlers;
    }
    #endregion

    #region Destroy and Cleanup
    bool destroyQueued;
    void CleanUpObjects() {
        // Update keeps running until the deferred Destroy takes effect, and StopCoil can also
        // reach this, so the flag limits it to a single Destroy call.
        if (destroyQueued) return;
        destroyQueued = true;

        // destroy self
        Destroy(gameObject);
    }

    // signal from Depart to stop generating coil and clean up
    public void StopCoil() {
        // destroy Mortal Coil if it exists
        if (currentMC != null) {
            currentMC.attackBox.entityCollisionEventHandlers -= chaosCoilHitHandlers;
            Destroy(currentMC.gameObject);
        }

        CleanUpObjects();
    }
    #endregion
}
