/*
 * Holds one skill's stats as per-level lists keyed by field name and layers runtime modifiers over
 * them. The constructor copies every SkillStats array into statDict. GetValue then picks the entry
 * for a level and passes it through ApplyVarStatMod, which runs the numeric or bool modifier stack
 * kept for that field name. AddMod, RemoveMod and ModifyMod fill or empty those stacks, creating a
 * stack the first time a field is touched. Level numbers are 1-based with 0 treated like 1, so
 * both read index 0 of each list.
 */
using System;
using Chaos.DictionaryExtensions;
using UnityEngine;
using System.Collections.Generic;

public class StatData
{
	/// <summary>
	/// Public static key strings for statDict; every key added in LoadStatDict except "goldCost"
	/// has one here.
	/// </summary>
	public static string idStr = "ID";
	public static string eleStr = "elementType";
	public static string subEleStr = "subElementType";
	public static string showNumStr = "showDamageNumber";
	public static string showEffStr = "showDamageEffect";
	public static string shakeCamStr = "shakeCamera";
	public static string targetStr = "targetNames";
	public static string sameTrgStr = "sameTargetImmunityTime";
	public static string sameAtkStr = "sameAttackImmunityTime";
	public static string canStunStr = "canHitStun";
	public static string stunDurStr = "hitStunDurationModifier";
	public static string kbMultiStr = "knockbackMultiplier";
	public static string kbOverStr = "knockbackOverwrite";
	public static string damageStr = "damage";
	public static string cdStr = "cooldown";
	public static string durStr = "duration";
	public static string hitCountStr = "hitCount";
	public static string intervalStr = "damageInterval";
	public static string spawnStr = "spawnCount";
	public static string healthStr = "baseHealth";
	public static string critChStr = "criticalHitChance";
	public static string critDmgStr = "criticalDamageModifier";
	public static string isStatStr = "isStatusEffect";
	public static string rootChStr = "rootChance";
	public static string rootDurStr = "rootDuration";
	public static string chaosChStr = "chaosChance";
	public static string chaosLvStr = "chaosLevel";
	public static string burnChStr = "burnChance";
	public static string burnLvStr = "burnLevel";
	public static string slowChStr = "slowChance";
	public static string slowLvStr = "slowLevel";
	public static string psnChStr = "poisonChance";
	public static string psnLvStr = "poisonLevel";
	public static string shockChStr = "shockChance";
	public static string shockLvStr = "shockLevel";
	public static string frzChStr = "freezeChance";
	public static string frzDurStr = "freezeDuration";
    public static string odDmgStr = "overdriveDamageMultiplier";
    public static string odProgStr = "overdriveProgressMultiplier";
    public static string odSingleStr = "overdriveSingleIncrease";

	public string category;
	public int currentLevel;
	/// <summary>
	/// Maps each field name to its per-level List of string, bool, float or int, or to a single
	/// value once SetValue has replaced the entry.
	/// </summary>
	public Dictionary<string, object> statDict = new Dictionary<string, object>();
	/// <summary>
	/// Modifier stacks per field, created lazily by AddMod or EnsureVarStatEntry; a field with no
	/// stack reads its raw value.
	/// </summary>
	public Dictionary<string, SyncedNumVarStat> numVarStatDict;
	public Dictionary<string, BoolVarStat> boolVarStatDict;

	/// <summary>
	/// Level starts at 0, which GetValue reads from index 0 just as it does level 1.
	/// </summary>
	public StatData(SkillStats givenSS, string givenCategory)
	{
		numVarStatDict = new Dictionary<string, SyncedNumVarStat>();
		boolVarStatDict = new Dictionary<string, BoolVarStat>();
		category = givenCategory;
		currentLevel = 0;
		LoadStatDict( givenSS );
	}

