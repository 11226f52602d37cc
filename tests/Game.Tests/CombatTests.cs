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

	[Fact]
	public void Attack_TriggerHitsOnlyNamedTargets_ScaledDamageNeverBelowOne_KnockbackAlongHit()
	{
		Health enemy = Target(100, 0f);
		enemy.name = "EnemyHurtBox";
		enemy.transform.position = new Vector3(1f, 0f, 0f);
		enemy.gameObject.AddComponent<BoxCollider2D>();
		Health bystander = Target(100, 0f);
		bystander.name = "Crate";
		bystander.transform.position = new Vector3(-1f, 0f, 0f);
		bystander.gameObject.AddComponent<BoxCollider2D>();

		GameObject slash = new GameObject("Slash");
		slash.SetActive(false);
		slash.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		slash.AddComponent<BoxCollider2D>().size = new Vector2(3f, 1f);
		slash.GetComponent<BoxCollider2D>().isTrigger = true;
		Attack attack = slash.AddComponent<Attack>();
		attack.atkInfo = new AttackInfo { damage = 3, knockbackMultiplier = 2f, shakeCamera = false, showDamageEffect = false, critHitChance = 0f };
		attack.atkInfo.targetNames.Add("EnemyHurtBox");
		attack.damageModifier = 0.2f;
		slash.SetActive(true);
		EngineHost.RunFrames(3);

		Assert.Equal(99, enemy.CurrentHealthValue); // 3 * 0.2 floors to 0, raised to 1
		Assert.Equal(100, bystander.CurrentHealthValue);
		Assert.Equal(2f, enemy.lastAttack.knockbackVector.x, 3);
		Assert.Equal(0f, enemy.lastAttack.knockbackVector.y, 3);
	}

	[Fact]
	public void Job13_FireHitBurns_TicksEachIntervalPastArmour_ThenEnds()
	{
		// The burn's own stats (4 a tick, every 0.5 s for 1.5 s) and its visual, as the game ships them.
		using (new TestEnv.OwnData()
			.Add("Assets/Data/Player/Skills.json", "{\"skillStats\":[{\"ID\":[\"BurnStatus\"],\"elementType\":[\"Fire\"],\"targetNames\":[],\"damage\":[4],\"damageInterval\":[0.5],\"duration\":[1.5],\"isStatusEffect\":[true],\"showDamageEffect\":[false]}]}")
			.Add("Assets/Prefabs/Effects/BurnEffect.prefab.json", "{\"name\":\"BurnEffect\",\"components\":[{\"type\":\"ParticleSystem\"},{\"type\":\"BurnEffect\"}]}"))
		{
			StatManager.LoadPlayerSkills();
			ChaosStopwatch.InitStopwatch();
			Random.InitState(7);
			GameObject go = new GameObject("Burnable");
			go.SetActive(false);
			Health h = go.AddComponent<Health>();
			h.healthStat = new NumVarStat(100);
			h.armorStat = new SyncedNumVarStat(0.5f);
			h.evadeStat = new SyncedNumVarStat(0f);
			h.showDamageNumbers = false;
			h.ignoreBurn = new BoolVarStat(false);
			h.ignoreSlow = new BoolVarStat(false);
			h.ignorePoison = new BoolVarStat(false);
			h.ignoreShock = new BoolVarStat(false);
			h.ignoreFreeze = new BoolVarStat(false);
			Entity e = go.AddComponent<Entity>();
			// Status effects land only on an entity with a state machine.
			e.fsm = new FSM();
			e.fsm.AddState(new State<Entity>("Idle", e.fsm, e));
			e.fsm.ChangeState("Idle");
			go.SetActive(true);
			// The host's clock for stopwatches, as GameController.Update drives it each frame.
			System.Action<float> run = seconds =>
			{
				for (int i = 0; i < Mathf.RoundToInt(seconds / EngineHost.FrameDeltaTime); i++)
				{
					ChaosStopwatch.Update(Time.time);
					EngineHost.RunFrames(1);
				}
			};
			run(0.1f);

			AttackInfo hit = Hit(10);
			hit.elementType = ElementType.Fire;
			hit.burnChance = 1f;
			hit.burnLevel = 1;
			hit.skillCategory = "Player";
			h.TakeDamage(hit);
			Assert.Equal(95, h.CurrentHealthValue); // the hit itself, halved by armour
			Assert.True(e.dotManager.HasDot(BurnDoTEffect.burnStatusStr));

			run(0.25f);
			Assert.Equal(91, h.CurrentHealthValue); // first tick at once, armour does not apply
			run(0.5f);
			Assert.Equal(87, h.CurrentHealthValue);
			run(0.5f);
			Assert.Equal(83, h.CurrentHealthValue);
			run(2f);
			Assert.Equal(83, h.CurrentHealthValue); // 1.5 s / 0.5 s = three ticks, then it ends
			Assert.False(e.dotManager.HasDot(BurnDoTEffect.burnStatusStr));
			Assert.Null(Object.FindObjectOfType<BurnEffect>());
		}
	}
}
