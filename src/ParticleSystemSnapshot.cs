using UnityEngine;

/// <summary>
/// The settings of a particle system that a ParticleSystemOverride can change, taken once (usually
/// in Awake) so that they can be put back before each new emit or play.
/// </summary>
[System.Serializable]
public class ParticleSystemSnapshot
{
    public ParticleSystemSimulationSpace simulationSpace;
    public ParticleSystem.MinMaxGradient startColor;
    public ParticleSystem.MinMaxCurve startLifetime;
    public ParticleSystem.MinMaxCurve startSpeed;
    public ParticleSystem.MinMaxCurve startSize;
    public ParticleSystem.MinMaxCurve startRotation;
    public ParticleSystem.MinMaxCurve emissionRate;
    public bool loop;
    // Shape module
    public float radius;
    public float angle;
    public Vector3 boxThickness;
    // Renderer
    public string sortingLayer;
    public int sortingOrder;
    // Emitter transform
    public Vector3 localPosition;
    public Vector3 localEulerAngles;
    public Vector3 localScale;

    public ParticleSystemSnapshot(ParticleSystem pSys)
    {
        ParticleSystem.MainModule main = pSys.main;
        simulationSpace = main.simulationSpace;
        startColor = main.startColor;
        startLifetime = main.startLifetime;
        startSpeed = main.startSpeed;
        startSize = main.startSize;
        startRotation = main.startRotation;
        loop = main.loop;
        emissionRate = pSys.emission.rateOverTime;

        ParticleSystem.ShapeModule shape = pSys.shape;
        radius = shape.radius;
        angle = shape.angle;
        boxThickness = shape.box;

        ParticleSystemRenderer pSysRenderer = pSys.GetComponent<ParticleSystemRenderer>();
        if (pSysRenderer != null)
        {
            sortingLayer = pSysRenderer.sortingLayerName;
            sortingOrder = pSysRenderer.sortingOrder;
        }

        localPosition = pSys.transform.localPosition;
        localEulerAngles = pSys.transform.localEulerAngles;
        localScale = pSys.transform.localScale;
    }

    /// <summary>
    /// Puts every recorded setting back onto the system. The transform's position is left alone,
    /// since the effect places the emitter itself.
    /// </summary>
    public void Load(ParticleSystem pSys)
    {
        ParticleSystem.MainModule main = pSys.main;
        main.simulationSpace = simulationSpace;
        main.startColor = startColor;
        main.startLifetime = startLifetime;
        main.startSpeed = startSpeed;
        main.startSize = startSize;
        main.startRotation = startRotation;
        main.loop = loop;
        ParticleSystem.EmissionModule emission = pSys.emission;
        emission.rateOverTime = emissionRate;

        ParticleSystem.ShapeModule shape = pSys.shape;
        shape.radius = radius;
        shape.angle = angle;
        shape.box = boxThickness;

        ParticleSystemRenderer pSysRenderer = pSys.GetComponent<ParticleSystemRenderer>();
        if (pSysRenderer != null && sortingLayer != null)
        {
            pSysRenderer.sortingLayerName = sortingLayer;
            pSysRenderer.sortingOrder = sortingOrder;
        }

        pSys.transform.localEulerAngles = localEulerAngles;
        pSys.transform.localScale = localScale;
    }
}
