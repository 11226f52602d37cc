/*
 * Checks CooldownManager's plain cooldowns and charge refills against the shared ChaosStopwatch
 * clock, which each test moves by hand with ChaosStopwatch.Update instead of waiting for frames.
 * The constructor starts that clock at zero before every test. Each test then steps the clock and
 * reads the manager right after the step.
 */
using System.Collections;
using Xunit;

// Skill cooldowns and charges, timed by ChaosStopwatch as the GameController drives it.
public class CooldownTests
{
	public CooldownTests()
	{
		TestEnv.Fresh();
		ChaosStopwatch.InitStopwatch();
		// Starting at 0 makes every later Update value the seconds since the cooldowns were made:
		// a 2 s cooldown started now has 0.5 s left at 1.5.
		ChaosStopwatch.Update(0f);
	}

	[Fact]
	public void Cooldown_BlocksUntilItsTimeHasPassed()
	{
		CooldownManager cds = new CooldownManager();
		cds.Add("Fireball", 2f);
		string started = null;
		cds.startCDEventHandlers += id => started = id;
		Assert.True(cds.CheckCooldown("Fireball"));

		cds.StartCooldownTimer("Fireball");
		Assert.Equal("Fireball", started);
		ChaosStopwatch.Update(1.5f);
		Assert.False(cds.CheckCooldown("Fireball"));
		Assert.Equal(0.5f, cds.GetRemainingTime("Fireball"), 3);

		// Started at 0 for 2 s and lowered by 0.4, the cooldown ends at 1.6, so 1.55 is still
		// blocked and 1.65 is ready.
		cds.LowerCoolDownTimer("Fireball", 0.4f);
		ChaosStopwatch.Update(1.55f);
		Assert.False(cds.CheckCooldown("Fireball"));
		ChaosStopwatch.Update(1.65f);
		Assert.True(cds.CheckCooldown("Fireball"));
		Assert.False(cds.CheckCooldown("Unknown"));
	}

	[Fact]
	public void Cooldown_ChargesRefillOneIntervalAtATime_UpToMax()
	{
		CooldownManager cds = new CooldownManager();
		cds.Add("Dash", 1f);
		Cooldown dash = cds.cooldowns["Dash"];
		dash.isChargeSkill = true;
		dash.MaxChargeCount = 2;
		dash.chargeCount = 0;

		// The charge counter is a coroutine stepped by hand: each MoveNext follows a clock step
		// and stands in for one frame.
		IEnumerator counter = cds.StartChargeCounter("Dash");
		counter.MoveNext();
		Assert.False(dash.Ready);

		float t = 0f;
		for (int i = 0; i < 3; i++) { t += 0.6f; ChaosStopwatch.Update(t); counter.MoveNext(); }
		Assert.Equal(1, dash.chargeCount); // 1.8 s: one charge
		Assert.True(dash.queueCDPing);
		Assert.True(dash.Ready);

		// Six more 0.6 s steps take the clock to 5.4 s, time for several more charges, yet the
		// count stops at the maximum of 2.
		for (int i = 0; i < 6; i++) { t += 0.6f; ChaosStopwatch.Update(t); counter.MoveNext(); }
		Assert.Equal(2, dash.chargeCount); // never past the maximum
		Assert.Equal(1f, cds.GetTotalChargeSkillProgress("Dash"));

		dash.chargeCount = 0;
		// With charges emptied by hand, the reset is expected to refill them to the maximum at
		// once.
		cds.ResetCooldown("Dash");
		Assert.Equal(2, dash.chargeCount);
	}
}
