/*
 * A delayed fire strike on the ground. Start begins a stopwatch and spawns an enemy-colored
 * casting circle as a warning, sized to attackRadius. FixedUpdate waits for the delay, then plays
 * the strike animation and returns the circle to its pool. When the animation has played, it lands
 * once: it spawns an explosion, a brief circular hit and a fire pillar, then destroys itself after
 * destroyDelay. Call SetSkillInfo before the landing so both hits carry the skill category and ID.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class FlameLance : MonoBehaviour
{
	private static GameObject prefab;
	public SpriteRenderer lanceSprite;
	private Animator anim;
	private CastingCircle currentCC;
	[HideInInspector]
	public bool delayCompleted;
	private int delayStopwatchID;
	private bool hasLanded;
	private float attackRadius = 1.5f;
	[HideInInspector]
	public float delayTime = 0.5f;
	private float destroyDelay = 0.5f;
	private string skillCategory = string.Empty;
	private string skillID = string.Empty;

	/// <summary>
	/// Loads the prefab from the bundle on first access and caches it in a static field shared by
	/// every instance.
	/// </summary>
	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameLance.prefab");
			}
			return prefab;
		}
	}

	public void SetPaletteIndex(int paletteIndex)
	{
		lanceSprite.material.SetFloat("_PaletteIndex", paletteIndex);
	}

	private void Awake()
	{
		anim = GetComponent<Animator>();
	}

	private void Start()
	{
		// delayTime is read only here, so change it before Start runs.
		delayStopwatchID = ChaosStopwatch.Begin(delayTime);
		currentCC = CastingCirclePool.Spawn("Draw", base.transform.position, true, base.gameObject, true, false, 0f, attackRadius, 0f, CastingCircle.enemyColor);
	}

	private void FixedUpdate()
	{
		if (hasLanded)
		{
			return;
		}
		if (!delayCompleted)
		{
			if (ChaosStopwatch.Check(delayStopwatchID))
			{
				delayCompleted = true;
				anim.Play("StrikeVisual", -1, 0f);
			}
		}
		else
		{
			if (currentCC != null)
			{
				// The warning circle goes back to the pool on the first tick after the delay,
				// while the strike animation is still playing.
				currentCC.Reset();
				currentCC = null;
			}
			if (!hasLanded && anim.AnimPlayed())
			{
				hasLanded = true;
				OnLanding();
				if (base.gameObject != null)
				{
					UnityEngine.Object.Destroy(base.gameObject, destroyDelay);
				}
			}
		}
	}

	private void OnLanding()
	{
		FireExplosion.SpawnExplosion(base.transform.position);
		// The hit uses attackRadius (1.5) and lasts 0.1 s. The pillar's delay equals destroyDelay
		// (0.5 s), and it uses radius 2.25 with third argument 2 instead of 1.
		Attack component = Globals.ChaosInst<Attack>(Attack.CirclePrefab, null, base.transform.position);
		component.SetAttackInfo(skillCategory, skillID, 1, false);
		component.GetComponent<CircleCollider2D>().radius = attackRadius;
		UnityEngine.Object.Destroy(component.gameObject, 0.1f);
		FirePillar component2 = Globals.ChaosInst<FirePillar>(FirePillar.Prefab, null, base.transform.position);
		component2.attack.SetAttackInfo(skillCategory, skillID, 2, false);
		component2.attackRadius = 2.25f;
		component2.delay = destroyDelay;
		component2.duration = 0.25f;
	}

	public void SetSkillInfo(string givenCategory, string givenID)
	{
		skillCategory = givenCategory;
		skillID = givenID;
	}

	/// <summary>
	/// Destroys the object at once, with no landing effects.
	/// </summary>
	public void Reset()
	{
		if (base.gameObject != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
