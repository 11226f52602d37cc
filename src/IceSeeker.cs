/*
 * A seeker with ice effects. It adds particles and sound when it hits something and when it dies.
 * When empowered, each hit also starts an ice wave that moves in the seeker's direction. The rest
 * of the behaviour is left to the base class.
 */
using UnityEngine;

public class IceSeeker : Seeker
{
    // Variables - Prefab
    private static GameObject prefab = null;
    public static new GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceSeeker.prefab")); }
    }

    // Variables - Private
    private IceWaveBase currentIW;

    /// <summary>
    /// Effects and the optional wave come before base.HandleCollision, so they use the seeker's
    /// state from before the base handling.
    /// </summary>
    public override void HandleCollision(Entity givenEnt)
    {
        PoolManager.GetPoolItem<ParticleEffect>("IceFloorBurst").Emit(30, transform.position);
        SoundManager.PlayAudioWithDistance("Shatter", transform.position, null);

        if (isEmpowered)
            CreateIceWave();

        base.HandleCollision(givenEnt);
    }
    public override void OnDead()
    {
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.position);
        SoundManager.PlayAudioWithDistance("IceExplode", transform.position, null);

        base.OnDead();
    }

    /// <summary>
    /// Starts a level-2 wave along the seeker's current movement vector. It runs for at most six
    /// segments, 1.25 apart, one every 0.0625 s, and never sends a wave back.
    /// </summary>
    private void CreateIceWave()
    {
        currentIW                   = Globals.ChaosInst<IceWaveBase>(IceWaveBase.Prefab, null, transform.position);
        currentIW.moveVector        = movement.moveVector;
        currentIW.SetSkillData(attack.atkInfo.skillCategory, attack.atkInfo.skillID, 2);
        currentIW.spawnAtOrigin     = true;
        currentIW.spacing           = 1.25f;
        currentIW.spawnRate         = 0.0625f;
        currentIW.maxWaveCount      = 6;
        currentIW.spawnReturnWave   = false;
    }

    public override void PlaySeekerAudio()
    {
        SoundManager.PlayWithDistAndSPR("IceSeeker", transform.position);
    }
}
