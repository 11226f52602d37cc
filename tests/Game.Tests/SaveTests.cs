/*
 * Round-trips progress, run variables and settings through GameDataManager's static fields and the
 * files in the test save folder. A test fills the static data, writes it, nulls the fields and
 * loads again, so each assertion reads what came back from disk. The corrupt-file test overwrites
 * GameData.gd and GameDataChaos.gd itself to drive the loader's fallback. The boot test drives
 * Options by key presses from the booted title and checks that Reset Data cleared both the data in
 * memory and the saved file.
 */
using System.IO;
using Xunit;

// Settings, progress and variables written and read back through GameDataManager.
public class SaveTests
{
	public SaveTests() { TestEnv.Fresh(); }

	[Fact]
	public void ProgressAndVarsSurviveSaveAndLoad()
	{
		GameDataManager.gameData = new GameData();
		GameDataManager.gameData.gameStats.EnemyDefeated("IceBoss");
		GameDataManager.gameData.UpdateItemDataEntry("ArmorUp", true);
		GameDataManager.gameVars = new GameVars();
		GameDataManager.gameVars.SetValue(GameVarsKey.BgmTrack, 2);
		GameDataManager.gameVars.SetRunEntry(new RunHistoryEntry { gameMode = GameMode.Standard, stageCount = 4 });

		GameDataManager.Save(false);
		GameDataManager.SaveGameVars();
		// Nulled so the asserts below can only see what Load and LoadGameVars read back, not the
		// objects built above.
		GameDataManager.gameData = null;
		GameDataManager.gameVars = null;
		GameDataManager.Load();
		GameDataManager.LoadGameVars();

		Assert.Equal(1, GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("IceBoss"));
		Assert.True(GameDataManager.gameData.CheckItemDataEntry("ArmorUp"));
		Assert.Equal(2, GameDataManager.gameVars.GetIntValue(GameVarsKey.BgmTrack));
		Assert.Equal(4, GameDataManager.gameVars.GetRunEntries()[(int)GameMode.Standard].stageCount);
	}

	[Fact]
	public void SettingsSavedAndReadBack_MissingFileGivesDefaults()
	{
		// No settings have been saved yet in this test, so the 0.5 volume is what loading gives
		// without a settings file.
		GameDataManager.LoadSettings();
		Assert.Equal(0.5f, GameDataManager.gameSettings.bgmVolume);

		GameDataManager.gameSettings.bgmVolume = 0.2f;
		GameDataManager.gameSettings.chaosLang = ChaosLang.German;
		GameDataManager.SaveSettings();
		GameDataManager.gameSettings = null;
		GameDataManager.LoadSettings();

		Assert.Equal(0.2f, GameDataManager.gameSettings.bgmVolume);
		Assert.Equal(ChaosLang.German, GameDataManager.gameSettings.chaosLang);
	}

	[Fact]
	public void Save_CorruptMainFileFallsBackToChaosBackup_ThenToNewData()
	{
		GameDataManager.gameData = new GameData();
		GameDataManager.gameData.gameStats.EnemyDefeated("FireBoss");
		GameDataManager.Save(false);
		GameDataManager.LoadChaosData(); // good main file: copied to the backup
		// Only the main file is spoiled here; the backup from the line above still holds the
		// FireBoss count.
		File.WriteAllText(TestEnv.SaveFolder + "GameData.gd", "not a save");

		GameDataManager.gameData = null;
		// The count of 1 can only come from GameDataChaos.gd, because the main file no longer
		// parses.
		GameDataManager.LoadChaosData();
		Assert.Equal(1, GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("FireBoss"));

		File.WriteAllText(TestEnv.SaveFolder + "GameData.gd", "not a save");
		File.WriteAllText(TestEnv.SaveFolder + "GameDataChaos.gd", "not a save either");
		// With both files unreadable, Load is expected to end with new, valid data whose counts
		// are all zero.
		GameDataManager.Load();
		Assert.True(GameDataManager.gameData.IsValid());
		Assert.Equal(0, GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("FireBoss"));
	}

