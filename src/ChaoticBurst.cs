/*
 * Chaos version of the elemental burst. It adds a floor particle spray scaled by scaleValue and
 * deactivates its attack once the base attack stopwatch stops. The static CreateBurst overloads
 * pass this type's prefab to the base factory and cast the result.
 */
using UnityEngine;

public class ChaoticBurst : ElementalBurst
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaoticBurst.prefab");
            }
            return prefab;
        }
    }

    public ParticleSystem chaosPartSys;
    public ParticleSystem floorPartSys;
    public ParticleSystem.MainModule floorPartSysMain;

    public override void Start()
    {
        base.Start();

        floorPartSysMain = floorPartSys.main;
        // Speed and count both scale with scaleValue. At the default scale of 2, speed is 18 and
        // 40 particles are emitted.
        floorPartSysMain.startSpeed = scaleValue * 9;
        floorPartSys.Emit((int)(scaleValue * 20));
    }

    /// <summary>
    /// Does not call base.FixedUpdate. Its only work is to switch the attack object off once, after
    /// atkStopwatch stops running.
    /// </summary>
    public override void FixedUpdate()
    {
        if (!atkCompleted)
        {
            if (!atkStopwatch.IsRunning)
            {
                atkCompleted = true;
                attack.gameObject.SetActive(false);
            }
        }
    }

    public static ChaoticBurst CreateBurst(Vector2 givenPos, string givenCat = "", string givenID = "", int givenLv = 1, float givenScale = 2f)
    {
        // The explicit cast throws InvalidCastException if the base factory returns anything but a
        // ChaoticBurst.
        return (ChaoticBurst)CreateBurst(Prefab, givenPos, givenCat, givenID, givenLv, givenScale);
    }

    public static ChaoticBurst CreateBurst(Vector3 givenPos, AttackInfo givenInfo, float givenScale = 2f)
    {
        return (ChaoticBurst)CreateBurst(Prefab, givenPos, givenInfo, givenScale);
    }
}
