/*
 * A chest that opens only when hit with a randomly rolled sequence of elements, in order. Start
 * rolls up to three required elements, shows their icons and subscribes OnDamageTaken to the
 * health component. Each qualifying hit either advances the sequence or resets it to the first
 * step. Finishing the sequence calls Break, which drops loot and unsubscribes. A skill already
 * used earlier in the current run is ignored, so each step needs a different skill.
 */
using UnityEngine;
using System;

public class TreasureChestElemental : TreasureChest
{
	private static GameObject prefab;
	/// <summary>
	/// The roll picks from this array with Random.Range(0, 5), so that bound must match its length.
	/// </summary>
	private static ElementType[] availableElements = 
		new ElementType[] { 
		ElementType.Fire, 
		ElementType.Air, 
		ElementType.Earth, 
		ElementType.Lightning, 
		ElementType.Water
	};
	private static Vector3 emoteOffset = new Vector3(0.0f, 2.25f, 0.0f);
	/// <summary>
	/// currentMaxIndex is the length of the rolled sequence, and currentReqIndex is the position of
	/// the element expected next.
	/// </summary>
	private int currentMaxIndex;
	private int currentReqIndex;
	private string currentSkillKey;
	public ElementalSpriteSelector eleSpriteSelector;
	public Sprite[] spriteArray;
	private Transform eleSpriteTrans;
	private const float eleSpriteYPos = -0.1875f;
	/// <summary>
	/// Holds the skill key recorded at each completed step. OnDamageTaken only reads entries below
	/// currentReqIndex, so a reset needs no clearing.
	/// </summary>
	private string[] skillUseHistory = new string[5];
	private const int availableElementCount = 5;
	private const int maxReqIndex = 5;
	public ElementType[] eleReqArray = new ElementType[5];
	private SpriteRenderer[] eleReqSpriteArray = new SpriteRenderer[5];
	private SpriteRenderer[] eleBaseSpriteArray = new SpriteRenderer[5];

	public static GameObject Prefab
	{
		get => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/TreasureChestElemental.prefab"));
	}

	public override void Awake()
	{
		base.Awake();
		eleSpriteTrans = transform.Find("Sprite/ElementSprites");
		for (int index = 0; index < 5; ++index)
		{
			eleReqSpriteArray[index] = eleSpriteTrans.Find("Sprite" + index + "/ElementIcon").GetComponent<SpriteRenderer>();
			eleBaseSpriteArray[index] = eleSpriteTrans.Find("Sprite" + index + "/BaseSprite").GetComponent<SpriteRenderer>();
		}
	}

	public override void Start()
	{
		base.Start();
		// Co-op adds one extra element. For example, difficulty 1 in co-op gives min(3, 1 + 2) =
		// 3, and difficulty 0 solo gives 1. Any higher sum still caps at 3.
		currentMaxIndex = Mathf.Min(3, GameController.CurrentDifficulty + (GameController.coopOn ? 2 : 1));
		for (int index = 0; index < currentMaxIndex; ++index)
			eleReqArray[index] = availableElements[UnityEngine.Random.Range(0, 5)];
		// All five slots go through the switch. Slots past currentMaxIndex keep the array's
		// default value, and ResetElementSequence at the end of Start hides them whatever this
		// switch set.
		for (int index = 0; index < 5; ++index)
		{
			skillUseHistory[index] = string.Empty;
			switch (eleReqArray[index])
			{
				case ElementType.Fire:
					eleReqSpriteArray[index].sprite = spriteArray[0];
					break;
				case ElementType.Air:
					eleReqSpriteArray[index].sprite = spriteArray[1];
					break;
				case ElementType.Earth:
					eleReqSpriteArray[index].sprite = spriteArray[2];
					break;
				case ElementType.Lightning:
					eleReqSpriteArray[index].sprite = spriteArray[3];
					break;
				case ElementType.Water:
					eleReqSpriteArray[index].sprite = spriteArray[4];
					break;
				default:
					eleReqSpriteArray[index].sprite = null;
                    eleReqSpriteArray[index].enabled = false;
                    eleBaseSpriteArray[index].enabled = false;
					break;
			}
		}
		// The horizontal offset of the icon row depends on how many icons are shown, e.g. x 0.5625
		// for three icons and 1.125 for one.
		switch (currentMaxIndex)
		{
			case 1:
				eleSpriteTrans.localPosition = (Vector3)new Vector2(1.125f, -0.1875f);
				break;
			case 2:
				eleSpriteTrans.localPosition = new Vector3(0.8125f, -0.1875f);
				break;
			case 3:
				eleSpriteTrans.localPosition = (Vector3)new Vector2(0.5625f, -0.1875f);
				break;
			case 4:
				eleSpriteTrans.localPosition = (Vector3)new Vector2(0.25f, -0.1875f);
				break;
			case 5:
				eleSpriteTrans.localPosition = (Vector3)Vector2.zero;
				break;
		}
		// Removing the handler before adding it keeps it subscribed only once, even if Start runs
		// again.
		health.takeDamageEventHandlers -= OnDamageTaken;
		health.takeDamageEventHandlers += OnDamageTaken;
		// true hides unused slots and shows the first element without playing the Wrong emote.
		ResetElementSequence(true);
	}

