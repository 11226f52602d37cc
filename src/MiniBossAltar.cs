/*
 * An altar with a row of skull markers that breaks apart in stages. Awake caches each skull's
 * sprite renderer and light and marks every skull enabled. SetSkullStates swaps sprites and lights
 * and records which skulls stay lit, and each level generation relights them all. Break runs a
 * coroutine that blanks the skulls, relights the enabled ones one at a time, then plays the Break
 * animation with rock, dust and lightning effects. BreakEndEffect hides the altar, stops the held
 * rock emitter and fires the final burst.
 */
using System.Collections;
using UnityEngine;

public class MiniBossAltar : MonoBehaviour
{
	public static GameObject SkullPrefab
	{
		get
		{
			if (_skullPrefab == null)
			{
				// Loaded from the bundle on first access and cached for every altar.
				_skullPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/MiniBoss/MiniBossAltarSkull.prefab");
			}
			return _skullPrefab;
		}
	}
	private static GameObject _skullPrefab;
	public static MiniBossAltar currentMiniBossAltar = null;

	/// <summary>
	/// Index 0 is the lit sprite and index 1 the unlit one, so at least two entries are needed.
	/// </summary>
	public Sprite[] skullSprites;
    private SpriteRenderer[] skullRenderers;
    private Light[] skullLights;
    /// <summary>
    /// Records which skulls stay lit; FlashSkulls reads it to choose which ones to relight.
    /// </summary>
    private bool[] skullEnabledArray;
    public Animator anim;
    public bool breakAnimStarted;
    // references to the debris spawners
    private RockDebrisEmitter rockEmitter;

    private void Awake()
    {
        this.anim = base.GetComponent<Animator>();

		var transform = base.transform.Find("Skulls");
		this.skullRenderers = new SpriteRenderer[EnemyCounterBar.maxSkulls];
        this.skullLights = new Light[EnemyCounterBar.maxSkulls];
        this.skullEnabledArray = new bool[EnemyCounterBar.maxSkulls];
        for (int i = 0; i < EnemyCounterBar.maxSkulls; i++)
        {
            var skull = transform.Find("Skull" + i.ToString());
            this.skullRenderers[i] = skull.Find("Sprite").GetComponent<SpriteRenderer>();
            this.skullLights[i] = skull.Find("Light").GetComponent<Light>();
            // Every skull starts enabled until SetSkullStates says otherwise.
            this.skullEnabledArray[i] = true;
		}
        LevelGenerator.levelGeneratedEventHandlers += new LevelGenerator.LevelGeneratedEventHandler(this.OnLevelGenerated);
    }

    private void Start()
    {
		currentMiniBossAltar = this;
	}

	public void SetSkullStates(bool[] skullStates = null, bool enableAll = false, bool disableAll = false)
    {
        if (skullStates == null && !enableAll && !disableAll)
            return;

		for (var i = 0; i < EnemyCounterBar.maxSkulls; i++)
        {
            // enableAll comes first, then the array decides each index; disableAll with no array
            // turns every skull off. A given array needs at least maxSkulls entries.
            if (enableAll || (skullStates != null && skullStates[i]))
            {
                this.skullRenderers[i].sprite = this.skullSprites[0];
                this.skullLights[i].enabled = true;
                this.skullEnabledArray[i] = true;
            }
            else if (disableAll || !skullStates[i])
            {
                this.skullRenderers[i].sprite = this.skullSprites[1];
                this.skullLights[i].enabled = false;
                this.skullEnabledArray[i] = false;
            }
        }
    }

    /// <summary>
    /// Relights every skull; OnLevelGenerated calls this for each new level.
    /// </summary>
    private void Reset()
    {
        SetSkullStates(null, true, false);
    }