	[Fact]
	public void GameData_ResetKeepsStartingUnlocks_UseCountsIncludeOverdrive_UnknownIdsStayLocked()
	{
		GameData data = new GameData();
		// A union, so an id on both starting lists is counted once.
		int starting = System.Linq.Enumerable.Count(System.Linq.Enumerable.Union(Globals.startingSkillIDList, Globals.startingOverdriveIDList));
		Assert.Equal(starting, data.GetUnlockedSkillCount());
		Assert.Equal(Globals.startingOverdriveIDList.Count, data.GetUnlockedSkillCount(true));

		// Checking unknown ids must not add entries: the unlocked count below stays at the
		// starting number.
		Assert.False(data.CheckSkillDataEntry("NoSuchSkill"));
		Assert.False(data.CheckItemDataEntry("NoSuchRelic"));
		Assert.Equal(starting, data.GetUnlockedSkillCount());

		data.UpdateSkillDataEntry("ShootFireball", ElementType.Fire, 2, true);
		data.UpdateSkillDataEntry("ShootFireball", ElementType.Fire, 1);
		data.UpdateSkillDataEntry("ShootFireball", ElementType.Fire, 0, true); // no use: ignored
		// Traced: 2 uses with overdrive, then 1 plain, then 0 ignored give 3 uses. Only the first
		// call counts as overdrive, so that count is 2, and Fire's usage adds up the same 3.
		Assert.Equal(3, data.skillDataDictionary["ShootFireball"].useCount);
		Assert.Equal(2, data.skillDataDictionary["ShootFireball"].overdriveCount);
		Assert.Equal(3, data.elementUsage[ElementType.Fire]);

		data.UpdateSkillDataEntry("UseFrostFan", ElementType.Water, 1);
		data.skillDataDictionary["UseFrostFan"].signatureUnlocked = true;
		// Reset zeroes use counts and empties element usage, but the starting unlocks and starting
		// overdrives remain.
		data.ResetData();
		Assert.Equal(0, data.skillDataDictionary["ShootFireball"].useCount);
		Assert.Empty(data.elementUsage);
		Assert.Equal(starting, data.GetUnlockedSkillCount());
		Assert.Equal(Globals.startingOverdriveIDList.Count, data.GetUnlockedSkillCount(true));
	}

	[Fact]
	public void GameVars_RunHistoryHandedOutAsCopy()
	{
		GameVars vars = new GameVars();
		vars.SetRunEntry(new RunHistoryEntry { gameMode = GameMode.Endless, loopCount = 2 });
		RunHistoryEntry[] runs = vars.GetRunEntries();
		// Run entries are indexed by game mode. Clearing a slot in the returned array must not
		// reach the stored entry.
		runs[(int)GameMode.Endless] = null;
		Assert.Equal(2, vars.GetRunEntries()[(int)GameMode.Endless].loopCount);
	}
}

// Settings and saves in the booted game (run with the boot tests): the boot keeps the save's backup, and
// Options -> Reset Data clears the progress and goes on to the title screen.
public class BootSaveTests
{
	[Fact]
	public void Boot_WritesBackup_ResetDataFromOptionsClearsProgress()
	{
		TitleScreen title = Booted.Title();
		// The boot's load is the main one: it checks the save against its backup and writes it.
		Assert.True(File.Exists(TestEnv.SaveFolder + "GameDataChaos.gd"), "no backup written at boot");

		GameDataManager.gameData.gameStats.EnemyDefeated("IceBoss");
		Booted.OpenMenuAt(3);
		Booted.Press(UnityEngine.KeyCode.Return);
		for (int i = 0; i < 3; i++) Booted.Press(UnityEngine.KeyCode.W, 3); // up past Back and Defaults to Reset Data
		Booted.Press(UnityEngine.KeyCode.Return, 3);
		for (int i = 0; i < 3; i++) // three prompts in a row, each answered yes
		{
			Booted.Press(UnityEngine.KeyCode.S, 3);
			Booted.Press(UnityEngine.KeyCode.Return, 3);
		}
		Assert.True(Booted.RunUntilScene("InitialLoad"), "InitialLoad never loaded");
		// Reset Data goes back through InitialLoad to a new TitleScreen object, so the old one is
		// passed to wait for a different instance.
		Assert.True(Booted.RunUntilNewTitle(title), "title never shown again");
		Assert.False(GameController.resetGameDataQueued);
		Assert.Equal(0, GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("IceBoss"));
		GameDataManager.Load();
		Assert.Equal(0, GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("IceBoss"));
	}
}
