/// <summary>
/// Adds 25 to the player's current shield each time overdrive stops being ready because it timed
/// out, and only inside a game scene. Activation subscribes that handler to the player's overdrive
/// event, and deactivation removes it. Unsubscribing first means the handler is attached at most
/// once.
/// </summary>
public class ShieldWithOverdriveTimeOut : Item {

	public static string staticID = "ShieldWithOverdriveTimeOut";
	private int shieldIncrease = 25;

	public ShieldWithOverdriveTimeOut()
	{
		ID = staticID;
		category = Category.Defense;
	}

	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus)
	{
		if(!SetParentAsPlayer()) { return; }
		parentPlayer.overdriveEventHandlers -= OnOverdriveEvent;
		if(givenStatus) { parentPlayer.overdriveEventHandlers += OnOverdriveEvent; }
	}

	private void OnOverdriveEvent(bool ready, bool timedOut = false)
	{
		if(!ready && timedOut && parentPlayer != null && Globals.InGameScene())
		{
			parentPlayer.health.CurrentShieldValue += shieldIncrease;
		}
	}
}
