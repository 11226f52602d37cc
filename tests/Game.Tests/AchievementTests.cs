using Steamworks;
using UnityEngine;
using Xunit;

// Achievements set on Steam only once their requirement holds, and only once; the start-up
// sweep sets those the save already earns.
public class AchievementTests
{
	public AchievementTests() { TestEnv.Fresh(); }

	static bool Has(string key) { bool got; SteamUserStats.GetAchievement(key, out got); return got; }

	[Fact]
	public void AchievementSetOnlyWhenRequirementHolds()
	{
		SteamManager.SetInitialized(true);
		try
		{
			ChaosBundle.LoadBundle();
			GameController.activePlayers = new Player[0];
			GameDataManager.gameData = new GameData();
			GameDataManager.gameData.platinumWallet.balance = 999;
			MonoBehaviour host = new GameObject("Host").AddComponent<AchievementTestHost>();
			// The first init of the process (this class runs first): its sweep sets what the save already earns.
			AchievementManager.Initialize(host, true);
			EngineHost.RunFrames(2);
			Assert.True(Has("COLLECT_GEMS_999"));

			AchievementManager.UnlockAchievement(Achievement.DefeatFireBoss);
			Assert.False(Has("DEFEAT_FIREBOSS"));

			GameDataManager.gameData.gameStats.EnemyDefeated("FireBoss");
			AchievementManager.UnlockAchievement(Achievement.DefeatFireBoss);
			Assert.True(Has("DEFEAT_FIREBOSS"));

			// Requirement never met: only a forced unlock sets it.
			AchievementManager.UnlockAchievement(Achievement.HitSpellCombo);
			Assert.False(Has("ULTRA_COMBO"));
			AchievementManager.UnlockAchievement(Achievement.HitSpellCombo, true);
			Assert.True(Has("ULTRA_COMBO"));
		}
		finally { SteamManager.SetInitialized(false); }
	}
}

public class AchievementTestHost : MonoBehaviour { }
