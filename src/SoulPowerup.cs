/*
 * A soul pickup collected by colliders tagged "Ghost". On contact it adds one to the ghost's soul
 * count, plays a sound, attaches a heal effect to the ghost and disables itself. Disable plays its
 * burst and sparkle effects only while the pickup is activated, and the death sound only when it
 * was not collected. Both flags are then cleared, so a second Disable emits nothing.
 */
using UnityEngine;

public class SoulPowerup : PickupItem
{
	static GameObject soulEffectPrefab;

	public Light itemLight;
	float lightIntensityValue = 8;
	float lerpValue;

	public ParticleSystem auraEmitter;
	public ParticleSystem sparkEmitter;
	bool activated;
	bool pickedUp;

	/// <summary>
	/// One shared override is created on first use and reused by every soul.
	/// </summary>
	static ParticleSystemOverride _auraOverride;

	static GameObject SoulEffectPrefab
	{
		get
		{
			return soulEffectPrefab ?? (soulEffectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/HealEffect.prefab"));
		}
	}
	public static ParticleSystemOverride AuraOverride
	{
		get
		{
			if (_auraOverride == null)
			{
				_auraOverride = new ParticleSystemOverride()
				{
					startColor = new Color32(177, 253, 199, 52),
					radius = 0.1f
				};
			}
			return _auraOverride;
		}
	}

	public override void Awake()
	{
		base.Awake();
		// Sets this pickup's base movement speed to 9.
		movement.moveSpeedStat.SetInitialBaseValue(9);
		Reset();
	}

	public override void Activate(bool disableActivationSFX = false)
	{
		base.Activate(disableActivationSFX);

		activated = true;
		pickedUp = false;

		itemLight.intensity = lightIntensityValue;

		// Spark emit
		PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(4, transform.position, PickupItem.SparkleOverride);
	}

	void OnTriggerStay2D(Collider2D other)
	{
		// The parent is checked first because the Ghost component is read from the collider's
		// parent.
		if (other.gameObject.tag.Equals("Ghost") && other.transform.parent != null)
		{
			Ghost comp = other.transform.parent.GetComponent<Ghost>();
			if (comp != null)
			{
				comp.ModifySoulCount(1);
				SoundManager.PlayAudio("Powerup");

				// The heal effect is parented to the ghost so it moves along with it.
				var effect = Instantiate(SoulEffectPrefab, comp.transform.position, Quaternion.identity);
				effect.transform.SetParent(comp.transform);

				pickedUp = true;
				Disable();
			}
		}
	}

	public override void Disable()
	{
		if (activated)
		{
			// VFX
			PoolManager.GetPoolItem<ParticleEffect>("CursedAuraBurstEffect").Emit(2, transform.position, AuraOverride);

			// SFX
			if (!pickedUp)
				SoundManager.PlayAudioWithDistance("EnemyDead", transform.position, null, 24);

			// Death sparkle
			PoolManager.GetPoolItem<ParticleEffect>("GenericSparkEmitter").Emit(6, transform.position, AuraOverride);
		}

		activated = false;
		pickedUp = false;

		base.Disable();
	}
}
