/*
 * An orbiting vortex attack. It circles orbitTrans while a repeating 0.25 s stopwatch pulses its
 * attack collider on during each Running phase and off with a wind sound at each Ready tick. When
 * the first run, begun with a count of 12, is Done, it stops orbiting, enables its floor collider
 * and starts a second run with a count of 10 at attack level 2. When that run ends, it plays its
 * disperse animation, stops its effects and destroys itself.
 */
using System;
using UnityEngine;
using Chaos.AnimatorExtensions;

public class VortexOrbital : MonoBehaviour
{
    private static GameObject prefab;
    private static float atkInterval = 0.25f;
    private static string audioStr = "WindCircle";

    public Animator anim;
    public Attack attack;
    public Collider2D attackCol;
    public Movement movement;
    public SpriteRenderer shadow;
    public ParticleSystem windSys;
    public ParticleSystem worldSys;
    public ParticleSystem dustSys;
    public Collider2D floorCol;

    private int atkStopwatchID;
    private bool atkCompleted = false;
    private bool spinRandomized = false;

    [HideInInspector]
    public bool useOrbit = true;
    [HideInInspector]
    public Transform orbitTrans;
    [HideInInspector]
    public Vector2 orbitInitVec;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VortexOrbital.prefab"));
        }
    }

    private void Start()
    {
        // The interval and the first delay are both atkInterval (0.25 s).
        atkStopwatchID = ChaosStopwatch.Begin(atkInterval, true, atkInterval, 12, 0);
        movement.InitOrbitAngle(orbitInitVec, false);
        anim.Play("Spawn", -1, 0f);
    }

    private void Update()
    {
        // After the spawn animation has fully played, Spin starts at a random normalized time, so
        // several orbitals do not spin in lockstep.
        if (!spinRandomized && anim.AnimPlayed(1f))
        {
            anim.Play("Spin", -1, UnityEngine.Random.value);
            spinRandomized = true;
        }
    }

    private void FixedUpdate()
    {
        // Orbit steering is applied every physics step only while useOrbit is set and a target
        // exists.
        if (useOrbit && orbitTrans != null)
        {
            movement.OrbitTarget(orbitTrans.position, false);
        }

        if (!atkCompleted)
        {
            switch (ChaosStopwatch.CheckInterval(atkStopwatchID, true))
            {
                case StopwatchState.Running:
                    attackCol.enabled = true;
                    break;
                case StopwatchState.Ready:
                    attackCol.enabled = false;
                    SoundManager.PlayWithDistAndSPR(audioStr, transform.position, 0.8f);
                    break;
                case StopwatchState.Done:
                    // useOrbit doubles as the phase flag: true means the first run just ended, and
                    // false means the second run has ended.
                    if (useOrbit)
                    {
                        useOrbit = false;
                        movement.orbit = false;
                        floorCol.enabled = true;
                        atkStopwatchID = ChaosStopwatch.Begin(atkInterval, true, atkInterval, 10, 0);
                        attack.ChangeAttackInfoLevel(2);
                    }
                    else
                    {
                        atkCompleted = true;
                        EndAttack();
                    }
                    break;
            }   //  switch
        }
    }   //  FixedUpdate()

    /// <summary>
    /// Only works during the orbit phase. Once the second run has begun, it cannot be stopped early
    /// here.
    /// </summary>
    public void Stop()
    {
        if (useOrbit)
        {
            ChaosStopwatch.Stop(atkStopwatchID);
        }
    }   //  Stop()

    private void EndAttack()
    {
        anim.Play("Disperse", -1, 0f);
        attackCol.enabled = false;
        floorCol.enabled = false;
        shadow.enabled = false;
        windSys.Stop();
        worldSys.Stop();
        dustSys.Stop();
        Destroy(gameObject, 0.75f);
    }
}
