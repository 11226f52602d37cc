/*
 * A looping museum demonstration of a fire blast attack using a caster sprite and three sibling
 * ghouls. Update starts HandleFireBlast each time the repeat stopwatch stops. The coroutine
 * flashes the ghouls in and runs them, then plays the caster's attack. It spawns a FireBlast that
 * sweeps between two diagonals and back, kills the ghouls partway through, then ends the blast and
 * its looping sound. Separate stopwatches time the whole cycle, the sweep and the ghoul deaths.
 */
using System.Collections;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class MuseumSignatureExample : MonoBehaviour
{
    private Animator anim;
    private Animator[] ghoulAnims = new Animator[3];
    private SpriteRenderer spriteRenderer;
    private Material[] ghoulMats = new Material[3];
    public Transform spawnTransform;
    private OverdriveEffects overdriveEffects;

    public float repeatTime = 5;
    private ChaosQuickStopwatch repeatStopwatch = new ChaosQuickStopwatch(5);
    private Vector2 leftVector = new Vector2(-1, -1);
    private Vector2 rightVector = new Vector2(1, -1);
    private bool isRight;
    private Vector2 startVector;
    private Vector2 endVector;
    private float ultLerpValue;
    private FireBlast currentFB;
    private ChaosQuickStopwatch ultStopwatch = new ChaosQuickStopwatch(2);
    private ChaosQuickStopwatch ghoulStopwatch = new ChaosQuickStopwatch(1);
    private bool ghoulsDead;
    private AudioSource odLoopAudio;

    private WaitForSeconds waitForFlash = new WaitForSeconds(0.03f);
    private WaitForSeconds waitForOneSecond = new WaitForSeconds(1);

    private void Awake()
    {
        anim = GetComponent<Animator>();
        spriteRenderer = transform.Find("PlayerSprite").GetComponent<SpriteRenderer>();
        // The material is copied so the palette index change affects only this sprite.
        spriteRenderer.material = new Material(spriteRenderer.material);
        spriteRenderer.material.SetFloat("_PaletteIndex", 15);
        for (int i = 0; i < 3; i++)
        {
            // This expects siblings named Ghoul0 to Ghoul2, each with an EnemySprite child.
            Transform goulTrans = transform.parent.Find("Ghoul" + i);
            ghoulAnims[i] = goulTrans.GetComponent<Animator>();
            ghoulMats[i] = goulTrans.Find("EnemySprite").GetComponent<SpriteRenderer>().material;
        }
    }

    private void Start()
    {
        overdriveEffects = Globals.ChaosInst<OverdriveEffects>(OverdriveEffects.Prefab, transform, null, null);
        overdriveEffects.SetFollowTransform(transform);
        // The inspector's repeatTime replaces the 5 used in the field initializer.
        repeatStopwatch.SetDelay(repeatTime, false);
        if (spawnTransform == null) spawnTransform = transform;
    }

    private void Update()
    {
        // The stopwatch is rearmed as soon as a sequence starts, so sequences begin every
        // repeatTime seconds.
        if (repeatStopwatch.IsRunning) return;
        repeatStopwatch.IsRunning = true;

        StartCoroutine(HandleFireBlast());
    }

    private IEnumerator HandleFireBlast()
    {
        anim.Play("RunDown");
        for (int i = 0; i < 3; i++)
        {
            ghoulAnims[i].Play("IdleDown");
            ghoulMats[i].SetFloat("_FlashAmount", 1);
        }
        yield return waitForFlash;
        float fadeInTime = 0.25f;
        // Over 0.25 seconds, fadeInTime times 4 falls from 1 to 0. For example, with 0.125 seconds
        // left the flash amount is 0.5.
        while (fadeInTime > 0f)
        {
            fadeInTime -= Time.deltaTime;
            for (int i = 0; i < 3; i++)
            {
                ghoulMats[i].SetFloat("_FlashAmount", Mathf.Lerp(0f, 1f, fadeInTime * 4f));
            }
            yield return null;
        }
        for (int i = 0; i < 3; i++)
        {
            ghoulAnims[i].Play("RunRight");
            ghoulMats[i].SetFloat("_FlashAmount", 0);
        }
        yield return waitForOneSecond;
        anim.Play("PBAoEDown", -1, 0);


        while (!anim.AnimPlayed(0.3f))
        {
            yield return null;
        }
        overdriveEffects.Burst(80);
        // The sweep direction alternates on each run.
        isRight = !isRight;
        if (isRight)
        {
            startVector = rightVector;
            endVector = leftVector;
        }
        else
        {
            startVector = leftVector;
            endVector = rightVector;
        }
        currentFB = Globals.ChaosInst<FireBlast>(FireBlast.Prefab, spawnTransform, spawnTransform.position, Globals.GetRotationQuaternion(startVector));
        currentFB.CircleBlast();
        ultStopwatch.IsRunning = true;
        ghoulStopwatch.IsRunning = true;
        ghoulsDead = false;
        while (ultStopwatch.IsRunning)
        {
            // Taking TimePercentage as the 0–1 fraction of the 2-second stopwatch, doubling it
            // sweeps start to end in the first half and back in the second. At 75% the value is
            // 1.5, which is halfway back.
            ultLerpValue = ultStopwatch.TimePercentage * 2f;
            if (currentFB != null)
            {
                if (ultLerpValue <= 1f)
                {
                    currentFB.transform.localEulerAngles = Globals.GetRotationVector(Vector2.Lerp(startVector, endVector, ultLerpValue));
                }
                else
                {
                    currentFB.transform.localEulerAngles = Globals.GetRotationVector(Vector2.Lerp(endVector, startVector, ultLerpValue - 1));
                }
            }
            // After the 1-second ghoul stopwatch runs out, the ghouls play Dead once.
            if (!ghoulsDead && !ghoulStopwatch.IsRunning)
            {
                ghoulsDead = true;
                for (int i = 0; i < 3; i++)
                {
                    ghoulAnims[i].Play("Dead");
                }
            }
            // Replaying the attack clip at 0.8 every frame holds the caster on that pose while the
            // blast sweeps.
            anim.Play("PBAoEDown", -1, 0.8f);
            PlayAudio();
            yield return null;
        }
        if (currentFB != null) currentFB.EndAllAttacks();
        StopAudio();
        // The caster waits for the attack clip to finish before returning to RunDown.
        while (!anim.AnimPlayed())
        {
            yield return null;
        }
        anim.Play("RunDown");
        yield break;
    }

    private void PlayAudio()
    {
        // The looping clip is started again only when none is playing.
        if (odLoopAudio == null || !odLoopAudio.isPlaying)
            odLoopAudio = SoundManager.PlayAudioWithDistance("FireBlastODLoop", null, spawnTransform, 24, -1, 1);
    }

    private void StopAudio()
    {
        if (odLoopAudio != null)
        {
            // The end sound plays at a fixed position and the handle is cleared, so a second
            // StopAudio call does nothing.
            odLoopAudio.Stop();
            odLoopAudio = null;
            SoundManager.PlayAudioWithDistance("FireBlastODEnd", spawnTransform.position, null, 24, -1, 1);
        }
    }
}