	/// <summary>
	/// Returns true when the numeric stack has an override mod; otherwise it falls back to the bool
	/// stack's answer, and returns false when neither stack exists.
	/// </summary>
	public bool HasOverrideMod(string fieldName)
	{
		if( numVarStatDict.ContainsKey( fieldName ) && numVarStatDict[ fieldName ].HasOverrideMod )
		{
			return true;
		}

		if( boolVarStatDict.ContainsKey( fieldName ) )
		{
			return boolVarStatDict[ fieldName ].HasOverrideMod;
		}

		return false;
	}

	/// <summary>
	/// Creates empty numeric and bool stacks for the field without disturbing existing ones, so
	/// later lookups find an entry in both.
	/// </summary>
	public void EnsureVarStatEntry(string fieldName)
	{
		if( !numVarStatDict.ContainsKey( fieldName ) )
		{
			numVarStatDict[ fieldName ] = new SyncedNumVarStat();
		}

		if( !boolVarStatDict.ContainsKey( fieldName ) )
		{
			boolVarStatDict[ fieldName ] = new BoolVarStat();
		}
	}

	/// <summary>
	/// The numeric and bool AddMod overloads each touch only their own dictionary, while RemoveMod
	/// below removes the ID from both.
	/// </summary>
	public void AddMod(string fieldName, NumVarStatMod newMod)
	{
		if( !numVarStatDict.ContainsKey( fieldName ) )
		{
			numVarStatDict[ fieldName ] = new SyncedNumVarStat();
		}

		numVarStatDict[ fieldName ].AddMod( newMod );
	}

	public void AddMod(string fieldName, BoolVarStatMod newMod)
	{
		if( !boolVarStatDict.ContainsKey( fieldName ) )
		{
			boolVarStatDict[ fieldName ] = new BoolVarStat();
		}

		boolVarStatDict[ fieldName ].AddMod( newMod );
	}

	public void RemoveMod(string fieldName, string modID)
	{
		if( numVarStatDict.ContainsKey( fieldName ) )
		{
			numVarStatDict[ fieldName ].RemoveMod( modID );
		}

		if( boolVarStatDict.ContainsKey( fieldName ) )
		{
			boolVarStatDict[ fieldName ].RemoveMod( modID );
		}
	}

	/// <summary>
	/// Lets a caller toggle a mod with one bool: true adds it, false removes it from the field by
	/// its ID.
	/// </summary>
	public void ModifyMod(string givenField, NumVarStatMod givenMod, bool givenStatus)
	{
		if( givenStatus )
		{
			AddMod( givenField, givenMod );
		}
		else
		{
			RemoveMod( givenField, givenMod.ID );
		}
	}

	public void ModifyMod(string givenField, BoolVarStatMod givenMod, bool givenStatus)
	{
		if( givenStatus )
		{
			AddMod( givenField, givenMod );
		}
		else
		{
			RemoveMod( givenField, givenMod.ID );
		}
	}

	/// <summary>
	/// A negative level means use currentLevel. Example: level 3 reads index 2, while levels 1 and
	/// 0 both read index 0.
	/// </summary>
	public T GetValue<T>( string fieldName, int level = -1 )
	{
		if( level < 0 )
		{
			// A negative currentLevel is reset to 0 and logged instead of being used as an index.
			if( currentLevel < 0 )
			{
				currentLevel = 0;
				Debug.Log( "Stat data current level is negative!! Resetting to zero. Fix plz!" );
			}
			level = currentLevel;
		}
		if( level > 0 )
		{
			level--;
		}

		T val;
		// First reads the field as a List<T> and takes the level's entry; if that throws
		// InvalidCastException, the stored value is read as T itself, which is how a caller gets a
		// whole list back by asking for the list type.
		try
		{
			List<T> valList = statDict.GetValue<List<T>>( fieldName );
			val = valList[level];
		}
		catch(InvalidCastException)
		{
			val = statDict.GetValue<T>( fieldName );
		}

		// Every read, whether a per-level entry or a whole value, goes through the modifier stack
		// before returning.
		return ApplyVarStatMod<T>( fieldName, val );
	}

