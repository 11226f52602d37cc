using UnityEngine;
using Xunit;

// Job 13 (combat: damage, armour, crit, shields) through Health.TakeDamage on a live object.
public class CombatTests
{
	public CombatTests() { TestEnv.Fresh(); }

	static Health Target(float hp, float armour)
	{
		return TestEnv.Build<Health>("Target", h =>
		{
			h.healthStat = new NumVarStat(hp);
			h.armorStat = new SyncedNumVarStat(armour);
			h.evadeStat = new SyncedNumVarStat(0f);
			h.showDamageNumbers = false;
		});
	}

	static AttackInfo Hit(int damage)
	{
		return new AttackInfo { damage = damage, showDamageEffect = false, critHitChance = 0f };
	}

	[Fact]
	public void Job13_CritThenArmourReduceHealth_CallerInfoUntouched()
	{
		Health h = Target(100, 0.5f);
		EngineHost.RunFrames(1);
		AttackInfo atk = Hit(15);
		atk.critHitChance = 2f; // always crits
		atk.critDmgModifier = 2f;

		h.TakeDamage(atk);

		Assert.True(h.lastAttack.isCritical);
		Assert.Equal(100 - 15, h.CurrentHealthValue); // 15 * 2 crit, then half off by armour
		Assert.Equal(15, atk.damage);
	}

	[Fact]
	public void Health_ShieldAbsorbs_FullArmourStillDealsOne_DeathProofKeepsOne()
	{
		Health h = Target(10, 0f);
		EngineHost.RunFrames(1);

		// A shield at least as large as the hit takes it whole.
		h.shieldStat.CurrentValue = 20;
		h.TakeDamage(Hit(8));
		Assert.Equal(10, h.CurrentHealthValue);
		Assert.Equal(12, h.CurrentShieldValue);

		// A larger hit breaks the shield and the rest goes through.
		h.TakeDamage(Hit(15));
		Assert.Equal(0, h.CurrentShieldValue);
		Assert.Equal(7, h.CurrentHealthValue);

		// Armour at or above 1 cannot bring a real hit below 1.
		h.armorStat.BaseValue = 5f;
		h.TakeDamage(Hit(50));
		Assert.Equal(6, h.CurrentHealthValue);

		// Death proof leaves 1 health; invulnerable takes nothing.
		h.armorStat.BaseValue = 0f;
		h.deathProof.AddMod(new BoolVarStatMod("proof", true));
		h.TakeDamage(Hit(50));
		Assert.Equal(1, h.CurrentHealthValue);
		h.invulnerable = true;
		h.TakeDamage(Hit(50));
		Assert.Equal(1, h.CurrentHealthValue);
	}
}
