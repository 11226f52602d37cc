using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Chaos;


public class ShockNova : MonoBehaviour {
    private static GameObject prefab;
    public static GameObject Prefab {
        get { if (prefab == null) {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShockNova.prefab");
            }
            return prefab;
        }
    }
    [HideInInspector] public Attack attack;
    private Collider2D attackCollider;
    [HideInInspector] public bool isEmpowered;
    [HideInInspector] public int currentCharge; //How many charges have been previously added.
    [HideInInspector] public Color castColor; //Color for casting circle.
    private CastingCircle castingCircle;
    private ParticleEffect lightningField;
    
    public bool useCastingCircle = true; //Whether or not spawned Shock Nova uses a casting circle or not. 
    [HideInInspector] public float shockRadius = 4.0f; //Radius of the AOE
    private float empoweredScale = 1.25f; //Scale amount if spawned from empowered dash.
    private int hitStopwatchID;
    private float hitDelay = 0.1f; //Time between hits
    private int totalPositions = 8; //Number of position nodes generated.
    private List<Vector2> circlePositionList = new List<Vector2>(); //List of positions in the radius.
    private Vector2 spawnPosition;
    private int nextIndex;
    [HideInInspector] public int maxCharge = 10;
    [HideInInspector] public float castTime = 1f; //If more than 0, then uses Draw, otherwise Spin. 
    public bool playAudio = true; //Determines whether this nova plays audio or not.

    private bool isReleased; //Where Detonate() has called or not.
    private bool fullyCharged; //Whether or not it was detonated at full charge or not.
    [HideInInspector] public bool useSparseTrail; //Basically read only - determines whether this nova uses sparse trail style or not.
    [HideInInspector] public UnityEngine.Vector2 trailSeedVec = Vector2.up; //The vector that decides the starting angle for every arc.

    [HideInInspector] public Vector3 centerStrikePosition; // Exactly what it says.

    private int effectStopwatchID = -1;
    void Awake() {
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        attackCollider = attack.GetComponent<Collider2D>();
        castColor = CastingCircle.defaultColor;
        centerStrikePosition = transform.position;
    }

    void Start() {
        //Calculate spawn radius.
        if (isEmpowered) {
            // Empowering scales both the hit radius and the visuals by 1.25, so the default radius
            // goes from 4 to 5. This must run before the ring positions are built below.
            shockRadius *= empoweredScale;
            transform.localScale *= empoweredScale;
        }

        spawnPosition = transform.position;
        
        //Empowered version gets extra arcs, 12 in total.
        if (isEmpowered) {
            totalPositions = 12;
        }

        for (int i = 0; i < totalPositions; i++) {
            // Positions are fixed at Start, around the spawn point and rotated by trailSeedVec.
            // Changing trailSeedVec or isEmpowered after Start has no effect on the ring.
            circlePositionList.Add(spawnPosition + (shockRadius * Globals.GetRotatedCircleVector(totalPositions, i, trailSeedVec)));
        }

        if (useCastingCircle) {
            castingCircle = CastingCirclePool.Spawn(
                castTime > 0 ? "Draw" : "Spin",
                transform.position, false, null,
                true, false, 0f, 0f, 0f,
                castColor,
                castTime);
            castingCircle.SetUnitSize(-shockRadius, shockRadius);
        }

        lightningField = PoolManager.GetPoolItem<ParticleEffect>("LightningField");
        lightningField.Play(shockRadius * 4f, transform.position, new ParticleSystemOverride() {
            radius = shockRadius
        });
    }


    void FixedUpdate() {
        if (isReleased) { //Step 2 - Explosion.

            StopwatchState currentState = ChaosStopwatch.CheckInterval(hitStopwatchID, true);
            switch(currentState) {
                // While an interval is running the collider stays on. It is switched off on each
                // Ready tick, when the visual strike fires.
                case StopwatchState.Running: //Keep the collider enabled while running.
                    attackCollider.enabled = true;
                    break;
                case StopwatchState.Ready: //Activate / Deactivate things.
                    attackCollider.enabled = false;
                    CreateShockEffect();
                    break;
                case StopwatchState.Done: //Release and delete.
                    StopEffects();
                    Destroy(gameObject);
                    break;
            }
        } else { //Cast before that one.
            if (ChaosStopwatch.Check(effectStopwatchID)) {
                // During the charge-up, buildup sounds play at random gaps of 0.125 to 0.5
                // seconds.
                effectStopwatchID = ChaosStopwatch.Begin(UnityEngine.Random.Range(0.125f, 0.5f));
                CreateShockEffect();
            }
        }
    }