	/// <summary>
	/// Only float, int and bool values are modified; any other type, such as a list, comes back
	/// unchanged. A field with no stack, or with an empty modifier list, also skips recalculation.
	/// </summary>
	public T ApplyVarStatMod<T>(string fieldName, T varStatVal)
	{
		if( varStatVal.GetType() == typeof(float) ||
			varStatVal.GetType() == typeof(int) )
		{
			if( !numVarStatDict.ContainsKey( fieldName ) ||
				numVarStatDict[ fieldName ].modifiers.Count == 0 )
			{
				return varStatVal;
			}
			// The raw value becomes the stack's base on each call, so the result follows whichever
			// level's entry was just read.
			numVarStatDict[ fieldName ].SetInitialBaseValue( (float) Convert.ChangeType( varStatVal, typeof(float) ) );
			numVarStatDict[ fieldName ].Recalculate();
			// Ints are rounded up after modifying, so a base damage of 10 that ends at 12.3
			// returns 13; floats return the computed value as is.
			return (T) Convert.ChangeType( varStatVal.GetType() == typeof(float) ? numVarStatDict[ fieldName ].CurrentValue : Mathf.CeilToInt( numVarStatDict[ fieldName ].CurrentValue ), typeof(T) );
		}

		if( varStatVal.GetType() == typeof(bool) )
		{
			if( !boolVarStatDict.ContainsKey( fieldName ) ||
				boolVarStatDict[ fieldName ].modifiers.Count == 0 )
			{
				return varStatVal;
			}
			boolVarStatDict[ fieldName ].SetInitialBaseValue( (bool) Convert.ChangeType( varStatVal, typeof(bool) ) );
			boolVarStatDict[ fieldName ].Recalculate();
			return (T) Convert.ChangeType( boolVarStatDict[ fieldName ].CurrentValue, typeof(T) );
		}

		return varStatVal;
	}

	/// <summary>
	/// These non-generic overloads recalculate whenever the field has a stack, even an empty one,
	/// and the int version returns a float without rounding.
	/// </summary>
	public float ApplyVarStatMod(string fieldName, int varStatVal)
	{
		return ApplyVarStatMod( fieldName, (float) varStatVal );
	}

	public float ApplyVarStatMod(string fieldName, float varStatVal)
	{
		if( !numVarStatDict.ContainsKey( fieldName ) )
		{
			return varStatVal;
		}
		numVarStatDict[ fieldName ].SetInitialBaseValue( varStatVal );
		numVarStatDict[ fieldName ].Recalculate();
		return numVarStatDict[ fieldName ].CurrentValue;
	}

	public bool ApplyVarStatMod(string fieldName, bool varStatVal)
	{
		if( !boolVarStatDict.ContainsKey( fieldName ) )
		{
			return varStatVal;
		}
		boolVarStatDict[ fieldName ].SetInitialBaseValue( varStatVal );
		boolVarStatDict[ fieldName ].Recalculate();
		return boolVarStatDict[ fieldName ].CurrentValue;
	}

	/// <summary>
	/// Uses the same level-to-index mapping as GetValue but does not reset a negative currentLevel.
	/// </summary>
	public void SetValue<T>( string fieldName, T newVal, int level = -1 )
	{
		if( level < 0 )
		{
			level = currentLevel;
		}
		if( level > 0 )
		{
			level--;
		}

		try
		{
			List<T> valList = statDict.GetValue<List<T>>( fieldName );
			valList[level] = newVal;
		}
		catch(InvalidCastException)
		{
			// When the field cannot be read as a List<T>, the entire dictionary entry is
			// overwritten with newVal.
			statDict[fieldName] = newVal;
		}
	}

