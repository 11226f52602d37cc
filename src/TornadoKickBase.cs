/*
 * Runs a ground tornado that lives at most five seconds. Once SetHitTarget attaches it to an
 * entity, it pulses hits on an interval stopwatch. Entities reported by the attack's collision
 * event are queued. On each Ready step the hitbox opens, every queued entity except the followed
 * one is knocked back toward the tornado, and the queue is emptied. Done or an outside call
 * reaches StopTornado, which halts the emitters, plays the end sound and destroys the object after
 * one second.
 */
using UnityEngine;
using System.Collections.Generic;

public class TornadoKickBase : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/TornadoKickBase.prefab"));
        }
    }

    public ParticleSystem impactEmitter;
    public ParticleSystem windEmitterFront;
    public ParticleSystem windEmitterBack;

    [HideInInspector]
    public Rigidbody2D rigidbody2D;
    [HideInInspector]
    public Attack attack;
    [HideInInspector]
    public Transform followTrans;

    public int hitCount = 10;
    private float hitDelay = 0.125f;

    private int hitStopwatchID;
    private bool hitComplete;
    private bool targetHit;

    //Stopwatches
    private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(5.0f);
    private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.625f);

    private List<Entity> hitTargetList = new List<Entity>();
    private AttackInfo kbAtkInfo = new AttackInfo();
    private Entity currentEntity;
    private Entity followEntity;

    void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();

        attack = transform.Find("Attack").GetComponent<Attack>();
        attack.entityCollisionEventHandlers += OnTargetHit;

        // The life stopwatch starts here, so Update destroys the object once the five seconds end,
        // whether or not a target was ever hit.
        lifeStopwatch.IsRunning = true;
    }

    void Start()
    {
        SoundManager.PlayAudioWithDistance("TornadoStart", transform.position);
    }

    void Update()
    {
        if (!lifeStopwatch.IsRunning && gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    void FixedUpdate()
    {
        if (hitComplete)
        {
            return;
        }

        if(followTrans != null)
        {
            transform.position = followTrans.position;
        }

        if (targetHit)
        {
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID, getCharge: true))
            {
                case StopwatchState.Running:

                    attack.collider.enabled = false;

                    break;

                case StopwatchState.Ready:

                    attack.collider.enabled = true;

                    for (int i = hitTargetList.Count-1; i >= 0; i--)
                    {
                        currentEntity = hitTargetList[i];

                        // The followed entity is left out, since the tornado sits on its hurt box.
                        if (currentEntity == null || currentEntity == followEntity)
                        {
                            continue;
                        }

                        // The vector runs from the entity to the tornado: an entity at (3, 0) with
                        // the tornado at (0, 0) gets (-3, 0) and is pushed inward.
                        kbAtkInfo.knockbackVector = transform.position - currentEntity.transform.position;
                        currentEntity.ApplyKnockback(kbAtkInfo);
                    }

                    hitTargetList.Clear();
                   
                    break;

                case StopwatchState.Done:

                    hitComplete = true;

                    StopTornado();

                    break;
            }
        }
        

        // While hitComplete is unset, the wind sound replays each time the 0.625 s stopwatch
        // lapses, with a random pitch between 0.75 and 0.9.
        if(!audioStopwatch.IsRunning)
        {
            audioStopwatch.IsRunning = true;
            SoundManager.PlayAudioWithDistance("WindCircle", transform.position, overridePitch: Random.Range(0.75f, 0.9f));
        }
    }

    private void OnTargetHit(Entity givenEnt)
    {
        hitTargetList.Add(givenEnt);
    }

    public void SetHitTarget(Entity givenEnt)
    {
        // Only the first target is accepted. StopTornado also sets targetHit, so calls after
        // stopping are ignored.
        if (targetHit)
        {
            return;
        }

        targetHit = true;

        followEntity = givenEnt;
        followTrans = givenEnt.hurtBoxTransform;

        transform.position = followTrans.position;

        impactEmitter.Emit(50);

        hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, hitCount, 0);
    }

    public void StopTornado()
    {
        targetHit = true;

        ChaosStopwatch.Stop(hitStopwatchID);

        windEmitterFront.Stop();
        windEmitterBack.Stop();
        
        SoundManager.PlayAudioWithDistance("TornadoEnd", transform.position);

        Destroy(gameObject, 1.0f);
    }
}