    private float LerpValue {
        get { return currentCharge / (float)maxCharge; }
    }
    public void AddCharge(int givenCount = 1) { //Adds charges to this shock nova into its currentCharge value.
        currentCharge = Mathf.Min(currentCharge + givenCount, maxCharge); //If above maxCharge, then cap it to maxCharge.
    }
    public void Detonate() {
        CameraController.ShakeCamera(0.8F, false); //Shaking the camera by 0.8F magnitude.
        SoundManager.PlayAudioWithDistance("ThunderClap", transform.position);
        // The number of hits is currentCharge + 1, so an uncharged nova still strikes once. At the
        // default maxCharge of 10, a full charge strikes 11 times, hitDelay apart.
        hitStopwatchID = ChaosStopwatch.Begin(0f, true, hitDelay, currentCharge + 1);
        // Only an exact match with maxCharge counts as full. AddCharge caps the value, so it can
        // never exceed maxCharge.
        if (currentCharge == maxCharge) {
            fullyCharged = true;
            attack.ChangeAttackInfoLevel(2); //Increase power to fully charged ones by a lot.
        }
        // StopEffects sets isReleased, which switches FixedUpdate to the explosion phase using the
        // stopwatch started above.
        StopEffects();
    }

    public void StopNova() {
        StopEffects();
        ChaosStopwatch.Stop(hitStopwatchID);
    }

    private void StopEffects() {
        isReleased = true; //So it proceeds to second phase.
        if (castingCircle != null) {
            // The casting circle and field are released and the references set to null. This way a
            // second call does nothing further.
            castingCircle.Reset(false);
            castingCircle = null;
        }
        if (lightningField != null) {
            lightningField.Stop();
            lightningField = null;
        }
    }

    //Colors for the trails.
    private static Color32 particleColor = new Color32(255, 255, 255, 204);
    private static Color32 particleColorInner = new Color32(255, 255, 255, 153);

    void CreateShockEffect() {
        //To decrease the lag, we will create the particle effects in two steps - First, those spanning the edges.
        if (isReleased) {
            for (int i = 0; i < totalPositions; i++) {
                // The modulo closes the ring by joining the last position back to the first.
                nextIndex = (i + 1) % totalPositions;
                CreateTrail(circlePositionList[i], circlePositionList[nextIndex]);
                // With sparse trails, only odd-numbered positions get a spoke to the centre. Eight
                // positions give 4 spokes, and twelve give 6. Without sparse trails, every
                // position gets one.
                if (!useSparseTrail || ((i + 1) % 2) == 0) { //Every other node will also be connected to the center node.
                    CreateTrail(circlePositionList[i], spawnPosition, true);
                }
            }

            //If fully charged, also strike the middle part of the bulb.
            if (fullyCharged) {
                Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, transform, centerStrikePosition).playAudio = playAudio;
            }

            if (playAudio) {
                SoundManager.PlayAudioWithDistance("BallLightningEnd", transform.position, overridePitch: SoundManager.StandardPitchRange);
            }
        } else { //Otherwise, it's a buildup effect.
            if (playAudio) {
                SoundManager.PlayAudioWithDistance("BallLightningLoop", transform.position, overridePitch: 1.2f);
            }
        }
    }
    

    void CreateTrail(Vector2 givenStart, Vector2 givenEnd, bool useInnerColor = false) {
        PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(
            givenStart, givenEnd, -1, emitEveryOther: false, startColor: useInnerColor ? particleColorInner : particleColor, sortingLayer: "Shadow"); //Create trail of a line between them.
    }
}
