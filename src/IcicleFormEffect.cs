/*
 * Runs an icicle-forming particle system that can follow a transform. Awake records the system's
 * original speed, lifetime and shape radius. Play applies new values, where -1 stands for these
 * originals, and then starts emitting. LateUpdate keeps the effect on its parent and calls Stop
 * once maxDuration (10 s) has passed. Stop turns off emission and deactivates the object.
 */
using UnityEngine;

public class IcicleFormEffect : MonoBehaviour
{
  public static GameObject prefab;
  private Transform parentTrans;
  private ParticleSystem partSys;
  private float oriSpeed;
  private float oriLife;
  private float oriRadius;
  private ParticleSystem.ShapeModule shapeMod;
  private bool playing = true;
  private int durationStopwatchID;
  private float maxDuration = 10f;

  public static GameObject Prefab
  {
    get
    {
      if (prefab == null)
        IcicleFormEffect.prefab = ChaosBundle.Get("Assets/Prefabs/Effects/IcicleFormEffect.prefab");
      return IcicleFormEffect.prefab;
    }
  }

  private void Awake()
  {
    this.partSys = this.GetComponent<ParticleSystem>();
    this.oriSpeed = this.partSys.startSpeed;
    this.oriLife = this.partSys.startLifetime;
    // The shape module is a handle to the live system, so changing its radius in Play changes the
    // emitter itself.
    this.shapeMod = this.partSys.shape;
    this.oriRadius = this.shapeMod.radius;
  }

  private void LateUpdate()
  {
    if (parentTrans != null)
      this.transform.position = this.parentTrans.position;
    // The playing flag keeps Stop from being called again after it has already run.
    if (!this.playing || !ChaosStopwatch.Check(this.durationStopwatchID))
      return;
    this.Stop();
  }

  public void Play(int emitRate = 10, float startSpeed = -1f, float startLife = -1f, float startRadius = -1f, Transform givenTrans = null)
  {
    this.gameObject.SetActive(true);
    // A null givenTrans leaves the effect where it is, and LateUpdate then stops following.
    this.parentTrans = givenTrans;
    if (parentTrans != null)
      this.transform.position = this.parentTrans.position;
    this.partSys.startSpeed = (double) startSpeed == -1.0 ? this.oriSpeed : startSpeed;
    this.partSys.startLifetime = (double) startLife == -1.0 ? this.oriLife : startLife;
    this.shapeMod.radius = (double) startRadius == -1.0 ? this.oriRadius : startRadius;
    this.partSys.emissionRate = emitRate;
    this.partSys.enableEmission = true;
    this.partSys.Play();
    this.playing = true;
    // Every call to Play restarts the 10 s limit.
    this.durationStopwatchID = ChaosStopwatch.Begin(this.maxDuration);
  }

  public void Stop()
  {
    this.playing = false;
    this.partSys.emissionRate = 0.0f;
    this.partSys.enableEmission = false;
    this.partSys.Stop();
    this.parentTrans = null;
    this.gameObject.SetActive(false);
  }
}
