/*
 * Summons a phantom lancer that leaps from enemy to enemy along ThrownItem arcs, leaving a
 * damaging pillar at each landing and a circle after the last one, then vanishes. Update waits out
 * a delay, picks a target and launches the jump, and switches to the falling animation partway
 * through the arc. OnLanding, called from the ThrownItem, counts the landings, clears the flags
 * for the next jump or marks the sequence done, and restarts the delay. The path then ends through
 * EndAttack and a timed Reset that destroys the object.
 */
using UnityEngine;
using Rewired;
using Rewired.Data;
using System.Collections.Generic;

public class PhantomLancer : Entity
{
    [HideInInspector] public string skillID = string.Empty;
    /// <summary>
    /// Used for the first search only; FindTarget narrows it to 8 for every later jump.
    /// </summary>
    float targetRange = 10f;

    private static GameObject prefab;
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/Effects/PhantomLancer.prefab")); } }

    private ThrownItem throwScript;
    [HideInInspector] public GameObject parentObj;
    [HideInInspector] public List<GameObject> playerSummonsList;
    private List<GameObject> targetList;
    private TargetInfo targetInfo;
    private Vector2 targetPosition;
    private Vector2 currentPosition;

    private int resetStopwatchID;
    private bool resetQueued;
    private int delayStopwatchID;
    private bool delayCompleted;
    private bool jumpStarted;
    private bool jumpCompleted;
    private bool fallAnimPlayed;
    /// <summary>
    /// Counts landings: the first three leave pillars and the fourth leaves the circle and ends the
    /// leaps.
    /// </summary>
    private int maxJumpCount = 4;

    public override void Awake ()
    {
        disablePreventFallCollider = true;
        throwScript = GetComponent<ThrownItem> ();
        // Removing before adding keeps OnLanding registered only once.
        throwScript.onLandingEventHandlers -= OnLanding;
        throwScript.onLandingEventHandlers += OnLanding;

        base.Awake ();
    }

    public override void Start ()
    {
        base.Start ();

        currentPosition = transform.position;
        FaceTarget (currentPosition + Random.insideUnitCircle);
        SetXScale ();
        anim.Play ("CrouchLand", -1, 0f);
        // A random initial pause, so several lancers do not jump in sync.
        delayStopwatchID = ChaosStopwatch.Begin (Random.Range (0.125f, 0.5f));
        spriteRenderer.material.SetColor ("_OutlineColor", new Color (1f, 1f, 1f, 0.2f));
        currentPosition += Vector2.up;
        PoolManager.GetPoolItem<ParticleEffect> ("ChaosLightningBurst").Emit (4, currentPosition);
        PoolManager.GetPoolItem<AnimEffect> ("ChaosPortal").Play (currentPosition, "Spawn");
        ChaosBurst.Spawn (currentPosition, 5);
    }

    public override void Update ()
    {
        if (resetQueued) {
            if (ChaosStopwatch.Check (resetStopwatchID))
                Reset ();

            return;
        }

        // After every landing this delay must pass again before the next jump or the final
        // EndAttack.
        if (!delayCompleted) {
            if (ChaosStopwatch.Check (delayStopwatchID))
                delayCompleted = true;
            else
                return;
        }

        if (!jumpStarted) {
            jumpStarted = true;

            if (!FindTarget ()) {
                EndAttack ();
                return;
            }

            FaceTarget (targetPosition);
            SetXScale ();
            anim.Play ("JumpAlt", -1, 0f);
            // Puts the lancer on the UI sorting layer for the jump.
            spriteRenderer.sortingLayerName = "UI";
            throwScript.ThrowToTargetVector (targetPosition);
            currentPosition = transform.position;
            PoolManager.GetPoolItem<DustEmitter> ().EmitCircle (50, 0.25f, -1f, -1f, currentPosition);
            SoundManager.PlayWithDistAndSPR ("StandardJump", currentPosition, 1f);
        }

        if (!jumpCompleted) {
            // Switches to the falling pose once per jump, the first frame the throw reports it is
            // descending.
            if (!fallAnimPlayed && throwScript.isFalling) {
                fallAnimPlayed = true;
                anim.Play ("Jump", -1, 1f);
            }
        } else
            EndAttack ();      
    }

