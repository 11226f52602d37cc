using UnityEngine;
using Xunit;

// Combat (damage, armour, crit, shields) through Health.TakeDamage on a live object.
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
	public void CritThenArmourReduceHealth_CallerInfoUntouched()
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
	public void Attack_TriggerHitsOnlyNamedTargets_EverySwingScaledNeverBelowOne_KnockbackAlongHit()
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

		attack.collider.enabled = false;
		EngineHost.RunFrames(3);
		attack.EnableForOneFrame();
		EngineHost.RunFrames(3);
		Assert.Equal(98, enemy.CurrentHealthValue); // the second swing is scaled like the first
	}

	[Fact]
	public void FireHitBurns_TicksEachIntervalPastArmour_ThenEnds()
	{
		// The burn's own stats (4 a tick, every 0.5 s for 1.5 s) and its visual, as the game ships them.
		ChaosBundle.LoadBundle();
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

// Movement, arcana, relics and enemies with the starting content as shipped: a player joined in the booted game.
public class BootCombatTests
{
	static void Aim(Vector3 world)
	{
		Vector3 vp = Camera.main.WorldToViewportPoint(world);
		Input.SetMousePosition(new Vector3(vp.x * Screen.width, vp.y * Screen.height, 0f));
	}

	static void Click(int button)
	{
		Rewired.ReInput.controllers.Mouse.SetButton(button, true);
		EngineHost.RunFrames(1);
		Rewired.ReInput.controllers.Mouse.SetButton(button, false);
	}

	/// <summary>A Blob 4 units in front, out of reach of a projectile at speed 1 (about 1 unit a cast):
	/// the cast must hit it for at least its row's 10 (more on a critical hit; the Blob has no armour).
	/// Seeded: fire arcs weave up to about a unit aside, by a random range, and may pass a Blob by.</summary>
	static void CastHitsBlobFourAway(Player p, System.Action cast, string what)
	{
		Random.InitState(7);
		Enemy blob = Booted.SpawnBlob(p, 4f);
		int before = blob.health.CurrentHealthValue;
		Aim(blob.transform.position);
		cast();
		Assert.True(EngineHost.RunUntil(() => blob.health.CurrentHealthValue < before, 120), what + " never hit the blob");
		Assert.True(before - blob.health.CurrentHealthValue >= 10);
		Object.Destroy(blob.gameObject);
		Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == "Idle", 120));
	}

	[Fact]
	public void StartingArcanaCastWithTheirKeys()
	{
		Player p = Booted.JoinedPlayer();
		Enemy blob = Booted.SpawnBlob(p, 1f);
		int before = blob.health.CurrentHealthValue;
		Aim(p.transform.position + Vector3.right);
		Click(0);
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<MeleeAttackObject>() != null, 60), "no wind slash");
		// WindSlashBasic's row deals 10 (more on a critical hit); the Blob has no armour.
		Assert.True(EngineHost.RunUntil(() => blob.health.CurrentHealthValue < before, 60), "the wind slash never hit the blob");
		Assert.True(before - blob.health.CurrentHealthValue >= 10);
		Object.Destroy(blob.gameObject);
		Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == "Idle", 120));
		CastHitsBlobFourAway(p, () => Click(1), "the fire arc");
		CastHitsBlobFourAway(p, () => Booted.Press(KeyCode.Q, 0), "the fireball");
		// The other two starting arcana, as the loadout puts them on E and R.
		p.AssignSkillSlot(4, Player.UseFrostFan.staticID);
		p.AssignSkillSlot(5, Player.SummonIceWaveState.staticID);
		CastHitsBlobFourAway(p, () => Booted.Press(KeyCode.E, 0), "the frost fan");
		Booted.Press(KeyCode.R, 0);
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<IceWaveBase>() != null, 60), "no ice wave");
		Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == "Idle", 120));
	}

	[Fact]
	public void Hits_KnockBackBothWays_StatusTicksNeverCrit()
	{
		Player p = Booted.JoinedPlayer();
		// Every player row crits, the burn's row too, as crit relics raise them.
		NumVarStatMod critMod = new NumVarStatMod("TestCrit", 1f, 10, VarStatModType.Additive);
		StatManager.ModifyAllStatData(critMod, p.skillCategory, StatData.critChStr);
		try
		{
			Enemy blob = Booted.SpawnBlob(p, 2f);
			System.Collections.Generic.List<AttackInfo> hits = new System.Collections.Generic.List<AttackInfo>();
			Vector3 hitAt = Vector3.zero;
			blob.health.takeDamageEventHandlers += (atk, from) =>
			{
				if (hits.Count == 0) hitAt = blob.transform.position;
				hits.Add(new AttackInfo(atk));
			};
			Aim(blob.transform.position);
			Booted.Press(KeyCode.Q, 0);
			Assert.True(EngineHost.RunUntil(() => hits.Exists(h => h.isStatusEffect), 120), "the fireball never burned the blob");
			AttackInfo direct = hits.Find(h => !h.isStatusEffect);
			Assert.True(direct.isCritical);
			Assert.True(direct.knockbackVector.x > 0f); // away from the player, who stands to the left
			Assert.True(EngineHost.RunUntil(() => blob.transform.position.x > hitAt.x + 0.5f, 30), "the blob was not pushed");
			EngineHost.RunUntil(() => !blob.dotManager.HasDot(BurnDoTEffect.burnStatusStr), 240);
			Assert.All(hits.FindAll(h => h.isStatusEffect), h => { Assert.False(h.isCritical); Assert.Equal(4, h.damage); });

			// Back beside the player, the Blob attacks, and its hit pushes the player away from it.
			Assert.True(EngineHost.RunUntil(() => blob.fsm.currentStateName != "Attack", 300));
			blob.transform.position = p.transform.position + new Vector3(1.5f, 0f, 0f);
			int playerHealth = p.health.CurrentHealthValue;
			float playerX = p.transform.position.x;
			Assert.True(EngineHost.RunUntil(() => blob.fsm.currentStateName == "Attack", 300), "the blob never attacked");
			Vector3 jumpFrom = blob.transform.position;
			Assert.True(EngineHost.RunUntil(() => p.health.CurrentHealthValue < playerHealth, 900), "the blob never hit the player");
			Assert.True(p.health.lastAttack.knockbackVector.x < 0f);
			// It bounces back after its hit and ends the attack about where it began, not across the room.
			Assert.True(EngineHost.RunUntil(() => blob.fsm.currentStateName != "Attack", 300));
			Assert.True(Vector3.Distance(blob.transform.position, jumpFrom) < 3f, "the blob's jump carried it " + Vector3.Distance(blob.transform.position, jumpFrom));
			// Pushed left, and the push dies down (the player's idle leaves its velocity alone).
			Assert.True(EngineHost.RunUntil(() => p.rigidbody2D.velocity.magnitude < 0.01f, 180), "the player never came to rest");
			Assert.True(p.transform.position.x < playerX - 0.5f, "the player was not pushed");
			Object.Destroy(blob.gameObject);
		}
		finally { StatManager.ModifyAllStatData(critMod, p.skillCategory, StatData.critChStr, null, false); }
	}

	[Fact]
	public void Blob_AtDifficultyOneDiesIntoMiniBlobs()
	{
		Player p = Booted.JoinedPlayer();
		GameController.tierCount = 1; // the second tier of a run
		try
		{
			Enemy blob = Booted.SpawnBlob(p, 4f);
			blob.health.TakeDamage(Booted.Hit(100000, p));
			EngineHost.RunFrames(5);
			Blob[] minis = System.Array.FindAll(Object.FindObjectsOfType<Blob>(), b => b.isMini);
			Assert.Equal(2, minis.Length);
			Assert.All(minis, m => Assert.False(m.divide));
		}
		finally { GameController.tierCount = 0; }
	}

	[Fact]
	public void StartingRelicsTakeEffect()
	{
		Player p = Booted.JoinedPlayer();
		p.GiveDesignatedItem(WaterChargeFamiliarItem.staticID);
		ChargeFamiliar familiar = Object.FindObjectOfType<ChargeFamiliar>();
		Assert.NotNull(familiar);
		Assert.Equal(ElementType.Water, familiar.element);
		Assert.Equal(10, familiar.attack.atkInfo.damage); // its row, WaterChargeFamiliar
		EngineHost.RunFrames(60);
		Assert.Equal("Follow", familiar.fsm.currentStateName);
		Assert.True(Vector2.Distance(familiar.transform.position, p.transform.position) < 5f);

		p.GiveDesignatedItem(BuffWithFriendship.staticID);
		Assert.Equal(11, p.skillsDict[Player.WindSlashBasic.staticID].skillData.GetValue<int>(StatData.damageStr)); // 10 in its row, +5% alone, rounded up
	}

	[Fact]
	public void PitFall_EndsBackOnTheFloor()
	{
		Player p = Booted.JoinedPlayer();
		// A pit below the player, as a stage's pit generator leaves one.
		GameObject pit = new GameObject("Pit");
		pit.layer = LayerMask.NameToLayer("Pit");
		pit.transform.position = p.transform.position + new Vector3(0f, -3f, 0f);
		pit.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
		Rewired.ReInput.controllers.Keyboard.SetKey(KeyCode.S, true);
		Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == "Fall", 300), "never fell");
		Rewired.ReInput.controllers.Keyboard.SetKey(KeyCode.S, false);
		Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == "TeleToLoc", 300), "never brought back");
		Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == "Idle", 300));
		Assert.False(p.fall.CheckOnPit());
		Object.Destroy(pit);
	}
}
