/*
 * Drops a chaos strike at one spot and detonates it there. Init chooses the drop clip and stores
 * the skill info and knockback, so it must run before Start. Start records the position and plays
 * the opening sounds. Impact runs once: it stamps a crater, spawns a pillar, a multi-hit circle
 * and an explosion at the recorded position, stops the body particles, shakes the camera and
 * schedules destruction, whose OnDestroy plays the closing sound.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class DragonGrade : MonoBehaviour
{
    private static GameObject prefab;
    public Animator anim;
    string animStr = "Drop";
    string skillCat = string.Empty;
    string skillID = string.Empty;
    private Vector2 kbVec;

    public ParticleSystem lightningEffect;
    public ParticleSystem chaosEffect;
    public ParticleSystem chaosBodyEffect;
    bool resetQueued = false;

    private Vector2 currentPosition;

    public static GameObject Prefab
    {
        get
        {
            return prefab
                ?? (prefab = ChaosBundle.Get(
                    "Assets/Prefabs/AreaEffects/DragonGrade.prefab"));
        }
    }

    public void Init(
        FacingDirection givenDir,
        string givenCat,
        string givenID,
        Vector2 givenVec)
    {
        // Left reuses the DropRight clip, mirrored through an X scale of -1; every other direction
        // keeps the default Drop clip.
        if (givenDir == FacingDirection.Right)
        {
            animStr = "DropRight";
        }
        else if (givenDir == FacingDirection.Left)
        {
            animStr = "DropRight";
            this.transform.localScale = new Vector3(-1, 1, 1);
        }

        skillCat = givenCat;
        skillID = givenID;

        kbVec = givenVec;
    }

    void Start()
    {
        if (anim != null)
        {
            anim.Play(animStr);
        }

        // Every later effect and sound uses this position, recorded once here, even if the object
        // moves afterward.
        currentPosition = transform.position;
        SoundManager.PlayAudioWithDistance(
            "MeteorLoop",
            currentPosition);
        SoundManager.PlayWithDistAndSPR(
            "ChaosOpen",
            currentPosition);
    }

    public void Impact()
    {
        // The resetQueued flag keeps the crater, the spawned attacks and the shake to a single
        // run.
        if (resetQueued == true)
        {
            return;
        }

        resetQueued = true;

        PoolManager.GetPoolItem<ParticleEffect>("FloorCraterLarge").Emit(
            1,
            currentPosition);

        SoundManager.PlayAudioWithDistance(
            "MeteorExplosion",
            currentPosition);

        CreatePillar();

        CreateCircle();

        CreateExplosion();
        if (gameObject != null)
        {
            Destroy(gameObject, 0.35f);
        }

        // A zero emission rate stops new particles while the existing ones fade out, except the
        // body effect, which is cleared at once.
        lightningEffect.emissionRate = 0f;
        chaosEffect.emissionRate = 0f;
        chaosBodyEffect.emissionRate = 0f;
        chaosBodyEffect.Clear();

        CameraController.ShakeCamera(1f);
    }

    void OnDestroy()
    {
        SoundManager.PlayWithDistAndSPR(
            "ChaosClose",
            currentPosition);
    }

    void CreateExplosion()
    {
        ChaosExplosion cap = Globals.ChaosInst<ChaosExplosion>(
            ChaosExplosion.Prefab,
            givenPosition: currentPosition);
        cap.attack.SetAttackInfo(
            skillCat,
            skillID,
            1);
        // The explosion uses the skill info and the knockback vector stored by Init.
        cap.attack.knockbackOverwriteVector = kbVec;
    }

    void CreatePillar()
    {
        ChaosPillar cap = Globals.ChaosInst<ChaosPillar>(
            ChaosPillar.Prefab,
            givenPosition: currentPosition + Vector2.up * 0.625f);
        cap.readyTime = 0.05f;
        cap.attackDuration = 0.25f;
        cap.useCastCircle = false;
        cap.useChargeEffect = false;
        cap.playFormSFX = false;
        cap.playSFXOnInterval = false;
        // SetSpriteLayer is called after all the settings are assigned.
        cap.SetSpriteLayer();
    }

    void CreateCircle()
    {
        ChaosCircle cap = Globals.ChaosInst<ChaosCircle>(
            ChaosCircle.Prefab,
            givenPosition: currentPosition);
        cap.finalAttackLevel = 1;
        cap.attackDuration = 0.4f;
        cap.hitInterval = 0.1f;
        // Four hits spaced 0.1s apart fill the 0.4s duration exactly.
        cap.maxHitCount = 4;
    }
}
