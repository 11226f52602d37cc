/*
 * An arrow that carries a poison particle effect following its attack box and keeps restarting an
 * emit sound until release. Release is the first LateUpdate with a nonzero moveVector and an
 * active attack box. It stops the skull emitter, stops restarting the sound and triples every
 * emission rate. Start tints the sprite purple for Purple and green for any other type.
 */
using UnityEngine;

public class PoisonArrow : Projectile
{
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get { return _prefab ?? (_prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/PoisonArrow.prefab")); }
    }

    private bool arrowReleased;
    public PoisonType poisonType;
    private PoisonEffect poisonEffect;
    private AudioSource poisonEffectAudio;
    private bool stopAudio;
    
    public override void Awake()
    {
        base.Awake();

        // The effect is parented to this object's parent, not to the arrow, and follows it through
        // followTrans.
        poisonEffect = Instantiate(PoisonEffect.Prefab, transform.position, Quaternion.identity, transform.parent).GetComponent<PoisonEffect>();
        poisonEffect.followTrans = attackBox.transform;
        poisonEffect.worldSpaceSkulls = true;
    }

    public override void Start()
    {
        base.Start();

        poisonEffect.poisonType = poisonType;

        switch (poisonType)
        {
            case PoisonType.Purple:
                projectileSpriteRenderer.color = PoisonCircle.purpleEffectColorSolid;
                break;

            default:
                projectileSpriteRenderer.color = PoisonCircle.greenEffectColorSolid;
                break;
        }
    }

    public override void Update()
    {
        base.Update();

        PlayAudio();
    }

    public void LateUpdate()
    {
        if (!arrowReleased && moveVector != Vector2.zero && attackBox.gameObject.activeSelf)
        {
            arrowReleased = true;
            poisonEffect.DisableSkullEmitter();
            stopAudio = true;

            for (int i = 0; i < poisonEffect.emissionMods.Length; i++)
            {
                // Applied once, since arrowReleased blocks this block from running again; e.g. a
                // rate of 10 becomes 30.
                poisonEffect.emissionMods[i].rateOverTimeMultiplier *= 3.0f;
            }
        }
    }

    private void PlayAudio()
    {
        if (stopAudio)
            return;
        
        // The sound is replayed whenever the last one ends. After release it is no longer
        // restarted, but a clip already playing is not stopped.
        if (poisonEffectAudio == null || (poisonEffectAudio != null && !poisonEffectAudio.isPlaying))
            poisonEffectAudio = SoundManager.PlayAudioWithDistance("PoisonEmit", originTrans: transform, overridePitch: SoundManager.StandardPitchRange);
    }
}
