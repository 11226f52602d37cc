using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The player room, shops, movement and dash, enemies, bosses, menus and the debug menu, with a player joined in the booted game.
public class BootPlayerTests
{
	[Fact]
	public void PlayerJoinsInPlayerRoom_SpellBookSwapsASpell()
	{
		Player p = Booted.JoinedPlayer();
		Assert.Equal(0, p.playerID);
		Assert.Same(p, GameController.playerScripts[0]);
		Assert.True(GameController.p1Joined);
		Assert.False(p.IsDead);

		// The room's spell book, spawned as the game spawns it: talk (F), read its dialog to the end
		// (Return) and the book opens; on this first open, swap a spell.
		SpellBookNpc npc = Globals.ChaosInst<SpellBookNpc>(SpellBookNpc.Prefab, null, p.transform.position);
		EngineHost.RunFrames(5);
		Booted.Press(KeyCode.F, 5);
		Assert.True(npc.isSpeaking, "the spell book never spoke");
		for (int i = 0; i < 20 && !PlayerRoomUI.CurrentUI.IsUsingSpellBook(p); i++) Booted.Press(KeyCode.Return, 10);
		Assert.True(PlayerRoomUI.CurrentUI.IsUsingSpellBook(p), "the spell book never opened");
		SpellBookUI book = Object.FindObjectOfType<SpellBookUI>();
		string[] Keys(params KeyCode[] keys) // pressed as a player does, once each page has turned
		{
			foreach (KeyCode key in keys)
			{
				Assert.True(EngineHost.RunUntil(() => !book.InTransition, 300), "the book's page never settled");
				Booted.Press(key, 20);
			}
			Assert.True(EngineHost.RunUntil(() => !book.InTransition, 300));
			return System.Array.ConvertAll(p.assignedSkills, s => s?.skillID);
		}
		string[] before = Keys();
		// Third card (the optional spell) into its info page, down to the next element, its second spell, equip.
		Assert.NotEqual(before, Keys(KeyCode.D, KeyCode.D, KeyCode.Return, KeyCode.S, KeyCode.D, KeyCode.Return));
		// The same card, up to the element before, its first spell: the loadout the next tests start with.
		Assert.Equal(before, Keys(KeyCode.Return, KeyCode.W, KeyCode.Return));
		Booted.Press(KeyCode.Escape, 5);
		Assert.False(PlayerRoomUI.CurrentUI.IsUsingSpellBook(p));
		Object.Destroy(npc.gameObject);
		EngineHost.RunFrames(2);
	}

