/*
 * A Beam whose base start is put off: Start is empty, so the beam only begins when StartBeam is
 * called, which also bursts ice particles and plays its sound. Stopping the beam detaches its
 * particle systems so they finish their bursts on their own.
 */
using UnityEngine;

public class IceBeam : Beam
{
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceBeam.prefab");
            }
            return prefab;
        }
    }
    public ParticleSystem snowPartSys;
    public ParticleSystem icePartSys;

    public override void Start()
    {
    }

    public void StartBeam()
    {
        // Calls the base Start that this class's override skips.
        base.Start();

        if (icePartSys != null)
        {
            icePartSys.Play();
            icePartSys.Emit(25);
        }

        SoundManager.PlayAudioWithDistance("IceBeam", transform.position);
    }

    public override void StopBeam()
    {
        base.StopBeam();
        StopPartSys(snowPartSys);
        StopPartSys(icePartSys);
    }

    void StopPartSys(ParticleSystem givenPartSys)
    {
        if (givenPartSys == null)
        {
            return;
        }

        givenPartSys.Stop();
        // Detaching keeps the last 25 particles from being removed with the beam; the detached
        // system is destroyed after one second.
        givenPartSys.transform.SetParent(null);
        givenPartSys.Emit(25);
        Destroy(givenPartSys.gameObject, 1);
    }
}
