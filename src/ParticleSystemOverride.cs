using UnityEngine;

/// <summary>
/// A set of per-call changes to a particle system. Every field left null (or the sorting layer left
/// null) keeps the system's own setting; ParticleEffect restores the system's initial settings
/// before applying the next override, so nothing carries over from one call to the next.
/// </summary>
[System.Serializable]
public class ParticleSystemOverride
{
    public ParticleSystemSimulationSpace? simulationSpace;
    public Color? startColor;
    public float? startLifetime;
    public float? startSpeed;
    public float? startSize;
    public float? startRotation;
    public float? emissionRate;
    // Shape module
    public float? radius;
    public float? angle;
    public Vector3? boxThickness;
    // Renderer
    public string sortingLayer;
    public int? sortingOrder;
    // Emitter transform
    public Vector3? position;
    public Vector3? localEulerAngles;
    public Vector3? localScale;

    public ParticleSystemOverride() { }

    /// <summary>
    /// Field by field copy, used before writing into one of the shared presets.
    /// </summary>
    public ParticleSystemOverride(ParticleSystemOverride other)
    {
        if (other == null)
        {
            return;
        }
        simulationSpace = other.simulationSpace;
        startColor = other.startColor;
        startLifetime = other.startLifetime;
        startSpeed = other.startSpeed;
        startSize = other.startSize;
        startRotation = other.startRotation;
        emissionRate = other.emissionRate;
        radius = other.radius;
        angle = other.angle;
        boxThickness = other.boxThickness;
        sortingLayer = other.sortingLayer;
        sortingOrder = other.sortingOrder;
        position = other.position;
        localEulerAngles = other.localEulerAngles;
        localScale = other.localScale;
    }

    /// <summary>
    /// Writes every set field onto the system, its shape module, its renderer and its transform.
    /// </summary>
    public void Apply(ParticleSystem pSys)
    {
        if (pSys == null)
        {
            return;
        }
        if (simulationSpace != null) pSys.simulationSpace = simulationSpace.Value;
        if (startColor != null) pSys.startColor = startColor.Value;
        if (startLifetime != null) pSys.startLifetime = startLifetime.Value;
        if (startSpeed != null) pSys.startSpeed = startSpeed.Value;
        if (startSize != null) pSys.startSize = startSize.Value;
        if (startRotation != null) pSys.startRotation = startRotation.Value;
        if (emissionRate != null) pSys.emissionRate = emissionRate.Value;

        if (radius != null || angle != null || boxThickness != null)
        {
            ParticleSystem.ShapeModule shape = pSys.shape;
            if (radius != null) shape.radius = radius.Value;
            if (angle != null) shape.angle = angle.Value;
            if (boxThickness != null) shape.box = boxThickness.Value;
        }

        if (sortingLayer != null || sortingOrder != null)
        {
            ParticleSystemRenderer pSysRenderer = pSys.GetComponent<ParticleSystemRenderer>();
            if (pSysRenderer != null)
            {
                if (sortingLayer != null) pSysRenderer.sortingLayerName = sortingLayer;
                if (sortingOrder != null) pSysRenderer.sortingOrder = sortingOrder.Value;
            }
        }

        if (position != null) pSys.transform.position = position.Value;
        if (localEulerAngles != null) pSys.transform.localEulerAngles = localEulerAngles.Value;
        if (localScale != null) pSys.transform.localScale = localScale.Value;
    }
}
