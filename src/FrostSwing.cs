/*
 * Spawns a frost swing effect that can briefly track a transform, plays its swing sounds when it
 * starts, and scatters icicle and snow particles when it is reset. Init sets the follow target,
 * the horizontal flip and the final-swing animation. LateUpdate copies the followed position until
 * the follow stopwatch finishes or the target is gone. The prefab is loaded from the asset bundle
 * on first access and cached.
 */
using UnityEngine;

public class FrostSwing : MonoBehaviour
{
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            // A null result is not cached, so a failed load is tried again on the next access.
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostSwing.prefab");
            }
            return prefab;
        }
    }
    public Animator anim;
    public Attack attack;
    public Transform spriteTrans;
    bool isFollowing;
    Transform followTrans;
    int followStopwatchID;

    public void Init(Transform givenTrans, bool givenFlip, bool givenFinal)
    {
        if (givenTrans != null)
        {
            isFollowing = true;
            followTrans = givenTrans;
            // Following stops once this 0.0625 stopwatch reports done, so the effect tracks its
            // owner only for a short time.
            followStopwatchID = ChaosStopwatch.Begin(0.0625f);
        }

        if (givenFlip)
        {
            // Replaces the whole local scale rather than negating x, so any other scale the prefab
            // had is lost.
            transform.localScale = Globals.Vector3NegativeX;
        }

        if (givenFinal)
        {
            // Layer -1 and normalized time 0 restart SwingFinal from its first frame.
            anim.Play("SwingFinal", -1, 0);
            SoundManager.PlayAudioWithDistance("StandardHeavySwing", transform.position);
        }
    }

    void Start()
    {
        SoundManager.PlayWithDistAndSPR("FrostSwing", transform.position);
        SoundManager.PlayWithDistAndSPR("StandardHeavySwing", transform.position, 1.2f);
    }

    /// <summary>
    /// Runs after the frame's Updates, so the followed transform has already moved when its
    /// position is copied.
    /// </summary>
    void LateUpdate()
    {
        if (isFollowing == true)
        {
            // Once following stops it never resumes, because only Init sets isFollowing to true.
            if (followTrans == null || ChaosStopwatch.Check(followStopwatchID) == true)
            {
                isFollowing = false;
            }
            else
            {
                transform.position = followTrans.position;
            }
        }
    }

    public void Reset()
    {
        isFollowing = false;
        followTrans = null;

        // Destroy takes effect at the end of the frame, so spriteTrans can still be read for the
        // particle bursts below.
        Destroy(gameObject);

        // Bursts sit at 0, 1.5 and 3 units along spriteTrans's local up, so they follow its
        // rotation and the flip.
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(5, spriteTrans.position, ParticleEffectOverrides.StartSpeed1);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(3, spriteTrans.TransformPoint(Vector3.up * 1.5f), ParticleEffectOverrides.StartSpeed1);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(3, spriteTrans.TransformPoint(Vector3.up * 3.0f), ParticleEffectOverrides.StartSpeed1);

        PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(2, spriteTrans.TransformPoint(Vector3.up * 1.5f));
        PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(1, spriteTrans.TransformPoint(Vector3.up * 3.0f));
    }
}
