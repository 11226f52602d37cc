/*
 * An ElementalBurst that scales its ice particle speed and particle count by scaleValue. The two
 * static CreateBurst helpers pass this type's prefab to the base factory, using either skill IDs
 * or an AttackInfo, and cast the result.
 */
using Chaos.ParticleSystemExtensions;
using UnityEngine;

public class IceBurst : ElementalBurst
{
    public static readonly string standardSkillID = "IceBurst";
    public static readonly string floorSkillID = "IceBurstFloor";
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceBurst.prefab");
            }
            return prefab;
        }
    }
    public ParticleEffect pEffect;
    ParticleSystem partSys;
    ParticleSystem.MainModule partSysMain;

    public override void Awake()
    {
        base.Awake();
        partSys = transform.Find("IceEmitter").GetComponent<ParticleSystem>();
        partSysMain = partSys.main;
    }

    public override void Start()
    {
        base.Start();
        // The second assignment builds a range from the curve just set and multiplies it by
        // scaleValue again.
        partSysMain.startSpeed = scaleValue * 10.0f;
        partSysMain.startSpeed = new ParticleSystem.MinMaxCurve(partSysMain.startSpeed.constantMin * scaleValue, partSysMain.startSpeed.constantMax * scaleValue);

        // The snapshot is taken after the speed change, so the stored initial settings include the
        // scaled speed.
        pEffect.initialSettings = pEffect.effectEmitter.GetSnapshot();
        // 28 particles per unit of scale: the default scale of 2.0 gives 56.
        pEffect.Emit((int)(scaleValue * 28));
    }

    public static IceBurst CreateBurst(Vector3 givenPosition, string skillCategory = "", string skillID = "", int skillLevel = 1, float givenScale = 2.0f)
    {
        // The cast depends on Prefab carrying an IceBurst component.
        return (IceBurst)CreateBurst(Prefab, givenPosition, skillCategory, skillID, skillLevel, givenScale);
    }

    public static IceBurst CreateBurst(Vector3 givenPosition, AttackInfo givenAtkInfo, float givenScale = 2.0f)
    {
        return (IceBurst)CreateBurst(Prefab, givenPosition, givenAtkInfo, givenScale);
    }
}
