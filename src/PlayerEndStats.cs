/*
 * Counts five player statistics in two dictionaries: a current set that every ResetStats call
 * zeroes, and a total set. ModifyValue adds the same amount to both. Totals therefore keep
 * accumulating until ResetStats is called with resetTotals true, as the constructor does.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerEndStats
{
	private Dictionary<Stat, int> endStats;
	private Dictionary<Stat, int> totalEndStats;

	public enum Stat
	{
		Basic,
		Spell,
		Taken,
		Enemies,
		Spent
	}

	public PlayerEndStats()
	{
		ResetStats(true);
	}

	public void ResetStats(bool resetTotals = false)
	{
		if (endStats == null)
		{
			endStats = new Dictionary<Stat, int>();
		}

		// Every key is written back after Clear, so ModifyValue and GetStatValue always find each
		// Stat key.
		endStats.Clear();
		endStats[Stat.Basic] = 0;
		endStats[Stat.Spell] = 0;
		endStats[Stat.Taken] = 0;
		endStats[Stat.Enemies] = 0;
		endStats[Stat.Spent] = 0;

		if (!resetTotals)
		{
			return;
		}

		if (totalEndStats == null)
		{
			totalEndStats = new Dictionary<Stat, int>();
		}

		totalEndStats.Clear();
		totalEndStats[Stat.Basic] = 0;
		totalEndStats[Stat.Spell] = 0;
		totalEndStats[Stat.Taken] = 0;
		totalEndStats[Stat.Enemies] = 0;
		totalEndStats[Stat.Spent] = 0;
	}

	public void ModifyValue(Stat stat, int value = 1)
	{
		endStats[stat] += value;
		totalEndStats[stat] += value;
	}

	public int GetStatValue(Stat stat, bool total = false)
	{
		return total ? totalEndStats[stat] : endStats[stat];
	}
}
