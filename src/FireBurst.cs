/*
 * Plays a fire burst from this emitter and a child system named "FireSecondaryBurst". Start
 * records both systems' velocity-over-lifetime modules and their x and y curves. Before each emit,
 * SetXYCurves puts those recorded curves back and then applies any curves the caller passed.
 * Because of this, a custom curve lasts for one emit only. EmitSingle fires one wave and
 * EmitDouble fires a second, smaller wave just after it. Start must have run before either emit
 * method is called.
 */
using System;
using UnityEngine;

public class FireBurst : ParticleEffect
{
  public static readonly string prefabPath = "Assets/Prefabs/Effects/FireBurst.prefab";
  /// <summary>
  /// Filled on the first read of Prefab and then reused for every later read.
  /// </summary>
  private static GameObject prefab;
  private ParticleSystem.VelocityOverLifetimeModule velMod0;
  private ParticleSystem.VelocityOverLifetimeModule velMod1;
  private ParticleSystem.MinMaxCurve startXVelCurve0;
  private ParticleSystem.MinMaxCurve startYVelCurve0;
  private ParticleSystem.MinMaxCurve startXVelCurve1;
  private ParticleSystem.MinMaxCurve startYVelCurve1;
  /// <summary>
  /// Set when any of the four curves differs from the value Start recorded, so the next SetXYCurves
  /// knows it has to restore them first.
  /// </summary>
  private bool curvesAltered;

  public static GameObject Prefab
  {
    get
    {
      // Loads the prefab from the bundle on first access and keeps it in the static field.
      return  FireBurst.prefab ??  (FireBurst.prefab = ChaosBundle.Get(FireBurst.prefabPath));
    }
  }

  public void Start()
  {
    // Writes through these module handles change the live particle systems, so the curves recorded
    // here are the baseline that SetXYCurves restores.
    this.velMod0 = this.effectEmitter.velocityOverLifetime;
    this.startXVelCurve0 = this.velMod0.x;
    this.startYVelCurve0 = this.velMod0.y;
    this.velMod1 = this.transform.Find("FireSecondaryBurst").GetComponent<ParticleSystem>().velocityOverLifetime;
    this.startXVelCurve1 = this.velMod1.x;
    this.startYVelCurve1 = this.velMod1.y;
  }

  /// <summary>
  /// Each argument left null keeps the recorded curve. For example, one call passing only
  /// xVelCurve0 changes that curve and sets the flag. A following call with no arguments restores
  /// all four curves and clears the flag.
  /// </summary>
  private void SetXYCurves(ParticleSystem.MinMaxCurve? xVelCurve0 = new ParticleSystem.MinMaxCurve?(), ParticleSystem.MinMaxCurve? yVelCurve0 = new ParticleSystem.MinMaxCurve?(), ParticleSystem.MinMaxCurve? xVelCurve1 = new ParticleSystem.MinMaxCurve?(), ParticleSystem.MinMaxCurve? yVelCurve1 = new ParticleSystem.MinMaxCurve?())
  {
    // The restore happens before the new values are applied, so leftovers from an earlier call
    // never mix with this call's curves.
    if (this.curvesAltered)
    {
      this.velMod0.x = this.startXVelCurve0;
      this.velMod0.y = this.startYVelCurve0;
      this.velMod1.x = this.startXVelCurve1;
      this.velMod1.y = this.startYVelCurve1;
      this.curvesAltered = false;
    }
    if (xVelCurve0.HasValue)
    {
      this.velMod0.x = xVelCurve0.Value;
      this.curvesAltered = true;
    }
    if (yVelCurve0.HasValue)
    {
      this.velMod0.y = yVelCurve0.Value;
      this.curvesAltered = true;
    }
    if (xVelCurve1.HasValue)
    {
      this.velMod1.x = xVelCurve1.Value;
      this.curvesAltered = true;
    }
    if (!yVelCurve1.HasValue)
      return;
    this.velMod1.y = yVelCurve1.Value;
    this.curvesAltered = true;
  }

  public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0.0f, float? sortYOffset = null, ParticleSystem.MinMaxCurve? xVelCurve0 = null, ParticleSystem.MinMaxCurve? yVelCurve0 = null, ParticleSystem.MinMaxCurve? xVelCurve1 = null, ParticleSystem.MinMaxCurve? yVelCurve1 = null, bool useSorter = false)
  {
    // When the sorter is missing, neither branch runs. Otherwise it is turned on or off on every
    // call, so its state from a previous emit does not carry over.
    if (useSorter && particleSorter != null)
      this.particleSorter.enabled = true;
    else if (particleSorter != null)
      this.particleSorter.enabled = false;
    this.SetXYCurves(xVelCurve0, yVelCurve0, xVelCurve1, yVelCurve1);
    this.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
  }

  public void EmitDouble(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0.0f, float? sortYOffset = null, ParticleSystem.MinMaxCurve? xVelCurve0 = null, ParticleSystem.MinMaxCurve? yVelCurve0 = null, ParticleSystem.MinMaxCurve? xVelCurve1 = null, ParticleSystem.MinMaxCurve? yVelCurve1 = null, bool useSorter = false)
  {
    if (useSorter && particleSorter != null)
      this.particleSorter.enabled = true;
    else if (particleSorter != null)
      this.particleSorter.enabled = false;
    this.SetXYCurves(xVelCurve0, yVelCurve0, xVelCurve1, yVelCurve1);
    // The first wave uses the caller's delayTime. The second wave always uses a fixed 0.05 s delay
    // and ignores delayTime.
    this.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
    // A null count stays null through the scaling, so both waves use the emitter's default count.
    // The cast truncates, so 10 particles gives a second wave of 6.
    this.Emit((int?) (particleCount * 0.66f), position, overrides, localEulerAngles, 0.05f, sortYOffset);
  }

  /// <summary>
  /// Draws the burst and its secondary system on the given sorting layer, for this and every later
  /// call (the recorded settings take the layer too, so an emit does not put the old one back).
  /// </summary>
  public void SetSortLayer(string layerName)
  {
    foreach (ParticleSystemRenderer pSysRenderer in this.GetComponentsInChildren<ParticleSystemRenderer>())
      pSysRenderer.sortingLayerName = layerName;
    if (this.initialSettings != null)
      this.initialSettings.sortingLayer = layerName;
  }
}
