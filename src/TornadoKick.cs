/*
 * Drives a kick-launched tornado that can carry enemies. Update reads an interval stopwatch and,
 * on each Ready step, clears the set of caught entities and closes the hitbox; FixedUpdate reopens
 * it. LateUpdate drags each caught entity by the tornado's own per-frame movement. Entities join
 * the set only after HitTarget marks the tornado released, anchors it to the struck entity and
 * restarts the count at 5. The last Ready step halts and detaches the tornado and raises its
 * level; Done dissipates it and ends the audio.
 */
using UnityEngine;
using System.Collections.Generic;

public class TornadoKick : MonoBehaviour
{
    private static GameObject prefab;
    private static GameObject _windPillarPrefab;

    [HideInInspector]
    public Rigidbody2D rigidbody2D;
    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Attack attackBox;

    [HideInInspector]
    public int maxHitCount = 20;
    [HideInInspector]
    public bool clearIgnoreOnLastHit = true;
    [HideInInspector]
    public float hitDelay = 0.125f;

    [HideInInspector]
    public HashSet<Entity> entitySet = new HashSet<Entity>();
    [HideInInspector]
    public Transform followTrans;
    [HideInInspector]
    public bool released;

    private int hitStopwatchID;
    private bool hitComplete;

    private Vector3 lastPosition;
    private Vector3 offsetVector;

    private AudioSource tornadoAudioLoop;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/TornadoKick.prefab"));
        }
    }

    public static GameObject WindPillarPrefab
    {
        get
        {
            return _windPillarPrefab ?? (_windPillarPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindPillar.prefab"));
        }
    }

    void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();

        attackBox = transform.Find("AttackBox").GetComponent<Attack>();
        attackBox.entityCollisionEventHandlers += HitEntity;
    }

    void Start()
    {
        SoundManager.PlayAudioWithDistance("TornadoStart", transform.position);
        tornadoAudioLoop = SoundManager.PlayAudioWithDistance("TornadoLoop", null, transform);

        hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount - 1, 0);

        lastPosition = transform.position;
    }

    void Update()
    {
        if (hitComplete)
        {
            return;
        }

        switch(ChaosStopwatch.CheckInterval(hitStopwatchID, getCharge: true))
        {
            case StopwatchState.Running:

                if(tornadoAudioLoop != null && !tornadoAudioLoop.isPlaying)
                {
                    tornadoAudioLoop.Play();
                }

                break;

            case StopwatchState.Ready:

                // Clearing the set each step lets entities still touching the hitbox be caught
                // again once FixedUpdate reopens it.
                entitySet.Clear();
                attackBox.collider.enabled = false;

                // On the final step the tornado stops in place and stops following. Clearing
                // ignoreTargetsList lets the anchored entity be hit by the last blow.
                if (!ChaosStopwatch.IntervalIsActive(hitStopwatchID))
                {
                    rigidbody2D.velocity = Vector2.zero;

                    CameraController.ShakeCamera(0.5f);
                    attackBox.ChangeAttackInfoLevel(2);
                    if (clearIgnoreOnLastHit)
                    {
                        attackBox.ignoreTargetsList.Clear();
                    }

                    //Stop following target upon spin start
                    followTrans = null;
                }

                break;

            case StopwatchState.Done:

                hitComplete = true;

                anim.Play("Dissipate", -1, 0.0f);

                if (tornadoAudioLoop != null)
                {
                    tornadoAudioLoop.Stop();
                }

                SoundManager.PlayAudioWithDistance("TornadoEnd", transform.position);

                break;
        }
    }

    void FixedUpdate()
    {
        if (!hitComplete)
        {
            // The hitbox is reopened every physics step, so it stays shut only between a Ready
            // step in Update and the next FixedUpdate.
            attackBox.collider.enabled = true;
        }
    }

    void LateUpdate()
    {
        if (followTrans != null)
        {
            transform.position = followTrans.position;
        }

        //Move in air with tornado
        if (released && !hitComplete && lastPosition != transform.position)
        {
            offsetVector = (transform.position - lastPosition);

            foreach (Entity entity in entitySet)
            {
                if (entity == null || entity.rigidbody2D == null)
                {
                    continue;
                }

                entity.rigidbody2D.MovePosition(entity.transform.position + offsetVector);
            }
        }

        // This is updated every frame, even before release, so the first drag after release uses
        // only one frame's movement, not the travel since spawn.
        lastPosition = transform.position;
    }

    private void HitEntity(Entity givenEnt)
    {
        // Only non-kinematic entities with health that can be hurt and knocked back are carried,
        // and each is added at most once per Ready step.
        if (!released || givenEnt == null || entitySet.Contains(givenEnt) || 
            givenEnt.rigidbody2D == null || givenEnt.rigidbody2D.isKinematic || 
            givenEnt.health == null || givenEnt.health.IgnoreHurtState || givenEnt.health.IgnoreKnockback)
        {
            return;
        }
        
        entitySet.Add(givenEnt);
    }

    public void HitTarget(Entity givenEnt)
    {
        released = true;

        // The struck entity becomes the anchor being followed, so it is taken out of the dragged
        // set.
        entitySet.Remove(givenEnt);

        followTrans = givenEnt.hurtBoxTransform;

        attackBox.ignoreTargetsList.Add(givenEnt.hurtBoxTransform.gameObject.GetInstanceID());

        RefreshHitCount(5);
    }

    public void RefreshHitCount(int givenCount)
    {
        hitStopwatchID = ChaosStopwatch.Begin(0.0f, true, hitDelay, givenCount, 0);
    }

    public void StopTornado()
    {
        ChaosStopwatch.Stop(hitStopwatchID);
    }

    void OnDestroy()
    {
        entitySet.Clear();
    }
}
