/*
 * Loads skill stats from JSON assets into StatData objects and lets callers look them up or push
 * modifiers onto whole categories. LoadData builds a dictionary under data[statID][category] and
 * rewrites each skill's target list for the free-for-all and enemy variants. It also records each
 * skill in globalSkillData by ID, and GetStatData falls back to that table when a category lacks
 * the skill. ModifyAllStatData walks a snapshot of one category and adds or removes mods,
 * optionally filtered by a ModApplyConditional.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public static class StatManager
{
	/// <summary>
	/// Filter used by ModifyAllStatData: returning false skips that StatData, and a null filter
	/// applies the change to all of them.
	/// </summary>
	public delegate bool ModApplyConditional(StatData givenStatData);

	private static readonly string statFieldStr = "Skills";
	private static readonly string playerSkillAssetPath = "Assets/Data/Player/Skills.json";
	private static readonly string playerBaseCategory = "Player";

	private static readonly string enemySkillAssetPath = "Assets/Data/Enemy/Skills.json";
	public static readonly string enemyBaseCategory = "Enemy";

	/// <summary>
	/// Keyed by skill ID alone, so a later load with the same ID replaces the earlier entry here,
	/// while each category keeps its own.
	/// </summary>
	public static Dictionary<string, StatData> globalSkillData = new Dictionary<string, StatData>();
	/// <summary>
	/// Nested by statID, then by category plus modifier (for example "Enemy" + "FFA" gives
	/// "EnemyFFA"), then by skill ID.
	/// </summary>
	public static Dictionary<string, Dictionary<string, Dictionary<string, StatData>>> data = new Dictionary<string, Dictionary<string, Dictionary<string, StatData>>>();

	/// <summary>
	/// Scratch fields reused by ModifyAllStatData and cleared at the end of each call.
	/// </summary>
	private static List<StatData> modifiedStatDataList;
	private static StatData modifiedStatData;

	public static void LoadPlayerSkills(string categoryModifier = "")
	{
		LoadData( playerSkillAssetPath, statFieldStr, playerBaseCategory, categoryModifier );
	}

	public static void LoadEnemySkills(string categoryModifier = "")
	{
		LoadData( enemySkillAssetPath, statFieldStr, enemyBaseCategory, categoryModifier );
	}

	public static void LoadData(string assetPath, string statID, string category, string categoryModifier = "")
	{
		// Reloading a category replaces its dictionary outright, so StatData objects and mods from
		// the previous load of that category are no longer reachable through it.
		string appendedCategory = category + categoryModifier;
		if( !data.ContainsKey( statID ) )
		{
			data[statID] = new Dictionary< string, Dictionary<string, StatData> >();
		}
		data[statID][appendedCategory] = new Dictionary<string, StatData>();
		Dictionary<string, StatData> dict = data[statID][appendedCategory];
		
		SkillStatContainer ssc = JsonUtility.FromJson<SkillStatContainer>(ChaosBundle.Get<TextAsset>(assetPath).text);
		int size = ssc.skillStats.Length;
		StatData stats;
		List<string> targets;
		// Only the base category is compared, so every enemy variant takes the branch below.
		bool isEnemyCategory = (category == "Enemy");

		for( int i = 0; i < size; i++ )
		{
			ssc.skillStats[i].Initialize();
			stats = new StatData( ssc.skillStats[i], appendedCategory );
			targets = stats.GetValue<List<string>>( "targetNames" );

			//If each skill targets AllyHitBox FFA ALSO targets EnemyHitBox
			if( targets.Contains( Globals.allyHBStr ) ||
				targets.Contains( Globals.enemyHBStr ) )
			{
				// A target list naming an ally or enemy hit box also gets the FFA hit box.
				targets.Add( Globals.ffaHBStr );
			}

			//Same with the friendly components
			if( targets.Contains( Globals.allyFCStr ) ||
				targets.Contains( Globals.enemyFCStr ) )
			{
				targets.Add( Globals.ffaFCStr );
			}

			if( isEnemyCategory )
			{
                //The "Only" enemy category replaces references to base Ally hit and friendly with base Enemy references
                if ( Equals( categoryModifier, "Only" ) )
                {
                    // List.Remove drops only the first matching entry before the enemy entry is
                    // added, and the FFA entries added above stay in place.
                    if( targets.Contains( Globals.allyHBStr ) )
                    {
                        targets.Remove( Globals.allyHBStr );
                        targets.Add( Globals.enemyHBStr );
                    }
                    if( targets.Contains( Globals.allyFCStr ) )
                    {
                        targets.Remove( Globals.allyFCStr );
                        targets.Add( Globals.enemyFCStr );
                    }
                }
                //The "FFA" enemy category has skills target base allies + base enemies
                else if ( Equals( categoryModifier, "FFA" ) )
                {
                    // If the list already named the enemy side, it now holds that entry twice.
                    if( targets.Contains( Globals.allyHBStr ) )
                    {
                        targets.Add( Globals.enemyHBStr );
                    }

                    if( targets.Contains( Globals.allyFCStr ) )
                    {
                        targets.Add( Globals.enemyFCStr );
                    }
                }
                //The "AsAlly" enemy category has skills NOT target ffa hitbox or friendly component.
                //This allows us to reference FFA skills as if allies when they are set to allied
                else if ( Equals( categoryModifier, "AsAlly" ) )
                {
                    // These removals undo the FFA entries added earlier in this same loop pass.
                    targets.Remove( Globals.ffaHBStr );
                    targets.Remove( Globals.ffaFCStr );
                }
                // Level 1 maps to index 0, the same entry that players read at level 0.
                stats.currentLevel = 1;
            }

			// The same StatData object goes into both the category table and the global table.
			dict[stats.GetValue<string>("ID")] = stats;
			globalSkillData[stats.GetValue<string>("ID")] = stats;
		}
	}

	public static StatData GetSkillData(string category, string skillID)
	{
		return GetStatData( "Skills", category, skillID );
	}

	/// <summary>
	/// Returns null when the statID or category was never loaded. A skill missing from a loaded
	/// category falls back to the global table by ID, which may hold a StatData from another
	/// category.
	/// </summary>
	public static StatData GetStatData(string statID, string category, string skillID)
	{
		if( !data.ContainsKey( statID ) ||
			!data[ statID ].ContainsKey( category ) )
		{
			return null;
		}

		if( !data[ statID ][ category ].ContainsKey( skillID ) )
		{
			return (globalSkillData.ContainsKey( skillID )) ? globalSkillData[ skillID ]
															: null;
		}

		return data[ statID ][ category ][ skillID ];
	}

	public static List<StatData> GetAllStatData(string statID, string fullCategoryStr)
	{
		// Indexes directly, so an unloaded statID or category throws KeyNotFoundException. ToList
		// returns a new list, so the Clear in ModifyAllStatData does not touch the stored
		// dictionary.
		return data[ statID ][ fullCategoryStr ].Values.ToList();
	}

	/// <summary>
	/// Always looks in "Skills"; the statFieldStr parameter hides the static field of the same name
	/// and names the stat field to change, such as "damage".
	/// </summary>
	public static void ModifyAllStatData(NumVarStatMod givenMod, string givenCategory, string statFieldStr, ModApplyConditional GivenConditional = null, bool addMod = true)
	{
		modifiedStatDataList = GetAllStatData("Skills", givenCategory);
		
		if( addMod )
		{
			// Iterates from the end; the filter runs once per StatData before the mod is added or,
			// when addMod is false, removed by its ID.
			for(int i = ( modifiedStatDataList.Count - 1 ); i > -1; i--)
			{
				modifiedStatData = modifiedStatDataList[i];
				if( ( GivenConditional == null ) ||
					GivenConditional( modifiedStatData ) )
				{
					modifiedStatData.AddMod(statFieldStr, givenMod);
				}
			}
		}
		else
		{
			for(int i = ( modifiedStatDataList.Count - 1 ); i > -1; i--)
			{
				modifiedStatData = modifiedStatDataList[i];
				if( ( GivenConditional == null ) ||
					GivenConditional( modifiedStatData ) )
				{
					modifiedStatData.RemoveMod(statFieldStr, givenMod.ID);
				}
			}
		}

		modifiedStatDataList.Clear();
		modifiedStatData = null;
	}

	/// <summary>
	/// Each key of givenDict is a field name, and its value is the mod added to or removed from
	/// that field of every matching StatData.
	/// </summary>
	public static void ModifyAllStatData(Dictionary<string, NumVarStatMod> givenDict, string givenCategory, ModApplyConditional GivenConditional = null, bool addMod = true)
	{
		if( givenDict == null )
		{
			return;
		}

		modifiedStatDataList = GetAllStatData("Skills", givenCategory);
		
		if( addMod )
		{
			for(int i = ( modifiedStatDataList.Count - 1 ); i > -1; i--)
			{
				modifiedStatData = modifiedStatDataList[i];
				if( ( GivenConditional == null ) ||
					GivenConditional( modifiedStatData ) )
				{
					foreach( KeyValuePair<string, NumVarStatMod> element in givenDict )
					{
						modifiedStatData.AddMod( element.Key,
												 element.Value );
					}
				}
			}
		}
		else
		{
			for(int i = ( modifiedStatDataList.Count - 1 ); i > -1; i--)
			{
				modifiedStatData = modifiedStatDataList[i];
				if( ( GivenConditional == null ) ||
					GivenConditional( modifiedStatData ) )
				{
					foreach( KeyValuePair<string, NumVarStatMod> element in givenDict )
					{
						modifiedStatData.RemoveMod( element.Key, element.Value.ID );
					}
				}
			}
		}

		modifiedStatDataList.Clear();
		modifiedStatData = null;
	}
}
