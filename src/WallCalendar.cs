using UnityEngine;
using UnityEngine.UI;

public class WallCalendar : Destructible
{
	private Text deathCounter;

	public override void Awake()
	{
		base.Awake();
		deathCounter = ((Component)this.transform.Find("Canvas/Counter")).GetComponent<Text>();
	}

	public override void Start()
	{
		base.Start();
		SetDeathCounter();
	}
	/// <summary>
	/// Shows the current death count plus one, as a star once it passes 99, falling back to "1" if
	/// any step throws.
	/// </summary>
	private void SetDeathCounter()
	{
		try
		{
			string str = "1";
			int intStat = GameDataManager.gameData.GetIntStat(GameData.Stat.Death);
			int? nullable = intStat;
			int num1 = 1;
			// Death stat 4 shows "5". A stat of 99 shows "100", which is over 99 and so shows the
			// star.
			int? nullable1 = nullable.HasValue ? new int?(nullable.GetValueOrDefault() + num1) : new int?();
			intStat = nullable1.Value;
			int num2 = 99;
			if (intStat > num2)
				str = "★";
			else
				str = nullable1.ToString();

			deathCounter.text = str;
		}
		catch
		{
			deathCounter.text = "1";
		}
	}
}
