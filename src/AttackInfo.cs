/*
 * Bundles everything one hit needs to carry: the attacker and skill identity, element and display
 * flags, target names, immunity times, stun and knockback settings, damage and crit values,
 * status-effect chances and levels, and the od modifiers. Instances come from one of three paths:
 * the parameterless constructor fills neutral defaults, the copy constructor duplicates a given
 * info field by field, and GetInfo or GetInfoFromData read every data-driven field from a skill's
 * StatData at one level. The two static Set*Targets helpers rewrite a target-name list in place,
 * swapping each FC target string for its HB counterpart or back.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos;
using Chaos.VectorExtensions;

/// <summary>
/// Serializable lets Unity store and show these public fields on components that hold an
/// AttackInfo.
/// </summary>
[System.Serializable]
public class AttackInfo
{
    public Entity entity;
    public GameObject gameObject;
    public string skillCategory;
    public string skillID;
    public int skillLevel;
    public bool isUltimate;

    /// <summary>
    /// Built as skillCategory + skillID + skillLevel with no separator, e.g. category "A", ID "B",
    /// level 3 gives "AB3".
    /// </summary>
    public string attackInfoKey;

    public int atkObjID;
    public string attacker;
    public Vector2 attackerPosition;
    public Vector2 targetPosition;

    public ElementType elementType;
    public ElementType subElementType;
    public bool showDamageNumber;
    public bool showDamageEffect;
    public bool shakeCamera;

    public int targetObjID;
    /// <summary>
    /// SetHurtTargets and SetFloorTargets edit this list in place.
    /// </summary>
    public List<string> targetNames;
    public float time;
    public float sameTargetImmunityTime;
    public float sameAttackImmunityTime;

    public bool canHitStun;
    public float hitStunDurationModifier;
    public float knockbackMultiplier;

    // If true, knockback vector will overwrite existing velocity
    public bool knockbackOverwrite;
    public Vector2 knockbackVector;

    // The actual vector where the harm should show
    public Vector2 attackingVector;

    public int damage;
    public bool isCritical;
    public bool isDamageOverride;
    public float critHitChance;
    public float critDmgModifier;

    public bool isStatusEffect;
    public float rootChance;
    public float rootDuration;
    public float chaosChance;
    public int chaosLevel;
    public float burnChance;
    public int burnLevel;
    public float slowChance;
    public int slowLevel;
    public float poisonChance;
    public int poisonLevel;
    public float shockChance;
    public int shockLevel;
    public float freezeChance;
    public float freezeDuration;

    public float odDmgModifier;
    public float odProgMultiplier;
    public bool odSingleIncrease;

    /// <summary>
    /// Every GetInfoFromData call assigns a new object here, so an info returned by an earlier call
    /// is not changed by a later call.
    /// </summary>
    static AttackInfo generatedAtkInfo;	// A generic attack info that has properties copied to the script that calls it

    /// <summary>
    /// Chances, levels, damage, knockback and positions start at 0. Display flags and canHitStun
    /// start true. The hit-stun and od multipliers start at 1. targetNames gets a fresh empty list.
    /// </summary>
    public AttackInfo()
    {
        entity = null;
        gameObject = null;
        skillCategory = string.Empty;
        skillID = string.Empty;
        skillLevel = 0;
        isUltimate = false;

        attackInfoKey = string.Empty;

        atkObjID = 0;
        attacker = string.Empty;
        attackerPosition = Vector2.zero;
        targetPosition = Vector2.zero;

        elementType = ElementType.Neutral;
        subElementType = ElementType.Neutral;
        showDamageNumber = true;
        showDamageEffect = true;
        shakeCamera = true;

        // Starts at -1, unlike atkObjID, which starts at 0.
        targetObjID = -1;
        targetNames = new List<string>();
        time = 0;
        sameTargetImmunityTime = 0;
        sameAttackImmunityTime = 0;

        canHitStun = true;
        hitStunDurationModifier = 1;
        knockbackMultiplier = 0;
        knockbackOverwrite = false;
        knockbackVector = Vector2.zero;

        attackingVector = Vector2.zero;

        damage = 0;
        isCritical = false;
        isDamageOverride = false;
        critHitChance = 0;
        critDmgModifier = 0;

        isStatusEffect = false;
        rootChance = 0;
        // Durations default to 1 while their chances default to 0, so a chance raised later
        // already has a non-zero duration.
        rootDuration = 1;
        chaosChance = 0;
        chaosLevel = 0;
        burnChance = 0;
        burnLevel = 0;
        slowChance = 0;
        slowLevel = 0;
        poisonChance = 0;
        poisonLevel = 0;
        shockChance = 0;
        shockLevel = 0;
        freezeChance = 0;
        freezeDuration = 1;

        odDmgModifier = 1;
        odProgMultiplier = 1;
        odSingleIncrease = false;
    }

    /// <summary>
    /// Contructs a new AttackInfo from the imput. Used when a skill interacts
    /// When a skill's physical trigger interacts with an enemy
    /// </summary>
    /// <param name="givenAtkInfo">Attack info to copy, usually of a skill trigger</param>
    public AttackInfo(AttackInfo givenAtkInfo)
    {
        // A null source returns at once without calling the parameterless constructor. Every field
        // then keeps the C# default: null strings and list, false flags, zero numbers and the
        // enum's zero value, not the defaults set above.
        if (givenAtkInfo == null) return;

        entity = givenAtkInfo.entity;
        gameObject = givenAtkInfo.gameObject;
        skillCategory = givenAtkInfo.skillCategory;
        skillID = givenAtkInfo.skillID;
        skillLevel = givenAtkInfo.skillLevel;
        isUltimate = givenAtkInfo.isUltimate;

        // The key is rebuilt from the copied parts rather than copied, so it matches the source
        // only if the source key was built the same way.
        attackInfoKey = skillCategory + skillID + skillLevel;

        atkObjID = givenAtkInfo.atkObjID;
        attacker = givenAtkInfo.attacker;
        attackerPosition = givenAtkInfo.attackerPosition;
        targetPosition = givenAtkInfo.targetPosition;

        elementType = givenAtkInfo.elementType;
        subElementType = givenAtkInfo.subElementType;
        showDamageNumber = givenAtkInfo.showDamageNumber;
        showDamageEffect = givenAtkInfo.showDamageEffect;
        shakeCamera = givenAtkInfo.shakeCamera;

        targetObjID = givenAtkInfo.targetObjID;
        // Only the list reference is copied, so both infos share one list. SetHurtTargets on one
        // changes the other too.
        targetNames = givenAtkInfo.targetNames;
        time = givenAtkInfo.time;
        sameTargetImmunityTime = givenAtkInfo.sameTargetImmunityTime;
        sameAttackImmunityTime = givenAtkInfo.sameAttackImmunityTime;

        canHitStun = givenAtkInfo.canHitStun;
        hitStunDurationModifier = givenAtkInfo.hitStunDurationModifier;
        knockbackMultiplier = givenAtkInfo.knockbackMultiplier;
        knockbackOverwrite = givenAtkInfo.knockbackOverwrite;
        knockbackVector = givenAtkInfo.knockbackVector;

        attackingVector = givenAtkInfo.attackingVector;

        damage = givenAtkInfo.damage;
        isCritical = givenAtkInfo.isCritical;
        isDamageOverride = givenAtkInfo.isDamageOverride;
        critHitChance = givenAtkInfo.critHitChance;
        critDmgModifier = givenAtkInfo.critDmgModifier;

        isStatusEffect = givenAtkInfo.isStatusEffect;
        rootChance = givenAtkInfo.rootChance;
        rootDuration = givenAtkInfo.rootDuration;
        chaosChance = givenAtkInfo.chaosChance;
        chaosLevel = givenAtkInfo.chaosLevel;
        burnChance = givenAtkInfo.burnChance;
        burnLevel = givenAtkInfo.burnLevel;
        slowChance = givenAtkInfo.slowChance;
        slowLevel = givenAtkInfo.slowLevel;
        poisonChance = givenAtkInfo.poisonChance;
        poisonLevel = givenAtkInfo.poisonLevel;
        shockChance = givenAtkInfo.shockChance;
        shockLevel = givenAtkInfo.shockLevel;
        freezeChance = givenAtkInfo.freezeChance;
        freezeDuration = givenAtkInfo.freezeDuration;

        odDmgModifier = givenAtkInfo.odDmgModifier;
        odProgMultiplier = givenAtkInfo.odProgMultiplier;
        odSingleIncrease = givenAtkInfo.odSingleIncrease;
    }

    /// <summary>
    /// Looks up the skill's StatData through StatManager by category and ID, then defers to
    /// GetInfoFromData. If the lookup yields null, the result is null.
    /// </summary>
    public static AttackInfo GetInfo(Entity givenEnt, string givenCat, string givenID, int givenLevel, bool givenUlt)
    {
        // Make an attack info from stat
        return GetInfoFromData(givenEnt, StatManager.GetSkillData(givenCat, givenID), givenLevel, givenUlt);
    }

    /// <summary>
    /// Reads each data-driven field at givenLevel. targetNames is copied into a new List, so
    /// in-place edits by SetHurtTargets or SetFloorTargets leave the list returned by GetValue
    /// untouched. A null list from GetValue makes the List constructor throw ArgumentNullException.
    /// </summary>
    public static AttackInfo GetInfoFromData(Entity givenEnt, StatData givenData, int givenLevel, bool givenUlt)
    {
        // Callers must check for null here, because no info is produced without data.
        if (givenData == null) return null;

        // Get the needed info and copy to the generic attack info
        generatedAtkInfo = new AttackInfo();

        generatedAtkInfo.entity = givenEnt;
        // With no entity, gameObject stays null instead of throwing.
        generatedAtkInfo.gameObject = givenEnt != null ? givenEnt.gameObject : null;
        // The ID comes from the data's "ID" value at this level, while the category is a plain
        // field on the data.
        generatedAtkInfo.skillID = givenData.GetValue<string>("ID", givenLevel);
        generatedAtkInfo.skillCategory = givenData.category;
        generatedAtkInfo.skillLevel = givenLevel;
        generatedAtkInfo.isUltimate = givenUlt;

        generatedAtkInfo.attackInfoKey = generatedAtkInfo.skillCategory + generatedAtkInfo.skillID + generatedAtkInfo.skillLevel;

        // Element strings pass through Globals.StrToElement into the enum.
        generatedAtkInfo.elementType = Globals.StrToElement(givenData.GetValue<string>(StatData.eleStr, givenLevel));
        generatedAtkInfo.subElementType = Globals.StrToElement(givenData.GetValue<string>(StatData.subEleStr, givenLevel));
        generatedAtkInfo.showDamageNumber = givenData.GetValue<bool>(StatData.showNumStr, givenLevel);
        generatedAtkInfo.showDamageEffect = givenData.GetValue<bool>(StatData.showEffStr, givenLevel);
        generatedAtkInfo.shakeCamera = givenData.GetValue<bool>(StatData.shakeCamStr, givenLevel);

        // Deep copy string list
        generatedAtkInfo.targetNames = new List<string>(givenData.GetValue<List<string>>(StatData.targetStr, givenLevel));

        generatedAtkInfo.sameTargetImmunityTime = givenData.GetValue<float>(StatData.sameTrgStr, givenLevel);
        generatedAtkInfo.sameAttackImmunityTime = givenData.GetValue<float>(StatData.sameAtkStr, givenLevel);

        generatedAtkInfo.canHitStun = givenData.GetValue<bool>(StatData.canStunStr, givenLevel);
        generatedAtkInfo.hitStunDurationModifier = givenData.GetValue<float>(StatData.stunDurStr, givenLevel);
        generatedAtkInfo.knockbackMultiplier = givenData.GetValue<float>(StatData.kbMultiStr, givenLevel);
        generatedAtkInfo.knockbackOverwrite = givenData.GetValue<bool>(StatData.kbOverStr, givenLevel);

        // Damage or critical effects that change damage operate differently
        generatedAtkInfo.damage = givenData.GetValue<int>(StatData.damageStr, givenLevel);
        // Only the damage key is checked for an override mod below. Crit chance and crit damage
        // never set isDamageOverride.
        generatedAtkInfo.critHitChance = givenData.GetValue<float>(StatData.critChStr, givenLevel);
        generatedAtkInfo.critDmgModifier = givenData.GetValue<float>(StatData.critDmgStr, givenLevel);

        // Assume damage or critical effects overrode the base damage
        if (givenData.HasOverrideMod(StatData.damageStr)) generatedAtkInfo.isDamageOverride = true;

        // The flag is only ever set to true, and the fresh object starts false, so data without an
        // override leaves it false.
        generatedAtkInfo.isStatusEffect = givenData.GetValue<bool>(StatData.isStatStr, givenLevel);
        generatedAtkInfo.chaosChance = givenData.GetValue<float>(StatData.chaosChStr, givenLevel);
        generatedAtkInfo.chaosLevel = givenData.GetValue<int>(StatData.chaosLvStr, givenLevel);
        generatedAtkInfo.burnChance = givenData.GetValue<float>(StatData.burnChStr, givenLevel);
        generatedAtkInfo.burnLevel = givenData.GetValue<int>(StatData.burnLvStr, givenLevel);
        generatedAtkInfo.slowChance = givenData.GetValue<float>(StatData.slowChStr, givenLevel);
        generatedAtkInfo.slowLevel = givenData.GetValue<int>(StatData.slowLvStr, givenLevel);
        generatedAtkInfo.poisonChance = givenData.GetValue<float>(StatData.psnChStr, givenLevel);
        generatedAtkInfo.poisonLevel = givenData.GetValue<int>(StatData.psnLvStr, givenLevel);
        generatedAtkInfo.shockChance = givenData.GetValue<float>(StatData.shockChStr, givenLevel);
        generatedAtkInfo.shockLevel = givenData.GetValue<int>(StatData.shockLvStr, givenLevel);
        generatedAtkInfo.freezeChance = givenData.GetValue<float>(StatData.frzChStr, givenLevel);
        generatedAtkInfo.freezeDuration = givenData.GetValue<float>(StatData.frzDurStr, givenLevel);
        generatedAtkInfo.rootChance = givenData.GetValue<float>(StatData.rootChStr, givenLevel);
        generatedAtkInfo.rootDuration = givenData.GetValue<float>(StatData.rootDurStr, givenLevel);

        generatedAtkInfo.odDmgModifier = givenData.GetValue<float>(StatData.odDmgStr, givenLevel);
        generatedAtkInfo.odProgMultiplier = givenData.GetValue<float>(StatData.odProgStr, givenLevel);
        generatedAtkInfo.odSingleIncrease = givenData.GetValue<bool>(StatData.odSingleStr, givenLevel);

        // Fields not read from data keep their constructor defaults: atkObjID, attacker, both
        // positions, targetObjID, time, knockbackVector, attackingVector and isCritical.
        return generatedAtkInfo;
    }

    /// <summary>
    /// For each of the enemy, ally and ffa groups, removes the FC string and appends the HB string.
    /// For example, ["x", enemyFC] becomes ["x", enemyHB]. The new entry goes to the end, so the
    /// order can change.
    /// </summary>
    public static void SetHurtTargets(List<string> givenList)
    {
        if (givenList == null) return;

        // List.Remove drops only the first match, so a duplicated FC entry leaves one copy behind.
        // An HB entry already present ends up listed twice.
        if (givenList.Contains(Globals.enemyFCStr)) { givenList.Remove(Globals.enemyFCStr); givenList.Add(Globals.enemyHBStr); }
        if (givenList.Contains(Globals.allyFCStr)) { givenList.Remove(Globals.allyFCStr); givenList.Add(Globals.allyHBStr); }
        if (givenList.Contains(Globals.ffaFCStr)) { givenList.Remove(Globals.ffaFCStr); givenList.Add(Globals.ffaHBStr); }
    }

    /// <summary>
    /// Inverse of SetHurtTargets: each HB string is replaced by its FC string, appended at the end.
    /// </summary>
    public static void SetFloorTargets(List<string> givenList)
    {
        if (givenList == null) return;

        if (givenList.Contains(Globals.enemyHBStr)) { givenList.Remove(Globals.enemyHBStr); givenList.Add(Globals.enemyFCStr); }
        if (givenList.Contains(Globals.allyHBStr)) { givenList.Remove(Globals.allyHBStr); givenList.Add(Globals.allyFCStr); }
        if (givenList.Contains(Globals.ffaHBStr)) { givenList.Remove(Globals.ffaHBStr); givenList.Add(Globals.ffaFCStr); }
    }
}
