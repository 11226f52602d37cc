/*
 * Loads the prefab on first use and keeps it. Reset stops the system and destroys the object after
 * a delay.
 */
using UnityEngine;

public class FireRapidEffect : MonoBehaviour
{
  private static GameObject prefab;
  protected ParticleSystem partSys;
  protected bool destroyQueued;
  protected float destroyDelay = 1f;

  public static GameObject Prefab
  {
    get
    {
      return  FireRapidEffect.prefab ??  (FireRapidEffect.prefab = ChaosBundle.Get("Assets/Prefabs/Effects/FireRapidEffect.prefab"));
    }
  }

  public void Awake()
  {
    this.partSys = this.GetComponent<ParticleSystem>();
  }

  /// <summary>
  /// destroyQueued makes repeat calls do nothing. Detaching from the parent keeps the effect in
  /// place while it winds down over destroyDelay, which is 1 s.
  /// </summary>
  public void Reset()
  {
    if (this.destroyQueued)
      return;
    this.destroyQueued = true;
    this.partSys.Stop();
    this.transform.parent = null;
    Object.Destroy(gameObject, this.destroyDelay);
  }
}
