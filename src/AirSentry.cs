/*
 * Spawns a ring of sentries that fire arrows at nearby enemies until all are spent. Init has to
 * run before Start for its count to size the sentry array. Start keeps the template as one sentry,
 * clones the rest around a circle and shuffles the array. Update scans for enemies within 8 units
 * and makes two or three firing attempts, each using up the last remaining sentry. When none
 * remain, ResetProjectile bursts wind and sends one arrow in a random direction for each leftover
 * sentry.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos.ArrayExtensions;

public class AirSentry : Projectile {
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/AirSentry.prefab"));
        }
    }

    public Transform sentryContainer;
    public GameObject sentryTemplate;

    /// <summary>
    /// Number of sentries not yet fired; it also indexes the next sentry to fire, counting down
    /// from the end of sentryObjArr.
    /// </summary>
    private int sentryCount = 10;
    private GameObject[] sentryObjArr;
    private Vector3 sentryPos;
    private List<GameObject> targetList;
    private List<GameObject> ignoreList;
    private TargetInfo currentInfo;
    private Arrow currentArrow;

    private Vector2 atkVector;
    private string skillCat = string.Empty;
    private string skillID = string.Empty;

    private ChaosQuickStopwatch targetStopwatch = new ChaosQuickStopwatch(0.1f);
    private ParticleEffect shootEffect;
    private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.08f);

    public void Init(List<GameObject> givenList, string givenCat, string givenID, int givenCount) {
        ignoreList = givenList;
        skillCat = givenCat;
        skillID = givenID;
        sentryCount = givenCount;
    }

    public override void Start() {
        base.Start();
        Vector2 startPos = transform.position;
        sentryObjArr = new GameObject[sentryCount];
        // Index 0 reuses the template itself, so only sentryCount − 1 clones are made; sentryCount
        // must be at least 1 here.
        sentryObjArr[0] = sentryTemplate;
        
        for (int i = 1; i < sentryCount; i++) {
            atkVector = Globals.GetCirclePositionVector(sentryCount, i);
            sentryObjArr[i] = Instantiate(sentryTemplate, startPos + atkVector * 0.75f, Globals.GetRotationQuaternion(atkVector), sentryContainer);
        }
        sentryObjArr.Shuffle();
    }

    public override void Update() {
        base.Update();
        PlayAudio();

        if(targetStopwatch.IsRunning == true) { return; }

        targetStopwatch.IsRunning = true;
        
        targetList = Entity.GetAllTargetsInRange(
            GameController.enemies, transform.position, 8f, false,
            ignoreList, parentObject, true, ChaosCollisions.layerUpperWallAndObst
        );

        if(targetList.Count == 0) { return; }

        shootEffect = PoolManager.GetPoolItem<ParticleEffect>("SpinningCircleBurst");

        // Random.Range with ints excludes the upper bound, so i starts at 1 or 2 and the loop
        // makes two or three attempts; a null target info uses up an attempt but no sentry.
        for(int i = Random.Range(1, 3); i >= 0; --i) {
            if(targetList.Count == 0) { break; }

            currentInfo = Entity.GetTargetInfoFromObject(targetList[0], 0f);
            targetList.RemoveAt(0);
            if(currentInfo == null) { continue; }
            
            // Decrementing first makes sentryCount the index of the sentry being fired; if that
            // slot's object is gone, the arrow starts from the projectile's centre instead.
            sentryCount--;
            if (sentryObjArr[sentryCount] != null) {
                sentryPos = sentryObjArr[sentryCount].transform.position;
                sentryObjArr[sentryCount].SetActive(false);
            } else {
                sentryPos = transform.position;
            }
            
            CreateArrow((Vector2)sentryPos, (currentInfo.hurtBoxPosition - sentryPos).normalized);

            // After the last sentry fires, ResetProjectile runs with sentryCount at 0, so its
            // leftover loop fires no extra arrows.
            if(sentryCount <= 0) {
                ResetProjectile();
                break;
            }
        }
    }

    public override void FixedUpdate() {
        base.FixedUpdate();
        if (sentryContainer !=  null) {
            sentryContainer.Rotate(rotationVector * Time.fixedDeltaTime);
        }
    }

    public override void ResetProjectile() {
        base.ResetProjectile();
        
        sentryPos = transform.position;
        WindBurst.CreateBurst(sentryPos, string.Empty, string.Empty, 1, 1.5f);
        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect").Emit(1, sentryPos);
        
        // Each sentry still unfired at reset becomes one arrow fired from the centre in a random
        // direction.
        for(int i = 0; i < sentryCount; i++) {
            CreateArrow((Vector2)sentryPos, Random.insideUnitCircle.normalized);
        }
    }

    private static Vector3 thinScale = new Vector3(0.75f, 1f, 1f);
    /// <summary>
    /// Fires a fast, short-lived arrow along givenVector that knocks targets in that same direction
    /// and keeps flying after hits. shootEffect is only set by a scan that found targets, so an
    /// arrow created before any such scan emits no particles.
    /// </summary>
    private void CreateArrow(Vector2 givenPosition, Vector2 givenVector) {
        currentArrow = (Arrow) Projectile.CreateProjectile(parentEntity, Arrow.Prefab, givenPosition, Globals.GetRotationQuaternion(givenVector));
        currentArrow.attackBox.SetAttackInfo(skillCat, skillID, 1, false);
        currentArrow.attackBox.knockbackOverwriteVector = givenVector;
        currentArrow.moveVector = givenVector;
        currentArrow.moveSpeed = 32f;
        currentArrow.flyTime = 0.25f;
        currentArrow.disableOnHit = false;
        currentArrow.transform.localScale = thinScale;
        
        SoundManager.PlayWithDistAndSPR("WindSnap", givenPosition, 1.25f);
        if (shootEffect != null) {
	        shootEffect.Emit(1, (Vector3)givenPosition, ParticleEffectOverrides.StartLifeTime0p2, Globals.GetRotationVector(givenVector));
        }
    }

    /// <summary>
    /// Plays the wind sound only while audioStopwatch is idle and starts it again, limiting how
    /// often the sound repeats.
    /// </summary>
    private void PlayAudio() {
        if (audioStopwatch.IsRunning == true) { return; }

        audioStopwatch.IsRunning = true;
        SoundManager.PlayAudioWithDistance("WindCircle", transform.position, null, 24f, -1f, 1.25f);
    }
}
