using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled particle effect. Each Emit or Play first puts the emitter back to the settings it had
/// in Awake, then applies the call's overrides, position and rotation, so one pooled object can be
/// shared by callers that want different looks. An effect can follow a transform (plus
/// followOffset); with reqFollowTrans set it stops as soon as that transform is gone or inactive.
/// </summary>
public class ParticleEffect : MonoBehaviour
{
    public ParticleSystem effectEmitter;
    public int defaultParticleCount = 10;           // emitted when a call gives no count

    [HideInInspector] public ParticleSystemSnapshot initialSettings;
    [HideInInspector] public Transform followTransform;
    [HideInInspector] public Vector3 followOffset;
    [HideInInspector] public bool reqFollowTrans;   // stop once followTransform is destroyed or inactive

    protected ParticleSystem.ShapeModule shapeMod;
    protected ParticleSystem.EmissionModule emissionMod;
    protected SortParticleLayer particleSorter;
    protected bool delayRunning;

    private float initialSortYOffset;
    private Coroutine playTimeRoutine;

    public virtual void Awake()
    {
        if (effectEmitter == null)
        {
            effectEmitter = GetComponent<ParticleSystem>();
        }
        if (effectEmitter == null)
        {
            effectEmitter = GetComponentInChildren<ParticleSystem>();
        }
        initialSettings = new ParticleSystemSnapshot(effectEmitter);
        shapeMod = effectEmitter.shape;
        emissionMod = effectEmitter.emission;

        particleSorter = effectEmitter.GetComponent<SortParticleLayer>();
        if (particleSorter == null)
        {
            particleSorter = GetComponent<SortParticleLayer>();
        }
        if (particleSorter != null)
        {
            initialSortYOffset = particleSorter.yValueOffset;
        }
    }

    public virtual void Emit(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null, Transform followTransform = null, float randomRadius = 0f)
    {
        // randomRadius: the burst comes out at a random point within that distance of the position.
        if (position != null && randomRadius > 0f)
        {
            position = position.Value + (Vector3)(Random.insideUnitCircle * randomRadius);
        }
        gameObject.SetActive(true);
        if (delayTime > 0f)
        {
            StartCoroutine(EmitDelayed(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, followTransform));
            return;
        }

        Prepare(position, overrides, localEulerAngles, sortYOffset, followTransform);
        effectEmitter.Emit(particleCount ?? defaultParticleCount);
    }

    public virtual void Play(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, bool loop = true, bool stickToOwner = false)
    {
        gameObject.SetActive(true);
        if (delayTime > 0f)
        {
            StartCoroutine(PlayDelayed(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, loop, stickToOwner));
            return;
        }

        Prepare(position, overrides, localEulerAngles, null, followTransform);
        // stickToOwner: the particles stay with the emitter that gives them off (local space).
        if (stickToOwner)
        {
            effectEmitter.simulationSpace = ParticleSystemSimulationSpace.Local;
        }
        if (emissionRate != null)
        {
            effectEmitter.emissionRate = emissionRate.Value;
        }
        emissionMod.enabled = true;
        effectEmitter.loop = loop;
        effectEmitter.Play();

        if (playTimeRoutine != null)
        {
            StopCoroutine(playTimeRoutine);
            playTimeRoutine = null;
        }
        if (playTime != null)
        {
            playTimeRoutine = StartCoroutine(StopAfter(playTime.Value));
        }
    }

    public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null)
    {
        Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
    }

    public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, bool loop = true)
    {
        Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, loop);
    }

    /// <summary>
    /// Stops emitting; particles already out live to the end of their lifetime. The follow target is
    /// dropped so the pooled effect does not drag along to its last owner.
    /// </summary>
    public virtual void Stop()
    {
        if (playTimeRoutine != null)
        {
            StopCoroutine(playTimeRoutine);
            playTimeRoutine = null;
        }
        effectEmitter.Stop();
        followTransform = null;
        reqFollowTrans = false;
        followOffset = Vector3.zero;
    }

    /// <summary>
    /// Stops and removes every live particle, on this emitter and its children.
    /// </summary>
    public void ClearAll()
    {
        Stop();
        foreach (ParticleSystem pSys in GetComponentsInChildren<ParticleSystem>())
        {
            pSys.Clear();
        }
    }

    protected virtual void LateUpdate()
    {
        if (followTransform == null || !followTransform.gameObject.activeInHierarchy)
        {
            if (reqFollowTrans)
            {
                Stop();
            }
            return;
        }
        effectEmitter.transform.position = followTransform.position + followOffset;
    }

    // Restores the Awake settings, then applies this call's changes.
    private void Prepare(Vector3? position, ParticleSystemOverride overrides, Vector3? localEulerAngles, float? sortYOffset, Transform givenFollowTransform)
    {
        initialSettings.Load(effectEmitter);
        if (overrides != null)
        {
            overrides.Apply(effectEmitter);
        }
        if (localEulerAngles != null)
        {
            effectEmitter.transform.localEulerAngles = localEulerAngles.Value;
        }

        // A given follow target takes over; a fixed position given without one ends any earlier follow.
        if (givenFollowTransform != null)
        {
            followTransform = givenFollowTransform;
        }
        else if (position != null)
        {
            followTransform = null;
        }

        if (position != null)
        {
            effectEmitter.transform.position = position.Value;
        }
        else if (followTransform != null)
        {
            effectEmitter.transform.position = followTransform.position + followOffset;
        }

        if (particleSorter != null)
        {
            particleSorter.yValueOffset = sortYOffset ?? initialSortYOffset;
        }
    }

    private IEnumerator EmitDelayed(int? particleCount, Vector3? position, ParticleSystemOverride overrides, Vector3? localEulerAngles, float delayTime, float? sortYOffset, Transform followTransform)
    {
        delayRunning = true;
        yield return new WaitForSeconds(delayTime);
        delayRunning = false;
        Emit(particleCount, position, overrides, localEulerAngles, 0f, sortYOffset, followTransform);
    }

    private IEnumerator PlayDelayed(float? emissionRate, Vector3? position, ParticleSystemOverride overrides, float? playTime, Transform followTransform, Vector3? localEulerAngles, float delayTime, bool loop, bool stickToOwner)
    {
        delayRunning = true;
        yield return new WaitForSeconds(delayTime);
        delayRunning = false;
        Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, 0f, loop, stickToOwner);
    }

    private IEnumerator StopAfter(float playTime)
    {
        yield return new WaitForSeconds(playTime);
        playTimeRoutine = null;
        Stop();
    }
}
