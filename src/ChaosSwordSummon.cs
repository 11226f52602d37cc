/*
 * Drives a summoned chaos sword that can first follow a target for a delay and then strikes in
 * fixed 0.125-second intervals before fading and destroying itself. Start reads the delay and
 * isUltimate, so SetTarget and isUltimate must be set before Start runs. FixedUpdate waits for the
 * delay, starts the attack through InitAttack, and then pulses the collider on the attack
 * stopwatch. LateUpdate keeps the sword on its target only until the attack begins.
 */
using UnityEngine;

public class ChaosSwordSummon : MonoBehaviour
{
    private static GameObject _prefab;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosSwordSummon.prefab");
            }
            return _prefab;
        }
    }

    public Animator anim;
    public Attack attack;
    public Collider2D attackCol;
    public SpriteRenderer swordSprite;

    private int delayStopwatchID = -1;
    private Transform followTrans;
    private float delayTime;
    private bool delayCompleted;

    private int atkStopwatchID;
    /// <summary>
    /// Number of attack intervals: 5 by default, raised to 10 in Start for the ultimate version.
    /// </summary>
    private int atkCount = 5;
    private bool atkCompleted;
    public bool isUltimate;

    private void Start()
    {
        if (delayTime > 0f)
        {
            // With no delay set, no delay stopwatch is started and delayStopwatchID keeps -1.
            delayStopwatchID = ChaosStopwatch.Begin(delayTime);
        }

        if (isUltimate)
        {
            atkCount = 10;
        }

        SoundManager.PlayWithDistAndSPR("ChaosBeamStart", transform.position, 0.85f);
    }

    private bool firstAttack = true;

    private void FixedUpdate()
    {
        if (atkCompleted)
        {
            return;
        }

        if (!delayCompleted)
        {
            if (!ChaosStopwatch.Check(delayStopwatchID))
            {
                return;
            }
            InitAttack();
            CameraController.ShakeCamera(0.4f);
        }

        // Unlike the pillar, the collider is on while an interval runs and off at each Ready step.
        switch (ChaosStopwatch.CheckInterval(atkStopwatchID, true))
        {
            case StopwatchState.Running:
                attackCol.enabled = true;
                break;
            case StopwatchState.Ready:
                if (firstAttack)
                {
                    // The ultimate sword hits at level 4 and the normal sword at level 3.
                    attack.ChangeAttackInfoLevel(isUltimate ? 4 : 3);
                }
                attackCol.enabled = false;

                // audioStopwatchID is static, so this 0.1-second throttle on the crackle sound is
                // shared by every sword summon at once.
                if (ChaosStopwatch.Check(audioStopwatchID))
                {
                    audioStopwatchID = ChaosStopwatch.Begin(0.1f);
                    SoundManager.PlayWithDistAndSPR("ChaosLightningCrackle", transform.position, 1f);
                }
                break;
            case StopwatchState.Done:
                atkCompleted = true;
                anim.Play("Fade", -1, 0);
                SoundManager.PlayWithDistAndSPR("ChaosStormEnd", transform.position, 0.8f);

                if (gameObject != null)
                {
                    // Destroy is delayed 0.5 seconds so the Fade animation can play.
                    Destroy(gameObject, 0.5f);
                }
                break;
            default:
                break;
        }
    }

    private void LateUpdate()
    {
        if (!delayCompleted)
        {
            if (followTrans != null)
            {
                transform.position = followTrans.position;
            }
        }
    }

    /// <summary>
    /// A null transform is ignored and leaves no delay. A valid one makes the sword follow that
    /// target for 5 seconds before striking.
    /// </summary>
    public void SetTarget(Transform givenTrans)
    {
        if (givenTrans == null)
        {
            return;
        }
        followTrans = givenTrans;
        delayTime = 5f;
    }

    /// <summary>
    /// Public and guarded by delayCompleted, so calling it early skips the rest of the delay, and
    /// later calls do nothing.
    /// </summary>
    public void InitAttack()
    {
        if (delayCompleted)
        {
            return;
        }

        delayCompleted = true;
        anim.Play("Attack", -1, 0f);
        atkStopwatchID = ChaosStopwatch.Begin(0.125f, true, 0.125f, atkCount);
    }

    public void SetFlashAmount(float flashAmount)
    {
        // Renderer.material gives this renderer its own material instance, so the flash affects
        // only this sword.
        swordSprite.material.SetFloat("_FlashAmount", flashAmount);
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }

    private static int audioStopwatchID;
}
