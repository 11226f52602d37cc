/*
 * A charging orb that shows an aim line and opens a rift, then spawns a ChaosBeam along
 * targetVector once targetTime has passed. Update polls a one-shot timer. At 80% it switches the
 * rift animation, and at 100% it hides the orb and line and creates the beam. After that it
 * watches the beam, and once the beam is gone or inactive it bursts and destroys itself. The orb
 * copies its own tuning onto the beam before the beam's Start runs. That Start then turns
 * beamWidth into the width the beam grows to. BeamHitHandler is raised for the first
 * non-destructible entity the beam hits.
 */
using UnityEngine;

public class ChaosBeamOrb : MonoBehaviour
{
	public delegate void BeamHitEventHandler(Entity givenEntity);

	private static GameObject prefab;

	private static GameObject _riftPrefab;

	private SpriteRenderer orbSprite;

	private SpriteRenderer shadowSprite;

	private Transform spriteTrans;

	private TargetLine targetLine;

	/// <summary>
	/// Aim direction, set to up in Awake. It is read in Start and at beam creation, so it must be
	/// set before those.
	/// </summary>
	[HideInInspector]
	public Vector2 targetVector;

	private int targetStopwatchID;

	private ChaosBeam currentCB;

	private bool beamCreated;

	private int skillLevel;

	private bool isUlt;

	/// <summary>
	/// Read only in Start.
	/// </summary>
	public bool hideTargetLine;

	public BeamHitEventHandler BeamHitHandler;

	private Animator riftAnim;

	private bool riftExpanded;

	public float attackDuration = 0.75f;

	public float hitInterval = 0.125f;

	public int maxHitCount = 6;

	public float beamWidth = 2f;

	public float beamRange = 16f;

	public float targetTime = 1f;

	/// <summary>
	/// While either string stays empty, SetSkillInfo has not been called and the beam keeps its own
	/// attack info.
	/// </summary>
	private string skillCategory = string.Empty;

	private string skillID = string.Empty;

	public Vector3 riftOffset = Vector3.zero;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosBeamOrb.prefab"));

	public static GameObject RiftPrefab => _riftPrefab ?? (_riftPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/ChaosRift.prefab"));

	private void Awake()
	{
		targetLine = base.transform.Find("TargetLine").GetComponent<TargetLine>();
		targetVector = Vector2.up;
		spriteTrans = base.transform.Find("Sprite");
		orbSprite = spriteTrans.GetComponent<SpriteRenderer>();
		shadowSprite = base.transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();
	}

	private void Start()
	{
		targetStopwatchID = ChaosStopwatch.Begin(targetTime, useInterval: false, 0f);
		targetLine.aimVector = targetVector;
		targetLine.line.sortingLayerName = "Effect";
		if (!hideTargetLine)
		{
			targetLine.IsVisible(true);
		}
		// The rift is parented to the orb and placed at the orb's position plus riftOffset.
		Transform transform = Globals.ChaosInst<Transform>(RiftPrefab, base.transform, base.transform.position + riftOffset);
		riftAnim = transform.GetComponent<Animator>();
		riftAnim.Play("Open");
		SoundManager.PlayAudioWithDistance("ChaosFormLong", base.transform.position, null, 24f);
	}

	private void Update()
	{
		if (!beamCreated)
		{
			float timePercentage = ChaosStopwatch.GetTimePercentage(targetStopwatchID);
			// The beam is created only when the percentage equals exactly 1; below that, the rift
			// expands once from 0.8 on.
			if (timePercentage == 1f)
			{
				beamCreated = true;
				targetLine.IsVisible(status: false);
				CreateChaosBeam();
				orbSprite.enabled = false;
				shadowSprite.enabled = false;
				targetLine.gameObject.SetActive(value: false);
			}
			else if (!riftExpanded && timePercentage >= 0.8f)
			{
				riftAnim.Play("OpenAlt");
				riftExpanded = true;
			}
		}
		else if (currentCB == null || !currentCB.beamActive)
		{
			ChaosBurst.Spawn(base.transform.position, 20);
			SoundManager.PlayAudioWithDistance("EnemyDead", base.transform.position, null, 24f, -1f, Random.Range(1.1f, 1.2f));
			Object.Destroy(base.gameObject);
		}
	}

	public void SetSkillInfo(string givenCategory, string givenID, int givenLevel = 1, bool givenUlt = false)
	{
		skillCategory = givenCategory;
		skillID = givenID;
		skillLevel = givenLevel;
		isUlt = givenUlt;
	}

	private void CreateChaosBeam()
	{
		// The beam is parented to the orb's parent, so it survives the orb being destroyed. It
		// starts 0.25 units along the aim from the target line.
		currentCB = Globals.ChaosInst<ChaosBeam>(ChaosBeam.Prefab, base.transform.parent, (Vector2)targetLine.transform.position + targetVector * 0.25f, Globals.GetRotationQuaternion(targetVector));
		if (skillCategory != string.Empty && skillID != string.Empty)
		{
			currentCB.attack.SetAttackInfo(skillCategory, skillID, skillLevel, isUlt);
		}
		currentCB.attack.entityCollisionEventHandlers -= OnBeamHit;
		// Removing before adding avoids a double subscription.
		currentCB.attack.entityCollisionEventHandlers += OnBeamHit;
		currentCB.finalAttackLevel = 2;
		// These values are read by ChaosBeam.Start, which runs after this method. beamWidth 2
		// becomes the expanded width, and 0.75 / 0.125 gives 6 hit intervals.
		currentCB.beamThickness = beamWidth;
		currentCB.travelSpeed = 64f;
		currentCB.attackDuration = attackDuration;
		currentCB.hitInterval = hitInterval;
		currentCB.maxHitCount = maxHitCount;
		currentCB.maxRange = beamRange;
	}

	private void OnBeamHit(Entity givenEntity)
	{
		// Uses the same filter as the beam itself. The handler is unsubscribed after the first
		// qualifying hit, so BeamHitHandler fires at most once per beam.
		if (!(givenEntity == null) && !(givenEntity is Destructible))
		{
			if (BeamHitHandler != null)
			{
				BeamHitHandler(givenEntity);
			}
			if (currentCB != null)
			{
				currentCB.attack.entityCollisionEventHandlers -= OnBeamHit;
			}
		}
	}

	/// <summary>
	/// Does not stop an existing beam; it only switches Update to waiting for the beam to end.
	/// </summary>
	public void StopBeam()
	{
		beamCreated = true;
	}
}
