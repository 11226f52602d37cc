/*
 * Extends Seeker with chained lightning. Unempowered, a hit spawns one level-2 lightning strike on
 * the entity and ends through the base handler. Empowered, each hit records the entity and looks
 * for the closest unvisited target within 7 units. While targetHit is set, Update and FixedUpdate
 * skip base movement and FixedUpdate lerps the seeker toward that target, then waits a short delay
 * before switching the state machine to Dead. The chain ends after maxChainCount hits or when no
 * next target is found.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Chaos.AnimatorExtensions;

public class ThunderSeeker : Seeker
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ThunderSeeker.prefab"));
        }
    }

    private LightningStrike currentStrike;
    private LightningStream currentStream;

    //Chain Properties
    private int maxChainCount = 5;

    /// <summary>
    /// Counts chained hits. It is forced up to maxChainCount when no next target exists, so the
    /// base handler ends the chain.
    /// </summary>
    private int chainCounter;

    private bool targetHit;
    private Vector2 targetPosition = Vector2.zero;
    private Vector2 currentPosition = Vector2.zero;

    /// <summary>
    /// Holds the entities already struck. They are excluded from the next-target search, and a
    /// repeat collision with one returns early, so no entity is chained twice.
    /// </summary>
    private List<GameObject> chainTargetList = new List<GameObject>();

    private TargetInfo foundTargetInfo;

    private float lerpValue;
    private bool lerpCompleted;

    //Stopwatches
    private ChaosQuickStopwatch lerpStopwatch = new ChaosQuickStopwatch(0.5f);
    private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.25f);
    private bool delayCompleted;


    public override void Update()
    {
        if (!targetHit)
        {
            base.Update();
        }
    }

    public override void FixedUpdate()
    {
        if (targetHit)
        {
            if (!lerpCompleted)
            {
                // TimePercentage rises over the lerp stopwatch, so the Lerp factor grows each step
                // and the seeker eases in until the factor reaches 1 and it sits on the target.
                lerpValue = lerpStopwatch.TimePercentage;

                transform.position = Vector2.Lerp(transform.position, targetPosition, lerpValue);

                if (lerpValue >= 1)
                {
                    lerpCompleted = true;

                    delayStopwatch.IsRunning = true;
                }
                return;
            }

            // If the delay stopwatch stops with no new hit in between, the chain ends here and the
            // seeker dies.
            if (!delayCompleted && !delayStopwatch.IsRunning)
            {
                delayCompleted = true;
                targetHit = false;

                fsm.ChangeState("Dead", false);
            }
            return;
        }

        base.FixedUpdate();
    }

    public override void HandleCollision(Entity givenEnt)
    {
        if (givenEnt == null)
        {
            return;
        }

        if (!isEmpowered)
        {
            currentStrike = Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, givenEnt.transform.position);
            currentStrike.attack.SetAttackInfo(attack.GetAtkInfoAtLevel(2));
            currentStrike.spawnLightningBurst = true;
            currentStrike.lightningBurstScale = 1.75f;

            base.HandleCollision(givenEnt);

            return;
        }

        if (chainTargetList.Contains(givenEnt.gameObject))
        {
            return;
        }

        if (floorCollider != null)
        {
            floorContact.layer = LayerMask.NameToLayer("IgnoreEnemyAllyFloorContact");
        }

        if (targetHit)
        {
            // A previous segment exists only from the second chained hit on; the stream runs from
            // that hit point to the target it was sent toward.
            CreateLightningStream(currentPosition, targetPosition);
        }

        targetHit = true;

        chainCounter++;
        chainTargetList.Add(givenEnt.gameObject);

        currentPosition = givenEnt.transform.position;
        foundTargetInfo = GetClosestTarget(targetList, currentPosition, 7.0f, false, chainTargetList, null, true);
        if (foundTargetInfo == null)
        {
            chainCounter = maxChainCount;
        }
        else
        {
            targetPosition = foundTargetInfo.position;
            // Lerp time scales with distance: a target 5 units away gives a 0.5 s delay.
            lerpStopwatch.SetDelay(Vector2.Distance(targetPosition, currentPosition) * 0.1f, false, true);
            lerpCompleted = false;
            delayCompleted = false;
        }

        if (chainCounter >= maxChainCount)
        {
            base.HandleCollision(givenEnt);
        }
    }

    public override void OnDead()
    {
        LightningBurst.CreateBurst(transform.position);

        base.OnDead();
    }

    private void CreateLightningStream(Vector2 givenPosition, Vector2 givenTarget)
    {
        currentStream = Globals.ChaosInst<LightningStream>(LightningStream.Prefab, null, givenPosition);
        currentStream.targetLocation = givenTarget;
    }

    public override void PlaySeekerAudio()
    {
        SoundManager.PlayWithDistAndSPR("SparkLoopShort", transform.position, 1.0f);
    }
}