    bool FindTarget ()
    {
        targetList = GetAllTargetsInRange (GameController.enemies, transform.position, targetRange, false, playerSummonsList, parentObj, true, ChaosCollisions.layerAllWallAndObst);
        targetRange = 8f; //subsequent jump targeting range

        if (targetList != null && targetList.Count > 0) {
            targetInfo = GetTargetInfoFromObject (targetList [Random.Range (0, targetList.Count)]);
            targetList.Clear ();

            if (targetInfo != null) {
                // Aims at a random point within one unit of the enemy rather than its exact
                // position.
                targetPosition = (Vector2)targetInfo.position + Random.insideUnitCircle;
                return true;
            }
        }

        return false;
    }

    void OnLanding ()
    {
        anim.Play ("JumpAlt", -1, 1f);
        delayCompleted = false;
        maxJumpCount--;

        switch (maxJumpCount) {
            case 0:
                jumpCompleted = true;
                CreateCircle ();
                delayStopwatchID = ChaosStopwatch.Begin (0.5f);
                // Unsubscribes after the final landing so any later landing can no longer change
                // the count.
                throwScript.onLandingEventHandlers -= OnLanding;
                break;
            default:
                jumpStarted = false;
                fallAnimPlayed = false;
                CreatePillar ();
                delayStopwatchID = ChaosStopwatch.Begin (Random.Range (0.125f, 0.25f));

                // The last jump is given 0.1 s more flight time and 0.5 more height. These changes
                // stay on the ThrownItem component.
                if (maxJumpCount == 1) {
                    throwScript.baseFlightTime += 0.1f;
                    throwScript.throwHeight += 0.5f;
                }
                break;
        }
    }

    private void CreatePillar ()
    {
        // Each pillar hits once, appears almost at once and skips the cast circle and charge
        // effect.
        ChaosPillar pillar = Globals.ChaosInst<ChaosPillar> (ChaosPillar.Prefab, null, transform.position + Vector3.up * 0.25f);

        pillar.attack.SetAttackInfo (skillCategory, skillID);
        pillar.readyTime = 0.0625f;
        pillar.maxHitCount = 1;
        pillar.hitInterval = 0.125f;
        pillar.useCastCircle = false;
        pillar.useChargeEffect = false;
        pillar.playSFXOnInterval = true;
    }

    void CreateCircle ()
    {
        ChaosCircle pillar = Globals.ChaosInst<ChaosCircle> (ChaosCircle.Prefab, null, transform.position + Vector3.up * 0.5f);

        // The circle strikes at level 2 and at finalAttackLevel 3, up to three hits 0.125 s apart.
        pillar.attack.SetAttackInfo (skillCategory, skillID, 2);
        pillar.finalAttackLevel = 3;
        pillar.attackDuration = 0.225f;
        pillar.hitInterval = 0.125f;
        pillar.maxHitCount = 3;
    }

    void EndAttack ()
    {
        anim.Play ("PointUp", -1, 0.35f);
        // Arms Update's reset branch, which destroys the lancer 0.25 s later.
        resetStopwatchID = ChaosStopwatch.Begin (0.25f);    
        resetQueued = true;
        currentPosition = (Vector2)transform.position + Vector2.up;
        PoolManager.GetPoolItem<ParticleEffect> ("ChaosLightningBurst").Emit (5, currentPosition);
        SoundManager.PlayWithDistAndSPR ("ChaosLightningCrackle", currentPosition, 1f);
    }

    void Reset ()
    {
        currentPosition = (Vector2)transform.position + Vector2.up;
        PoolManager.GetPoolItem<ParticleEffect> ("ChaosChargeEffect").Emit (3, currentPosition, ParticleEffectOverrides.StartLifeTime0p25);
        PoolManager.GetPoolItem<AnimEffect> ("ChaosPortal").Play (currentPosition, "Depart");
        SoundManager.PlayAudioWithDistance ("EnemyDead", currentPosition, null, 24f, -1f, Random.Range (1.1f, 1.2f));
        // Departure effects play one unit above the feet before the object is destroyed.
        Destroy (gameObject);
    }
}
