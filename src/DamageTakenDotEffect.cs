/// <summary>
/// Scales the hurt entity's damage-taken stat by a multiplier for a set time and deals no damage.
/// The constructor builds the modifier and a one-shot timer, Init applies the modifier, and Update
/// removes it once the timer ends or the entity is gone or dead.
/// </summary>
public class DamageTakenDotEffect : DoTEffect
{
	private static string dotStr = "damageTakenDotEffect";

	private Health parentHealth;

	private NumVarStatMod damageMod;

	public DamageTakenDotEffect(Entity givenEntity, float givenMultiplier, float givenDuration)
		: base(string.Empty, string.Empty, 0, givenEntity, null, instant: true)
	{
		if (!(givenEntity == null))
		{
			ID = dotStr;
			useInterval = false;
			damageInterval = givenDuration;
			damageStopwatchID = ChaosStopwatch.Begin(damageInterval);
			parentHealth = givenEntity.health;
			damageMod = new NumVarStatMod(ID, givenMultiplier, 10);
		}
	}

	public override bool Update()
	{
		if (parentEntity == null || parentHealth == null || parentHealth.healthStat.CurrentValue <= 0f || ChaosStopwatch.Check(damageStopwatchID))
		{
			CleanUp();
			ToggleMods(givenStatus: false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Skips base.Init, so no attack info or interval stopwatch is set up and this effect never
	/// deals a hit.
	/// </summary>
	public override void Init()
	{
		ToggleMods(givenStatus: true);
	}

	private void ToggleMods(bool givenStatus)
	{
		if (parentHealth != null)
		{
			parentHealth.damageTakenStat.Modify(damageMod, givenStatus);
		}
	}
}