	[Fact]
	public void InputRunsPlayerThenIdles_LethalHitKills()
	{
		Player p = Booted.JoinedPlayer();
		float x = p.transform.position.x;
		Rewired.ReInput.controllers.Keyboard.SetKey(KeyCode.D, true);
		Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == "Run", 30));
		EngineHost.RunFrames(30);
		Assert.True(p.transform.position.x > x + 0.5f);
		Rewired.ReInput.controllers.Keyboard.SetKey(KeyCode.D, false);
		Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == "Idle", 60));

		p.health.TakeDamage(Booted.Hit(100000));
		Assert.True(EngineHost.RunUntil(() => p.IsDead, 60));
	}

	[Fact]
	public void Camera_QueuedMovesEndAtTheLastTargetThenFollowThePlayer()
	{
		Player p = Booted.JoinedPlayer();
		CameraController cam = CameraController.Instance;
		Vector2 last = (Vector2)p.transform.position + new Vector2(-6f, 4f);
		cam.OverrideAndMoveCameraToLocation(null, p.transform.position + Vector3.right * 6f, 0.3f);
		cam.OverrideAndMoveCameraToLocation(null, p.transform.position + Vector3.up * 6f, 0.3f);
		cam.OverrideAndMoveCameraToLocation(null, last, 0.3f);
		Assert.True(EngineHost.RunUntil(() => Vector2.Distance(cam.transform.position, last) < 0.01f, 90), "camera stopped at " + cam.transform.position);
		Assert.True(EngineHost.RunUntil(() => Vector2.Distance(cam.transform.position, p.transform.position) < 0.01f, 90), "camera no longer follows the player");
	}

	[Fact]
	public void Dash_SpaceDashesThenWaitsForItsCooldown()
	{
		Player p = Booted.JoinedPlayer();
		// The shipped skill table holds no tuning values (cooldown 0: a free dash); the test gives
		// the dash a cooldown of its own through the game's skill data.
		p.skillsDict[Player.DashState.staticID].skillData.SetValue("cooldown", 0.5f);
		Booted.Press(KeyCode.Space, 0);
		Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == Player.DashState.staticID, 10), "no dash");
		Cooldown cd = p.skillsDict[Player.DashState.staticID].cooldownRef;
		// A dash spends its charge when it ends (dashes do not start their cooldown on enter).
		Assert.True(EngineHost.RunUntil(() => cd.isChargeSkill ? cd.chargeCount < cd.MaxChargeCount : !cd.Ready, 60), "the dash was not paid for");
		Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == "Idle", 120));
		Assert.True(EngineHost.RunUntil(() => cd.isChargeSkill ? cd.chargeCount == cd.MaxChargeCount : cd.Ready, 120), "cooldown never ran out");
	}

	[Fact]
	public void Dash_RelicsHearIt_KeyboardDashFollowsTheKeysUnlessMouseDashIsOn()
	{
		Player p = Booted.JoinedPlayer();
		Assert.True(p.inventory.AddItem(KeepSigOnDash.staticID));
		Input.SetMousePosition(new Vector3(0f, Screen.height, 0f)); // pointer at the top left
		Rewired.ReInput.controllers.Keyboard.SetKey(KeyCode.D, true);
		try
		{
			for (int i = 0; i < 2; i++)
			{
				ChaosInputDevice.allowMouseDash = i == 1;
				float od = p.OverdriveProgress;
				Booted.Press(KeyCode.Space, 0);
				Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == Player.DashState.staticID, 10), "no dash");
				Assert.True(p.OverdriveProgress > od, "the relic never heard the dash");
				Vector2 dir = p.movement.dashVector;
				Assert.True(i == 0 ? dir.x > 0.9f : dir.x < 0f && dir.y > 0f, "dash went " + dir);
				Assert.True(EngineHost.RunUntil(() => p.fsm.currentStateName == "Run", 120));
			}
		}
		finally
		{
			ChaosInputDevice.allowMouseDash = false;
			Rewired.ReInput.controllers.Keyboard.SetKey(KeyCode.D, false);
		}
	}

	[Fact]
	public void JewelerTradesPlatinumForGoldOnce()
	{
		Booted.JoinedPlayer();
		// As placed in the hub: its dialog script (greeting, offer check, offer, farewell) by its own ID.
		JewelerNpc jeweler = TestEnv.Build<JewelerNpc>("Jeweler", j => { j.myDialogID = "Jeweler"; j.appendSceneNameToDialogID = false; });
		EngineHost.RunFrames(2);
		JewelerNpc.goldTraded = false;
		Player.platWallet = new PlatWallet(10);
		Player.goldWallet = new GoldWallet(0);

		jeweler.CurrentDialogIndex = 1;
		jeweler.HandleConditionalInteraction();
		Assert.Equal(1, jeweler.CurrentDialogIndex); // 10 platinum: no offer

		Player.platWallet.Deposit(20);
		jeweler.HandleConditionalInteraction();
		Assert.Equal(2, jeweler.CurrentDialogIndex);
		jeweler.CurrentDialogIndex = 3;
		jeweler.HandleConditionalInteraction();
		Assert.Equal(200, Player.goldWallet.balance);
		Assert.Equal(10, Player.platWallet.balance);

		jeweler.CurrentDialogIndex = 1;
		jeweler.HandleConditionalInteraction();
		Assert.Equal(3, jeweler.CurrentDialogIndex); // traded: straight to the farewell
	}

	[Fact]
	public void EnemySpawnsActsAndDiesIntoStats()
	{
		Player p = Booted.JoinedPlayer();
		// The blob arrives as a card that flips and then summons it (Arcana.Update).
		Enemy blob = Booted.SpawnBlob(p, 4f);
		EngineHost.RunFrames(15);
		Assert.False(string.IsNullOrEmpty(blob.fsm.currentStateName));
		string type = blob.enemyTypeString;
		int before = GameDataManager.gameData.gameStats.GetEnemyDefeatedCount(type);

		blob.health.TakeDamage(Booted.Hit(100000, p));
		Assert.True(EngineHost.RunUntil(() => blob == null || blob.fsm.currentStateName.Contains("Dead"), 120));
		Assert.Equal(before + 1, GameDataManager.gameData.gameStats.GetEnemyDefeatedCount(type));
	}

	[Fact]
	public void MenuButtonPausesAndResumes()
	{
		Booted.JoinedPlayer();
		Booted.Press(KeyCode.Escape, 5);
		Assert.True(GameUI.pauseMenu.paused);
		Booted.Press(KeyCode.Escape, 5);
		Assert.True(EngineHost.RunUntil(() => !GameUI.pauseMenu.paused, 30));
	}

	[Fact]
	public void DebugMenuPausesAndGrantsGodModeAndMoney()
	{
		Player p = Booted.JoinedPlayer();
		DebugMenu menu = DebugMenu.Instance;
		Assert.NotNull(menu);
		if (DebugMenu.godModeOn) menu.GodMode();

		Booted.Press(KeyCode.Backspace); // read each frame by the GameController
		Assert.True(menu.paused);
		Assert.False(p.enabled);
		p.health.CurrentHealthValue = 1;
		menu.GodMode();
		Assert.True(p.health.invulnerable);
		Assert.Equal((int)p.health.healthStat.ModifiedValue, p.health.CurrentHealthValue);
		Player.goldWallet = new GoldWallet(0);
		menu.Money();
		Assert.Equal(9999, Player.goldWallet.balance);

		menu.GodMode();
		Assert.False(p.health.invulnerable);
		Booted.Press(KeyCode.Backspace);
		Assert.True(p.enabled);
	}
}
