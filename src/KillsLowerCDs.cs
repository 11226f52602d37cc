/// <summary>
/// Item that, while enabled, lowers all its player's cooldown timers by 1.5 on each kill;
/// SetExtraMods stores or clears the cooldown manager, and kills do nothing while it is cleared.
/// </summary>
public class KillsLowerCDs : ModWithKills
{
	public KillsLowerCDs()
	{
		ID = staticID;
		category = Item.Category.Misc;
	}

	public override void SetExtraMods(bool givenStatus)
	{
		cdManager = (givenStatus ? parentPlayer.cooldownManager : null);
	}

	public override void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo)
	{
		if (cdManager != null)
		{
			cdManager.LowerAllCoolDownTimers(decreaseAmount, parentPlayer, true, false);
		}
	}

	public static string staticID = "KillsLowerCDs";

	private static float decreaseAmount = 1.5f;

	private CooldownManager cdManager;
}
