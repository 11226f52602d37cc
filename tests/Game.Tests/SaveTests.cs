using System.IO;
using Xunit;

// Jobs 2 and 4: settings, progress and variables written and read back through GameDataManager.
public class SaveTests
{
	public SaveTests() { TestEnv.Fresh(); }

	[Fact]
	public void Job4_ProgressAndVarsSurviveSaveAndLoad()
	{
		GameDataManager.gameData = new GameData();
		GameDataManager.gameData.gameStats.EnemyDefeated("IceBoss");
		GameDataManager.gameData.UpdateItemDataEntry("ArmorUp", true);
		GameDataManager.gameVars = new GameVars();
		GameDataManager.gameVars.SetValue(GameVarsKey.BgmTrack, 2);
		GameDataManager.gameVars.SetRunEntry(new RunHistoryEntry { gameMode = GameMode.Standard, stageCount = 4 });

		GameDataManager.Save(false);
		GameDataManager.SaveGameVars();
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
	public void Job2_SettingsSavedAndReadBack_MissingFileGivesDefaults()
	{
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
		File.WriteAllText(TestEnv.SaveFolder + "GameData.gd", "not a save");

		GameDataManager.gameData = null;
		GameDataManager.LoadChaosData();
		Assert.Equal(1, GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("FireBoss"));

		File.WriteAllText(TestEnv.SaveFolder + "GameData.gd", "not a save");
		File.WriteAllText(TestEnv.SaveFolder + "GameDataChaos.gd", "not a save either");
		GameDataManager.Load();
		Assert.True(GameDataManager.gameData.IsValid());
		Assert.Equal(0, GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("FireBoss"));
	}
}