    private IEnumerator FlashSkulls()
    {
        SoundManager.PlayAudioWithDistance("EarthExplosion", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        // All skulls are blanked regardless of their state, so the enabled ones can light back up
        // one by one.
        for (int i = 0; i < skullEnabledArray.Length; i++)
        {
            this.skullRenderers[i].sprite = this.skullSprites[1];
            this.skullLights[i].enabled = false;
        }
        yield return new WaitForSeconds(0.5f);

        // With three enabled skulls, the Break animation starts about 0.5 + 3 × 0.2 + 0.1 = 1.2
        // seconds after Break is called.
        for (int i = 0; i < skullEnabledArray.Length; i++)
        {
            if (this.skullEnabledArray[i])
            {
				this.skullRenderers[i].sprite = this.skullSprites[0];
                this.skullLights[i].enabled = true;
				SoundManager.PlayAudioWithDistance("StandardSlam", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
				CameraController.ShakeCamera(0.3f, false);
				yield return new WaitForSeconds(0.2f);
            }
        }
        yield return new WaitForSeconds(0.1f);

        anim.Play("Break", -1, 0f);
        // Public flag raised as the Break animation begins; nothing here clears it.
        breakAnimStarted = true;

        // Retrieve relevant emitters
        rockEmitter = PoolManager.GetPoolItem<RockDebrisEmitter>();

        // Emit BIG STOMP rock effect emitter
        rockEmitter
            .PlaySingle(RockDebrisType.Dark,
            60f,
            transform.position + Vector3.up,
            RockDebrisEmitter.FloorExplosionOverride,
            null,
            null,
            null,
            0f,
            true);

        var dustEmitter = PoolManager.GetPoolItem<DustEmitter>();
        dustEmitter.EmitDirBurst(8, 0, 0, 4, -1, transform.position);
        dustEmitter.EmitDirBurst(4, 0, 0, 3, -1, transform.position - Vector3.right);
        dustEmitter.EmitDirBurst(4, 0, 0, 3, -1, transform.position + Vector3.right);

		var dustEmitter2 = PoolManager.GetPoolItem<DustEmitter>();
        dustEmitter2.EmitCircle(40, 0.01f, -1, -1, transform.position);

        // Lightning (energy-like)
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, transform.position + Vector3.up * 1.5f);

        // Lightning crackle sound
        SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        // The two lightning bursts fire 0.15 seconds apart, with two and then four particles.
        yield return new WaitForSeconds(0.15f);

        // Lightning (energy-like)
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(4, transform.position + Vector3.up * 1.5f);

        // Lightning crackle sound
        SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);

        yield break;
    }

    public void Break()
    {
        // The coroutine runs on this component, so deactivating the altar's object stops it.
        StartCoroutine(FlashSkulls());
    }

    public void BreakEndEffect()
    {
        // The effects below still use the transform's position after the object is deactivated.
        gameObject.SetActive(false);

        // Stays null until FlashSkulls reaches the Break animation.
        if (rockEmitter != null)
        {
            rockEmitter.Stop();
        }

        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(5, transform.position + Vector3.up * 1.5f, ParticleEffectOverrides.RadiusOne);

        SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);

        // Debris is layered from near the ground up to four units: small pieces at 0.25 and 4,
        // medium pieces at 2 and 3.5.
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Dark, 24, transform.position + Vector3.up * 0.25f, RockDebrisEmitter.FloorExplosionOverrideR2);
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(RockDebrisType.Dark, 10, transform.position + Vector3.up * 2f, RockDebrisEmitter.CircleExplosionOverride);
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(RockDebrisType.Dark, 7, transform.position + Vector3.up * 3.5f, RockDebrisEmitter.CircleExplosionOverride);
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Dark, 10, transform.position + Vector3.up * 4f, RockDebrisEmitter.CircleExplosionOverride);

        PoolManager.GetPoolItem<ParticleEffect>("CursedAuraBurstEffect").Emit(10, transform.position + Vector3.up * 2f, ParticleEffectOverrides.StartColorBlackAlpha0p25);

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.5f, -1f, -1f, transform.position);

	}

    private void OnLevelGenerated()
    {
        Reset();
    }

	private void OnDestroy()
	{
		// Removes the handler added in Awake, so a destroyed altar gets no more level-generated
		// callbacks.
		LevelGenerator.levelGeneratedEventHandlers -= new LevelGenerator.LevelGeneratedEventHandler(this.OnLevelGenerated);
		
	}
}
