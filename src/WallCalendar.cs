/*
 * Shows the stored death count plus one on a UI text, or a star above 99. If reading the stat or
 * setting the text throws, it shows "1".
 */
using UnityEngine;
using UnityEngine.UI;

public class WallCalendar : Destructible
{
	private Text deathCounter;

	public override void Awake()
	{
		base.Awake();
		deathCounter = this.transform.Find("Canvas/Counter").GetComponent<Text>();
	}

	public override void Start()
	{
		base.Start();
		SetDeathCounter();
	}
	private void SetDeathCounter()
	{
		try
		{
			string str = "1";
			int intStat = GameDataManager.gameData.GetIntStat(GameData.Stat.Death);
			int? deathCount = intStat;
			int increment = 1;
			// Example: 4 recorded deaths shows 5, and 99 deaths gives 100, which exceeds 99 and
			// shows the star.
			int? shownCount = deathCount.HasValue ? new int?(deathCount.GetValueOrDefault() + increment) : new int?();
			intStat = shownCount.Value;
			int maxShownCount = 99;
			if (intStat > maxShownCount)
				str = "★";
			else
				str = shownCount.ToString();

			deathCounter.text = str;
		}
		catch
		{
			deathCounter.text = "1";
		}
	}
}
