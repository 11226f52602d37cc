/*
 * Headgear item that can empower a non-basic skill when it starts, with a 0.16 chance. When that
 * skill exits, the empowerment is removed and, for a non-basic skill, its remaining cooldown is
 * cut by half. skillAltered links the enter and exit events, so only a skill that was empowered
 * gets the refund. If the wand is already held when the hat activates, the hat and wand are
 * swapped for MagicianSet instead. The virtual methods let MagicianSet change when empowerment
 * fires and what effect plays.
 */
using UnityEngine;

public class MagicianHat : HeadgearItem
{
	public static string staticID = "MagicianHat";

	protected BoolVarStatMod boolMod;
	protected bool skillAltered;
	protected Vector2 effectPosition;

	protected float cdrValue = 0.5f;
	protected float empowerChance = 0.16f;

	public MagicianHat()
	{
		ID = staticID;
		category = Item.Category.Offense;
		parentCombineID = MagicianSet.staticID;

		boolMod = new BoolVarStatMod(ID, true, 40);

		headgearPrefab = ChaosBundle.Get("Assets/Prefabs/Headgear/TopHat.prefab");
	}

	protected override string ExtraInfo => PercentToStr(empowerChance);

	public override void Activate()
	{
		base.Activate();
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		SetModStatus(false);
	}

	public virtual void SetModStatus(bool givenStatus)
	{
		if (!SetParentAsPlayer())
		{
			return;
		}

		// The ID check keeps MagicianSet, which calls this method through base, from running the
		// merge again.
		if ((givenStatus) && (ID != MagicianSet.staticID) &&
			(parentPlayer.inventory.ContainsItem(MagicianWand.staticID)))
		{
			parentPlayer.inventory.AddItem(MagicianSet.staticID, false, true);
			parentPlayer.inventory.RemoveItem(MagicianWand.staticID, true, false);
			parentPlayer.inventory.RemoveItem(staticID, true, false);
		}
		else
		{
			parentPlayer.skillEnterEventHandlers -= OnSkillEnter;
			parentPlayer.skillExitEventHandlers -= OnSkillExit;

			if (givenStatus)
			{
				parentPlayer.skillEnterEventHandlers += OnSkillEnter;
				parentPlayer.skillExitEventHandlers += OnSkillExit;
			}
		}
	}

	private void OnSkillEnter(Player.SkillState givenSkill)
	{
		if ((givenSkill == null) || (!CheckForActivation(givenSkill)))
		{
			return;
		}

		skillAltered = true;

		givenSkill.SetEmpowered(true, boolMod);
		SpawnEffect();
	}

	private void OnSkillExit(Player.SkillState givenSkill)
	{
		if ((givenSkill == null) || (!skillAltered))
		{
			return;
		}

		skillAltered = false;
		givenSkill.SetEmpowered(false, boolMod);

		if (!givenSkill.isBasic)
		{
			parentPlayer.hud.MiscPing("HourglassUI");
			// Passes half of the current remaining time. For example, with 8 seconds left, 4 is
			// passed.
			givenSkill.cooldownRef.ReduceRemainingTime(givenSkill.cooldownRef.RemainingTime * cdrValue);
		}
	}

	public virtual bool CheckForActivation(Player.SkillState givenSkill)
	{
		if ((givenSkill == null) || (givenSkill.isBasic))
		{
			return false;
		}

		// A dash whose cooldown isn't ready is never empowered.
		if (((givenSkill.isDash) && (givenSkill is Player.BaseDashState)) &&
			(!((Player.BaseDashState)givenSkill).cooldownReady))
		{
			return false;
		}

		return Random.value < empowerChance;
	}

	public virtual void SpawnEffect()
	{
		// Stored so that MagicianSet can place its doves relative to the same point.
		effectPosition = parentPlayer.attackOriginTrans.position;
		PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(7, effectPosition);
		SoundManager.PlayAudioWithDistance("MagicianSparkle", effectPosition);
	}
}