	public override void Break()
	{
		// Setting destroyed first makes OnDamageTaken ignore further hits. This also keeps
		// currentReqIndex from indexing past the sequence after the last step.
		destroyed = true;
		if (!dropLoot)
			return;
		spawnLocation = (Vector2)transform.position;
		eleSpriteSelector.SetElement(ElementType.Neutral);
		// Drops one loot-table roll per sequence element plus one, e.g. four drops for a
		// three-element sequence.
		for (int index = 0; index < currentMaxIndex + 1; ++index)
			LootManager.DropLoot(lootTableName, spawnLocation);
		spawnLocation.y += 1.2f;
		PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(50, (Vector3)spawnLocation, new ParticleSystem.MinMaxGradient?(), null, new Vector3?(), 0.0f, new float?());
		PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(8, (Vector3)spawnLocation);
		SoundManager.PlayAudioWithDistance("StandardChestOpen", new Vector2?(spawnLocation));
		if (health != null)
			health.takeDamageEventHandlers -= OnDamageTaken;
	}

	public void OnDamageTaken(AttackInfo givenAtkInfo, Entity givenEnt = null)
	{
		if (destroyed || givenAtkInfo.isStatusEffect)
			return;
		// The key joins skill category and ID, so the same skill gives the same key each time it
		// lands.
		currentSkillKey = givenAtkInfo.skillCategory + givenAtkInfo.skillID;
		// A skill that already completed a step in this run is ignored rather than counted as a
		// wrong hit.
		for (int index = 0; index < currentReqIndex; ++index)
		{
			if (currentSkillKey == skillUseHistory[index])
				return;
		}
		// A Chaos hit matches any required element. Any other mismatch sends progress back to the
		// first step.
		if (givenAtkInfo.elementType == eleReqArray[currentReqIndex] || givenAtkInfo.elementType == ElementType.Chaos)
			AdvanceElementSequence();
		else
			ResetElementSequence();
	}

	/// <summary>
	/// Records the skill, hides the completed icon and moves on. It either shows the next element
	/// with a Correct emote and sound or, after the last step, opens the chest.
	/// </summary>
	private void AdvanceElementSequence()
	{
		skillUseHistory[currentReqIndex] = currentSkillKey;
        eleReqSpriteArray[currentReqIndex].enabled = false;
		++currentReqIndex;
		if (currentReqIndex < currentMaxIndex)
		{
			eleSpriteSelector.SetElement(eleReqArray[currentReqIndex]);
			PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Correct, null, new Vector3?(transform.position + emoteOffset));
			SoundManager.PlayAudioWithDistance("Correct", new Vector2?((Vector2)transform.position));
		}
		else
			Break();
	}

	/// <summary>
	/// Returns to step 0 and re-enables the icon and base sprite only for rolled slots, so icons
	/// hidden by earlier correct hits reappear.
	/// </summary>
	private void ResetElementSequence(bool initializing = false)
	{
		currentReqIndex = 0;
		for (int index = 0; index < 5; ++index)
		{
			SpriteRenderer elementSpriteRend = eleReqSpriteArray[index];
			bool flag = index < currentMaxIndex;
            eleBaseSpriteArray[index].enabled = flag;
            elementSpriteRend.enabled = flag;
		}
		eleSpriteSelector.SetElement(eleReqArray[0]);
		if (initializing)
			return;
		PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Wrong, null, new Vector3?(transform.position + emoteOffset));
	}
}
