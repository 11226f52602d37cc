/*
 * Base damage-over-time that DoTManager drives once per frame. InitDotVars reads the interval and
 * duration from the skill's stat data and starts an interval stopwatch. Update deals one hit of
 * the prepared attack on each ready interval and returns true, after CleanUp, once the effect has
 * ended. Subclasses add visuals through Init, CleanUp and OnDamageTick.
 */
using UnityEngine;

public class DoTEffect
{
	public int skillLevel;

	public StatData statData;

	public int damageStopwatchID;

	public float damageInterval;

	public int hitCount;

	public string ID;

	public string category;

	public AttackInfo atkInfo;

	public bool applyInstantly;

	public Entity parentEntity;

	public Entity attackEntity;

	public bool isBuff;

	public string sfxName = string.Empty;

	public ElementType dotElement = ElementType.Neutral;

	public bool useInterval = true;

	private bool firstHit;

	private bool baseShowDamageEffect;

	public bool randomFacingDir;

	public DoTEffect(string skillCat, string skillID, int newSkillLevel, Entity hurtEntity, Entity attackerEntity, bool instant = true)
	{
		ID = skillID;
		category = skillCat;
		statData = StatManager.GetSkillData(category, ID);
		skillLevel = newSkillLevel;
		parentEntity = hurtEntity;
		attackEntity = attackerEntity;
		applyInstantly = instant;
	}

	public virtual bool Update()
	{
		// Also ends the effect at once if InitDotVars never built atkInfo, as happens when no stat
		// data was found.
		if (atkInfo == null || parentEntity == null || parentEntity.health == null || parentEntity.health.healthStat.CurrentValue <= 0f)
		{
			CleanUp();
			return true;
		}
		switch (ChaosStopwatch.CheckInterval(damageStopwatchID))
		{
		case StopwatchState.Running:
			return false;
		case StopwatchState.Ready:
			// For an instant effect, the first tick hides the damage effect. Later ticks show it
			// only if the attack data does.
			atkInfo.showDamageEffect = baseShowDamageEffect && (!firstHit || !applyInstantly);
			firstHit = false;
			atkInfo.attackerPosition = parentEntity.hurtBoxTransform.position;
			if (randomFacingDir)
			{
				// Replaces the hurt-box position set above with a random point in the unit circle,
				// so the knockback points away from it in a random direction.
				atkInfo.attackerPosition = Random.insideUnitCircle;
				atkInfo.knockbackVector = -atkInfo.attackerPosition * atkInfo.knockbackMultiplier;
			}
			parentEntity.health.TakeDamage(atkInfo, attackEntity);
			if (sfxName != string.Empty)
			{
				SoundManager.PlayAudioWithDistance(sfxName, parentEntity.transform.position);
			}
			OnDamageTick();
			return false;
		case StopwatchState.Done:
			CleanUp();
			return true;
		}
		return true;
	}

	public virtual void Init()
	{
		InitDotVars();
	}

	public virtual void InitDotVars()
	{
		if (statData == null)
		{
			return;
		}
		firstHit = true;
		skillLevel = Mathf.Clamp(skillLevel, 1, 5);
		atkInfo = AttackInfo.GetInfoFromData(attackEntity, statData, skillLevel, false);
		baseShowDamageEffect = atkInfo.showDamageEffect;
		damageInterval = statData.GetValue<float>(StatData.intervalStr, skillLevel);
		// Truncates to whole hits: a 3 s duration at 0.5 s intervals gives 6, and 2.5 s at 1 s
		// gives 2.
		hitCount = (int)(statData.GetValue<float>(StatData.durStr, skillLevel) / damageInterval);
		damageStopwatchID = ChaosStopwatch.Begin(applyInstantly ? 0f : damageInterval, useInterval, damageInterval, hitCount);
	}

	public virtual void CleanUp()
	{
	}

	public virtual void Refresh(int hits = 0, float time = 0f)
	{
		if (useInterval)
		{
			// A hits value of 0 falls back to this effect's hitCount. Intervals are only extended,
			// never cut: 4 remaining with a refresh of 6 becomes 6, while 8 remaining is left
			// alone.
			int refreshHits = ((hits == 0) ? hitCount : hits);
			if (ChaosStopwatch.GetRemainingIntervals(damageStopwatchID) < refreshHits)
			{
				ChaosStopwatch.RefreshIntervals(damageStopwatchID, refreshHits);
			}
		}
		else
		{
			// A time of 0 falls back to damageInterval, which for timed effects holds their
			// duration.
			ChaosStopwatch.Refresh(damageStopwatchID, (time == 0f) ? damageInterval : time);
		}
	}

	public virtual void Stop()
	{
		ChaosStopwatch.Stop(damageStopwatchID);
	}

	public virtual void OnDamageTick()
	{
	}
}
