/*
 * A token inside a glass case that plays a scripted break-out sequence when the player's floor
 * contact collider touches it, then restarts the current level. OnTriggerEnter2D starts the
 * StartAdventure coroutine only once. The coroutine cracks the glass in stages, flashes and
 * shatters it, spins the token up, fans out light beams, fills the screen with white from the
 * token's screen position, fades to black and reloads the level.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;
using System.Collections;
using Rewired;

public class WinTokenTest : MonoBehaviour
{
    private Animator anim;
    private ParticleSystemOverride pSysOverride;
    /// <summary>
    /// This is set on the first matching contact, so later contacts cannot start the sequence
    /// again.
    /// </summary>
    private bool triggered;
    public Transform spriteTrans;
    public SpriteRenderer glassSpriteBot;
    public SpriteRenderer glassSpriteTop;
    /// <summary>
    /// The glass stages are used in order: indices 0 and 1 for the cracks and 2 for the shattered
    /// glass, so at least three sprites are needed.
    /// </summary>
    public Sprite[] glassSprites;

    /// <summary>
    /// Sound names passed to SoundManager for the sequence's cues.
    /// </summary>
    private string ChaosLightningCrackle = "ChaosLightningCrackle";
    private string DisplayGlassShatter = "DisplayGlassShatter";
    private string CrestSpinUp = "CrestSpinUp";
    private string LightBeamWindup = "LightBeamWindup";
    private string LightFillScreen = "LightFillScreen";

    private void Awake()
    {
        //Get components
        anim = GetComponent<Animator>();

        //Set up particle effect overrides
        pSysOverride = new ParticleSystemOverride()
        {
            startColor = new Color(0.86f, 0.79f, 0.62f, 0.5f),
            startLifetime = 0.66f,
            radius = 2
        };
    }

    private void Start()
    {
        anim.Play("Float");
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (triggered)
        {
            return;
        }

        // Only a collider named AllyFloorContact that also has the Player tag counts. All other
        // contacts are ignored.
        if (col.name == "AllyFloorContact" && col.CompareTag("Player"))
        {
            triggered = true;
            StartCoroutine(StartAdventure());
        }
    }
    public IEnumerator StartAdventure()
    {
        SoundManager.PlayAudioWithDistance(ChaosLightningCrackle, transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(1, transform.position);
        glassSpriteTop.sprite = glassSprites[0];
        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayAudioWithDistance(ChaosLightningCrackle, transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, transform.position);
        glassSpriteTop.sprite = glassSprites[1];
        yield return new WaitForSeconds(0.15f);

        SoundManager.PlayAudioWithDistance(ChaosLightningCrackle, transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, transform.position);
        yield return new WaitForSeconds(0.25f);

        anim.Play("Flash", -1, 0);
        glassSpriteBot.enabled = false;
        yield return new WaitForSeconds(0.25f);

        SoundManager.PlayAudioWithDistance(ChaosLightningCrackle, transform.position);
        glassSpriteTop.material.SetFloat("_FlashAmount", 1);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, transform.position + Vector3.up);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, transform.position - Vector3.up);
        yield return new WaitForSeconds(0.25f);

        SoundManager.PlayAudioWithDistance(DisplayGlassShatter, transform.position);
        glassSpriteTop.material.SetFloat("_FlashAmount", 0);
        glassSpriteTop.sprite = glassSprites[2];
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit(8, transform.position + Vector3.up, pSysOverride);
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(4, spriteTrans.position + Vector3.up, pSysOverride);
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(8, spriteTrans.position, pSysOverride);
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit(15, transform.position, pSysOverride);
        SoundManager.PlayAudioWithDistance("Shatter", spriteTrans.position);
        anim.Play("Float", -1, 0);
        yield return new WaitForSeconds(1);

        SoundManager.PlayAudioWithDistance(CrestSpinUp, transform.position);
        anim.Play("SpinUp", -1, 0);

        // Waiting one frame lets the Animator switch to SpinUp before AnimPlayed is polled, so the
        // check reads the new state rather than the previous one.
        yield return null;
        while (!anim.AnimPlayed(1))
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.25f);

        // The token is lifted two units before the flash, and all the beams are placed at this new
        // position.
        transform.position += Vector3.up * 2;
        anim.Play("Flash", -1, 0);
        yield return new WaitForSeconds(0.25f);
        yield return new WaitForSeconds(0.2f);

        SoundManager.PlayAudioWithDistance(LightBeamWindup, transform.position);

        // There are three fans of beams. The first has three beams, and later fans take their
        // count from Random.Range(2, 3).
        int fanCount = 3;
        int currentBeams = 3;
        bool firstExecution = true;
        float beamRot = 0;
        for (int i = 0; i < fanCount; i++)
        {
            if (!firstExecution)
            {
                currentBeams = Random.Range(2, 3);
            }
            else
            {
                firstExecution = false;
            }
            beamRot = Random.Range(0f, 360f);
            for (int j = 0; j < currentBeams; j++)
            {
                // Each beam is spaced evenly around the fan's random base angle and then jittered
                // by up to 45 degrees. With three beams and a base of 10, the centres are 10, 130
                // and 250 degrees.
                PoolManager.GetPoolItem<AnimEffect>("LightBeam").Play(transform.position, string.Empty, Random.Range(0f, 0.15f), givenScale: Random.Range(0.5f, 1.25f), localEulerAngles: new Vector3(0, 0, Random.Range(beamRot + j * (360f / currentBeams) - 45, beamRot + j * (360f / currentBeams) + 45)));
            }
            yield return new WaitForSeconds(Random.Range(0.08f, 0.15f));
        }

        yield return new WaitForSeconds(0.15f);

        SoundManager.PlayAudioWithDistance(LightFillScreen, transform.position);
        // The overlay pivot is set to the token's viewport position so the fill spreads from where
        // the token appears on screen. It is refreshed every frame while the fill plays so it
        // tracks camera motion.
        GameController.overlayEffects.imageTrans.pivot = Camera.main.WorldToViewportPoint(transform.position);
        GameController.overlayEffects.imageTrans.anchoredPosition = Vector3.zero;
        GameController.overlayEffects.anim.Play("HoriWhiteFill", -1, 0);
        yield return null;
        while (!GameController.overlayEffects.anim.AnimPlayed(1.25f))
        {
            GameController.overlayEffects.imageTrans.pivot = Camera.main.WorldToViewportPoint(transform.position);
            yield return null;
        }

        GameController.overlayEffects.anim.Play("WhiteToBlack", -1, 0);
        yield return new WaitForSeconds(1);
        // Reloading the currently loaded level ends the sequence.
        GameController.LoadLevel(Application.loadedLevelName);
        yield return null;
    }
}
