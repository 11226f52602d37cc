/*
 * Runs a stationary tornado attack driven by an interval stopwatch. Start picks the attack level
 * from the ultimate flag. FixedUpdate opens the hitbox on Ready steps, closes it while the
 * stopwatch is Running and keeps the loop sound alive. With specialLastHit set, the final Ready
 * step raises the level and shakes the camera. On Done the hitbox closes, the loop stops, the
 * dissipate effects play, and hitCompleted stays set until RefreshTornado restarts the stopwatch.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class Tornado : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/Tornado.prefab"));
        }
    }

    public Rigidbody2D rigidbody2D;
    public Animator anim;
    public Attack attackBox;

    public int maxHitCount = 5;
    public bool specialLastHit = true;
    public float hitDelay = 0.125f;

    [HideInInspector]
    public bool useCamShake = true;

    private int hitStopwatchID;
    private bool hitCompleted;

    public bool AttackComplete
    {
        get { return hitCompleted; }
    }

    //Sound Values
    private bool isUltimate;
    private AudioSource tornadoAudio;

    void Start()
    {
        isUltimate = attackBox.atkInfo.isUltimate;
        // An ultimate uses level 3 and then level 4 for the last hit; any other attack uses 1 and
        // then 2.
        attackBox.ChangeAttackInfoLevel(isUltimate ? 3 : 1);

        SoundManager.PlayAudioWithDistance("TornadoStart", transform.position);

        hitStopwatchID = ChaosStopwatch.Begin(0.0f, true, hitDelay, maxHitCount, 0);

        if (useCamShake)
        {
            CameraController.ShakeCamera(0.5f);
        }

        // With two hits or fewer, the spin animation is forced to start from its first frame at
        // once.
        if (maxHitCount <= 2)
        {
            anim.Play("Spin", -1, 0.0f);
        }
    }

    void FixedUpdate()
    {
        if (hitCompleted)
        {
            return;
        }

        switch(ChaosStopwatch.CheckInterval(hitStopwatchID, getCharge: true))
        {
            case StopwatchState.Running:

                attackBox.collider.enabled = false;

                PlayAudio(true);

                break;

            case StopwatchState.Ready:

                // This branch runs on a Ready step for which IntervalIsActive reports false, which
                // the code treats as the final hit.
                if (specialLastHit && !ChaosStopwatch.IntervalIsActive(hitStopwatchID))
                {
                    if (useCamShake)
                    {
                        CameraController.ShakeCamera(0.25f);
                    }

                    attackBox.ChangeAttackInfoLevel(isUltimate ? 4 : 2);
                }

                attackBox.collider.enabled = true;

                break;

            case StopwatchState.Done:

                attackBox.collider.enabled = false;

                PlayAudio(false);

                anim.Play("Dissipate");

                hitCompleted = true;

                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(150, 1.5f, -1, -1, transform.position + Vector3.down);

                SoundManager.PlayAudioWithDistance("TornadoEnd", transform.position);

                break;

            default: break;
        }
    }

    private void PlayAudio(bool status)
    {
        if(status)
        {
            // The loop restarts whenever the previous clip has finished, so a long tornado keeps
            // sounding.
            if(tornadoAudio == null || !tornadoAudio.isPlaying)
            {
                tornadoAudio = SoundManager.PlayAudioWithDistance("TornadoLoop", transform.position);
            }
            return;
        }

        if(tornadoAudio != null)
        {
            tornadoAudio.Stop();
            tornadoAudio = null;
        }
    }

    public void RefreshTornado(int givenCount = 5)
    {
        hitCompleted = false;
        hitStopwatchID = ChaosStopwatch.Begin(0.0f, true, hitDelay, givenCount, 0);
    }

    public void StopTornado()
    {
        ChaosStopwatch.Stop(hitStopwatchID);
    }
}
