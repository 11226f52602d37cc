/*
 * Runs one orb of a chained dash. Once chainStopwatch finishes, the orb fires a single
 * LightningStream toward targetLocation, leaves the parent chain list, makes a burst, and destroys
 * itself after the stream's hits have had time to land. SetAttackVars supplies the target and
 * skill before Start, where SetIonVars lays an ion particle line across the gap, or cancels the
 * stream if the gap is too short or too long. A static per-ID dictionary filled by SetHitCount can
 * override how many hits the stream makes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChainedDashOrb : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChainedDashOrb.prefab")); }
    }
    public ChaosQuickStopwatch chainStopwatch;
    [HideInInspector]
    public List<Transform> parentChainList;
    public int parentID;
    public Animator anim;
    public SpriteRenderer spriteRenderer;
    public ParticleSystem originPartSys;
    public ParticleSystem ionPartSys;
    private ParticleSystem.EmissionModule ionEmitMod;
    private ParticleSystem.ShapeModule ionShapeMod;
    private float maxDistance = 16f;
    private Vector2 currentPosition;
    private Vector2 ionPosition;
    private Vector2 ionVector;
    private float ionDistance;
    [HideInInspector]
    public bool createAttack = true;
    private bool atkComplete;
    private LightningStream currentLS;
    /// <summary>
    /// This dictionary is static and shared by every orb, so its entries outlive individual orbs
    /// until SetHitCount overwrites them.
    /// </summary>
    public static Dictionary<int, int> playerIDDict = new Dictionary<int, int>();
    private int hitCount = 8;
    private float hitInterval = 0.125f;
    private Vector2 targetLocation = Vector2.zero;
    private string skillCategory = string.Empty;
    private string skillID = string.Empty;

    public void Start()
    {
        // A stopwatch assigned before Start is used as it is; otherwise the orb fires after 0.5 s.
        if (chainStopwatch == null) {
            chainStopwatch = new ChaosQuickStopwatch(0.5f);
            chainStopwatch.IsRunning = true;
        }

        SetIonVars();
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, spriteRenderer.transform.position);
        if (createAttack) {
            anim.Play("Idle", -1, 0f);
        }
        SoundManager.PlayAudioWithDistance("StaticCrackle", transform.position);
    }

    public void Update()
    {
        if (atkComplete || chainStopwatch.IsRunning) {
            return;
        }

        atkComplete = true;
        // An entry for parentID replaces the default of 8 hits.
        if (playerIDDict.ContainsKey(parentID)) {
            hitCount = playerIDDict[parentID];
        }
        originPartSys.Stop();
        ionPartSys.Stop();
        if (createAttack) {
            CreateLightningStream();
        }
        if (parentChainList != null) {
            parentChainList.Remove(transform);
        }
        LightningBurst.CreateBurst(transform.position);
        CameraController.ShakeCamera(0.5f);
        // The lifetime covers one interval past the last hit: 8 hits at 0.125 s give (8 + 1) *
        // 0.125 = 1.125 s.
        Destroy(gameObject, (hitCount + 1) * hitInterval);
    }

    public static void SetHitCount(int givenID, int givenCount)
    {
        if (playerIDDict.ContainsKey(givenID)) {
            playerIDDict[givenID] = givenCount;
        } else {
            playerIDDict.Add(givenID, givenCount);
        }
    }

    public void SetAttackVars(Vector2 givenLocation, string givenCategory, string givenID)
    {
        targetLocation = givenLocation;
        skillCategory = givenCategory;
        skillID = givenID;
    }

    private void SetIonVars()
    {
        // When createAttack is already off, only the origin particles play.
        if (!createAttack) {
            originPartSys.Play();
            ionPartSys.Stop();
            return;
        }
        currentPosition = transform.position;
        // The ion system sits at the midpoint, turned perpendicular to the gap, and emits 3
        // particles per unit over a radius of half the gap. For example, an orb at (0,0) and a
        // target at (6,0) give position (3,0), rate 18 and radius 3.
        ionPosition = (currentPosition + targetLocation) * 0.5f;
        ionVector = targetLocation - currentPosition;
        ionDistance = ionVector.magnitude;

        // A gap of 0.1 or less, or over maxDistance, switches createAttack off, so Update creates
        // no stream.
        if (ionDistance <= 0.1f || ionDistance > maxDistance) {
            createAttack = false;
            ionPartSys.Stop();
            return;
        }
        
        ionPartSys.transform.position = ionPosition;
        ionPartSys.transform.rotation = Globals.GetRotationQuaternion(Globals.GetPerpendicular(ionVector.normalized, true));

        ionEmitMod = ionPartSys.emission;
        ionEmitMod.rateOverTime = ionDistance * 3f;
        ionShapeMod = ionPartSys.shape;
        ionShapeMod.radius = ionDistance * 0.5f;
    }

    private void CreateLightningStream()
    {
        anim.Play("Stop");
        // The stream is placed under the orb's parent rather than the orb, so destroying the orb
        // does not destroy the stream with it.
        currentLS = Globals.ChaosInst<LightningStream>(LightningStream.Prefab, transform.parent, transform.position);
        currentLS.targetLocation = targetLocation;
        currentLS.attack.SetAttackInfo(skillCategory, skillID, 1, false);
        currentLS.hitCount = hitCount;
        currentLS.hitInterval = hitInterval;
    }

    public void PlayLandEffect()
    {
        CameraController.ShakeCamera(0.2f);
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(6, spriteRenderer.transform.position);
    }
}
