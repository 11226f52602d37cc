/*
 * A skill pickup on the floor. Awake caches its child renderer, colliders and light, works out
 * fade rates from the lifetime, and then either activates the drop (when startActivated is set and
 * a skill ID is present) or resets it. Activate shows the icon and hides the pickup collider
 * behind a short stopwatch. Update turns that collider back on when the stopwatch ends, fades the
 * light and icon near the end of the lifetime, and enables the floor collider once movement stops.
 * A touching player either gets an interact prompt or receives the skill at once, after which the
 * drop disables itself.
 */
using UnityEngine;

public class SkillDrop : PickupItem
{
	public string skillID;
	public bool startActivated;
	int enableStopwatchID;
	float spawnEnableTime = 0.25f;
	bool noPickUpMode = true;

	SpriteRenderer skillIcon;
	CircleCollider2D floorCollider;

	public SpriteRenderer standardSR, empoweredSR, sigSR;
	public bool isSignature, isEmpowered;

	// Item light
	Light itemLight;
	float itemLightInitIntensity;
	float fadeoutStartVal = 0.75f;
	float lightFadeoutIncrement;
	Color spriteColor;
	float spriteInitAlpha;
	float spriteAlphaFadeoutIncrement;

	// Compass
	CompassIndicatorTrigger compassTrigger;

	// signature skill related
	[HideInInspector] public bool lockedSkillSelected;
	GameObject newSkillIndicator;

	public override void Awake()
	{
		base.Awake();

		// Adjust overhead prompt pos
		overheadPromptHeight = 2.5f;
		autoPickupDelay = 0.3f;

		skillIcon = transform.Find("ItemIcon").GetComponent<SpriteRenderer>();
		floorCollider = transform.Find("ItemFloorCollider").GetComponent<CircleCollider2D>();
		floorCollider.enabled = false;
		newSkillIndicator = transform.Find("Canvas/TopText").gameObject;
		// fadeoutStartVal becomes a time on the same scale as lifeTime: the fade starts once 75%
		// of lifeTime remains, so a lifeTime of 20 gives 15.
		fadeoutStartVal *= lifeTime;

		// Light
		itemLight = transform.Find("ItemLight").GetComponent<Light>();
		itemLightInitIntensity = itemLight.intensity;
		// The light loses half the rate needed to reach zero over the fade window, so it ends near
		// half brightness: an intensity of 2 over 15 seconds drops by about 0.067 per second.
		lightFadeoutIncrement = (itemLightInitIntensity / fadeoutStartVal) * 0.5f;

		// Sprite
		spriteColor = skillIcon.color;
		spriteInitAlpha = spriteColor.a;
		// At this rate the alpha would reach zero over the fade window, but Update clamps it at
		// 0.2.
		spriteAlphaFadeoutIncrement = spriteInitAlpha / fadeoutStartVal;

		// Activate if needed
		if (startActivated && skillID != string.Empty)
		{
			Activate(false);
		}
		else
			Reset();
	}

	public override void Activate(bool disableActivationSFX = false)
	{
		base.Activate(disableActivationSFX);

		skillIcon.sprite = IconManager.GetSkillIcon(skillID);
		// The pickup collider stays off until this stopwatch ends (0.25 s), and noPickUpMode also
		// makes OnTriggerStay2D ignore players until then.
		enableStopwatchID = ChaosStopwatch.Begin(spawnEnableTime);
		pickupCollider.enabled = false;
		noPickUpMode = true;

		// Light
		itemLight.intensity = itemLightInitIntensity * (isEmpowered ? 2 : 1);

		// Sprite
		spriteColor.a = spriteInitAlpha;
		skillIcon.color = spriteColor;

		// New skill?
		newSkillIndicator.SetActive(lockedSkillSelected);

		// Rarity visuals
		sigSR.enabled = false;
		empoweredSR.enabled = false;
		standardSR.enabled = false;
		if (isSignature)
		{
			sigSR.enabled = true;
		}
		else if (isEmpowered)
		{
			empoweredSR.enabled = true;
		}
		else
			standardSR.enabled = true;

		// Add compass trigger
		if (compassTrigger == null)
		{
			compassTrigger = CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.Arcana, transform.position, transform, 8);
		}
		compassTrigger.iconOverride = skillIcon.sprite;
		compassTrigger.Activate(false);
	}

	public override void Disable()
	{
		lockedSkillSelected = false;

		base.Disable();
	}

	public override void Update()
	{
		base.Update();

		if (!pickupCollider.enabled)
		{
			if (ChaosStopwatch.Check(enableStopwatchID))
			{
				pickupCollider.enabled = true;
				noPickUpMode = false;
			}
		}

		// The fade runs only in the last fadeoutStartVal of lifetime, and only when the lifetime
		// is in use.
		if (useLifeTime && LifeTimeRemaining < fadeoutStartVal)
		{
			// Light
			itemLight.intensity -= lightFadeoutIncrement * Time.deltaTime;

			// SpriteRenderer
			spriteColor.a -= spriteAlphaFadeoutIncrement * Time.deltaTime;
			// The 0.2 floor keeps the icon faintly visible until the drop expires.
			spriteColor.a = Mathf.Max(spriteColor.a, 0.2f);
			skillIcon.color = spriteColor;
		}

		// The floor collider waits until the drop has finished moving.
		if (finishedMoving && !floorCollider.enabled)
			floorCollider.enabled = true;
	}

	void OnTriggerStay2D(Collider2D col)
	{
		// Players are ignored during the spawn delay, and the Player component is read from the
		// parent of the touching collider.
		if (col.gameObject.tag.Equals("Player") && !noPickUpMode)
		{
			Player player = col.transform.parent.GetComponent<Player>();
			if (player == null)
				return;

			// With requireInteract the prompt is re-initialized every frame, and each overlapping
			// player is added to players once.
			if (requireInteract)
			{
				CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
				CurrentOverheadPrompt.DisplayPrompt("Interact", false); // update prompt every frame
				
				if (!players.Contains(player))
					players.Add(player);
			}
			else
				OnInteract(player);
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		BaseOnTriggerExit2D(col);
	}

	public override void OnInteract(Player player)
	{
		if (player == null)
			return;

		player.PickUpSkill(skillID, isSignature, isEmpowered);
		// Disable also clears lockedSkillSelected, so a reused drop does not show the new-skill
		// label again.
		Disable();
	}

	public override void Reset()
	{
		base.Reset();

		// After Reset the drop has no skill, which is why Awake only activates when startActivated
		// is set and skillID is not empty.
		skillID = string.Empty;
		isSignature = false;
		isEmpowered = false;
		lockedSkillSelected = false;
	}
}