	/// <summary>
	/// Clears statDict, then copies each SkillStats array into a new typed List. The list type
	/// chosen here fixes the T that GetValue and SetValue must use for each key: for example,
	/// damage is List&lt;int&gt; and cooldown is List&lt;float&gt;.
	/// </summary>
	private void LoadStatDict(SkillStats givenSS)
	{
		statDict.Clear();
		statDict.Add( idStr, new List<string>(givenSS.ID) );
		statDict.Add( eleStr, new List<string>(givenSS.elementType) );
		statDict.Add( subEleStr, new List<string>(givenSS.subElementType) );
		statDict.Add( showNumStr, new List<bool>(givenSS.showDamageNumber) );
		statDict.Add( showEffStr, new List<bool>(givenSS.showDamageEffect) );
		statDict.Add( shakeCamStr, new List<bool>(givenSS.shakeCamera) );
		statDict.Add( targetStr, new List<string>(givenSS.targetNames) );
		statDict.Add( sameTrgStr, new List<float>(givenSS.sameTargetImmunityTime) );
		statDict.Add( sameAtkStr, new List<float>(givenSS.sameAttackImmunityTime) );
		statDict.Add( canStunStr, new List<bool>(givenSS.canHitStun) );
		statDict.Add( stunDurStr, new List<float>(givenSS.hitStunDurationModifier) );
		statDict.Add( kbMultiStr, new List<float>(givenSS.knockbackMultiplier) );
		statDict.Add( kbOverStr, new List<bool>(givenSS.knockbackOverwrite) );
		statDict.Add( damageStr, new List<int>(givenSS.damage) );
		statDict.Add( cdStr, new List<float>(givenSS.cooldown) );
		statDict.Add( durStr, new List<float>(givenSS.duration) );
		statDict.Add( hitCountStr, new List<int>(givenSS.hitCount) );
		statDict.Add( intervalStr, new List<float>(givenSS.damageInterval) );
		statDict.Add( spawnStr, new List<int>(givenSS.spawnCount) );
		statDict.Add( healthStr, new List<int>(givenSS.baseHealth) );
		statDict.Add( critChStr, new List<float>(givenSS.criticalHitChance) );
		statDict.Add( critDmgStr, new List<float>(givenSS.criticalDamageModifier) );
		statDict.Add( isStatStr, new List<bool>(givenSS.isStatusEffect) );
		statDict.Add( chaosChStr, new List<float>(givenSS.chaosChance) );
		statDict.Add( chaosLvStr, new List<int>(givenSS.chaosLevel) );
		statDict.Add( burnChStr, new List<float>(givenSS.burnChance) );
		statDict.Add( burnLvStr, new List<int>(givenSS.burnLevel) );
		statDict.Add( slowChStr, new List<float>(givenSS.slowChance) );
		statDict.Add( slowLvStr, new List<int>(givenSS.slowLevel) );
		statDict.Add( psnChStr, new List<float>(givenSS.poisonChance) );
		statDict.Add( psnLvStr, new List<int>(givenSS.poisonLevel) );
		statDict.Add( shockChStr, new List<float>(givenSS.shockChance) );
		statDict.Add( shockLvStr, new List<int>(givenSS.shockLevel) );
		statDict.Add( frzChStr, new List<float>(givenSS.freezeChance) );
		statDict.Add( frzDurStr, new List<float>(givenSS.freezeDuration) );
		statDict.Add( rootChStr, new List<float>(givenSS.rootChance) );
		statDict.Add( rootDurStr, new List<float>(givenSS.rootDuration) );
		statDict.Add( odDmgStr, new List<float>(givenSS.overdriveDamageMultiplier) );
		statDict.Add( odProgStr, new List<float>(givenSS.overdriveProgressMultiplier) );
        statDict.Add(odSingleStr, new List<bool>(givenSS.overdriveSingleIncrease));
		// goldCost is keyed by a literal, so callers must pass exactly the same string.
		statDict.Add( "goldCost", new List<int>(givenSS.goldCost) );
	}
}
