/*
 * Each run modifier's Activate and Deactivate change static game state directly. The test zeroes
 * those statics first, so the difficulty going 0 to 3 and back to 0, and the flags, are read from
 * a known start.
 */
using Xunit;

// Run modifiers and difficulty.
public class RunModTests
{
	public RunModTests() { TestEnv.Fresh(); }

	[Fact]
	public void HardModeRaisesDifficultyAndScaling()
	{
		GameController.startingDifficulty = 0;
		EnemyGlobalStatManager.useDiffScaling = false;
		RunMod hard = new HardRunMod();

		hard.Activate();
		Assert.Equal(3, GameController.startingDifficulty);
		Assert.True(EnemyGlobalStatManager.useDiffScaling);

		hard.Deactivate();
		Assert.Equal(0, GameController.startingDifficulty);
		Assert.True(EnemyGlobalStatManager.useDiffScaling); // switched on only, never off

		RunMod rush = new RushRunMod();
		rush.Activate();
		Assert.True(Level.isBossRushMode);
		Assert.True(Level.removeAllPits);
		rush.Deactivate();
		Assert.False(Level.isBossRushMode);
	}
}
