/*
 * An arrow that bursts hearts and plays pop sounds on launch and on reset. Start emits 10 hearts
 * if an emitter is assigned. ResetProjectile emits 25, detaches the emitter and destroys it a
 * second later, then runs the base reset.
 */
#region Using...
using UnityEngine;
#endregion

public class CupidArrow : Projectile
{
    public static GameObject Prefab
    {
        //change this to your folder path if needed
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/CupidArrow.prefab")); }
    }
    private static GameObject prefab;

    #region Variables
    public ParticleSystem heartEmitter;
    #endregion

    #region Major functions
    public override void Start()
    {
        base.Start();

        if (heartEmitter != null)
        {

            heartEmitter.Emit(10);
        }
        SoundManager.PlayAudioWithDistance("PopClear", transform.position);
        SoundManager.PlayAudioWithDistance("WindArrowStart", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }

    public override void ResetProjectile()
    {
        if (heartEmitter != null && heartEmitter.gameObject != null)
        {
            heartEmitter.Emit(25);

            // Unparenting lets the emitter outlive the arrow's own object, so its final hearts
            // stay visible until the one-second Destroy removes it.
            heartEmitter.transform.SetParent(null);

            Destroy(heartEmitter.gameObject, 1f);
        }

        SoundManager.PlayAudioWithDistance("PopClear", transform.position);

        base.ResetProjectile();
    }
    #endregion
}
