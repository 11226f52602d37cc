/*
 * Holds a skill's stats as serializable arrays indexed by skill level. Initialize brings every
 * array to exactly maxSkillLevel entries. It supplies defaults for absent arrays and carries
 * earlier levels forward into missing ones, so any level below maxSkillLevel can then be indexed.
 */
using System;

[System.Serializable]
public class SkillStats {
	
	/// <summary>
	/// Length every stat array gets in Initialize; changing it affects only arrays initialized
	/// afterwards.
	/// </summary>
	public static int maxSkillLevel=5;
	
	public string[] ID;
	public string[] elementType;
	public string[] subElementType;
	
	public bool[] showDamageNumber;
	public bool[] showDamageEffect;
	public bool[] shakeCamera;
	
	public string[] targetNames;
	
	public float[] sameTargetImmunityTime;
	public float[] sameAttackImmunityTime;
	
	public bool[] canHitStun;
	public float[] hitStunDurationModifier;

	public float[] knockbackMultiplier;
	public bool[] knockbackOverwrite;
	
	public int[] damage;

	public float[] cooldown;
	public float[] duration;
	
	public int[] hitCount;
	public float[] damageInterval;
	
	public int[] spawnCount;
	
	public int[] baseHealth;
	
	public float[] criticalHitChance;
	public float[] criticalDamageModifier;
	
	public bool[] isStatusEffect;
	
	public float[] rootChance;
	public float[] rootDuration;
	
	public float[] chaosChance;
	public int[] chaosLevel;
	
	public float[] burnChance;
	public int[] burnLevel;
	
	public float[] slowChance;
	public int[] slowLevel;
	
	public float[] poisonChance;
	public int[] poisonLevel;
	
	public float[] shockChance;
	public int[] shockLevel;
	
	public float[] freezeChance;
	public float[] freezeDuration;
	
	public float[] overdriveDamageMultiplier;
	public float[] overdriveProgressMultiplier;
	public bool[] overdriveSingleIncrease;
	
	public int[] goldCost;
	
	public void Initialize(){
		
		//these null checks are for the maximum skill level variable. if a skill lacks an array it can pull from one with more values
		
		InitField(ref ID,"NoID");
		InitField(ref elementType,"Neutral");
		// elementType is initialized first so that its level-0 value exists to serve as this
		// default.
		InitField(ref subElementType,elementType[0]);
		
		InitField(ref showDamageNumber,true);
		InitField(ref showDamageEffect,true);
		InitField(ref shakeCamera,true);
		
		// targetNames does not propagate, so levels beyond the given entries get an empty string
		// rather than the previous level's targets.
		InitField(ref targetNames,string.Empty,false);
		
		InitField(ref sameTargetImmunityTime,0f);
		InitField(ref sameAttackImmunityTime,0f);
		
		InitField(ref canHitStun,true);
		InitField(ref hitStunDurationModifier,1f);
		
		InitField(ref knockbackMultiplier,0f);
		InitField(ref knockbackOverwrite,false);
		
		InitField(ref damage,0);
		
		InitField(ref cooldown,0f);
		InitField(ref duration,0);
		
		InitField(ref hitCount,0);
		InitField(ref damageInterval,0);
		
		InitField(ref spawnCount,0);
		
		InitField(ref baseHealth,0);
		
		InitField(ref criticalHitChance,0.05f);
		InitField(ref criticalDamageModifier,1.5f);
		
		InitField(ref isStatusEffect,false);

		InitField(ref rootChance,0);
		InitField(ref rootDuration,2f);

		InitField(ref chaosChance,0);
		InitField(ref chaosLevel,1);
		
		InitField(ref burnChance,0);
		InitField(ref burnLevel,1);
		
		InitField(ref slowChance,0);
		InitField(ref slowLevel,1);
		
		InitField(ref poisonChance,0);
		InitField(ref poisonLevel,1);

		InitField(ref shockChance,0);
		InitField(ref shockLevel,1);

		InitField(ref freezeChance,0);
		InitField(ref freezeDuration,1.5f);

		InitField(ref overdriveDamageMultiplier,1);
		InitField(ref overdriveProgressMultiplier,1);
		InitField(ref overdriveSingleIncrease,false);
		InitField(ref goldCost,0);
		
		
	}
	
	/// <summary>
	/// Always replaces the array with a new one of maxSkillLevel entries, trimming longer input. A
	/// null array is filled with the default. Otherwise a missing or null entry copies the previous
	/// level when propagate is set, while level 0 and non-propagating fields take the default; e.g.
	/// damage {10, 20} becomes {10, 20, 20, 20, 20} with 5 levels.
	/// </summary>
	private void InitField<T>(ref T[] givenArray, T givenDefault, bool propagate=true){
		if(givenArray==null){
			givenArray=new T[maxSkillLevel];
			for(int i=0;i<maxSkillLevel;i+=1){
				givenArray[i]=givenDefault;
			}
		}else{
			T[] expandedArray=new T[maxSkillLevel];
			for(int i=0;i<maxSkillLevel;i+=1){
				expandedArray[i]=(i<givenArray.Length && givenArray[i]!=null)? givenArray[i]:((propagate && i>0)? expandedArray[i-1]:givenDefault);
			}
			givenArray=expandedArray;
		}
	}
	
}
