using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One named row of LootTable.json: how much of each kind of loot a drop of that name gives.
/// Every amount is a range; each read of an Amount property rolls a new value between its min and
/// max, both included. A max left out of the data (0) is raised to the min by SetMaxValues, so a
/// row that only gives a min always drops exactly that many.
/// </summary>
[Serializable]
public class DropTableEntry
{
    public string name;

    public int goldMin, goldMax;
    public int platMin, platMax;
    public int healthMin, healthMax;
    public int soulMin, soulMax;
    public int skillMin, skillMax;
    public int itemMin, itemMax;

    // Chance (0 to 1) that a skill drop looks for a locked skill first, and that the batch tries
    // for the signature variant.
    public float lockedSkillDropRate;
    public float signatureSkillDropRate;

    // A fixed skill or item to drop instead of a random one; empty means random.
    public string skillID = string.Empty;
    public string itemID = string.Empty;

    // Names of ElementType values that skill drops are limited to; empty means any element.
    public string[] skillElements;

    private HashSet<ElementType> skillElementSet;

    public int GoldAmount { get { return Roll(goldMin, goldMax); } }
    public int PlatAmount { get { return Roll(platMin, platMax); } }
    public int HealthAmount { get { return Roll(healthMin, healthMax); } }
    public int SoulAmount { get { return Roll(soulMin, soulMax); } }
    public int SkillAmount { get { return Roll(skillMin, skillMax); } }
    public int ItemAmount { get { return Roll(itemMin, itemMax); } }

    public string SkillID { get { return skillID ?? string.Empty; } }
    public string ItemID { get { return itemID ?? string.Empty; } }

    /// <summary>
    /// Null when no element is named, which lets skills of every element drop.
    /// </summary>
    public HashSet<ElementType> SkillElementSet { get { return skillElementSet; } }

    /// <summary>
    /// Called once after the row is read from the data: raises each max to at least its min and
    /// builds the element set from the element names.
    /// </summary>
    public void SetMaxValues()
    {
        goldMax = Mathf.Max(goldMin, goldMax);
        platMax = Mathf.Max(platMin, platMax);
        healthMax = Mathf.Max(healthMin, healthMax);
        soulMax = Mathf.Max(soulMin, soulMax);
        skillMax = Mathf.Max(skillMin, skillMax);
        itemMax = Mathf.Max(itemMin, itemMax);

        skillElementSet = null;
        if (skillElements != null && skillElements.Length > 0)
        {
            skillElementSet = new HashSet<ElementType>();
            foreach (string elementName in skillElements)
            {
                ElementType element;
                if (Enum.TryParse(elementName, true, out element))
                {
                    skillElementSet.Add(element);
                }
            }
        }
    }

    private static int Roll(int min, int max)
    {
        // Random.Range's int form leaves out its max, hence the + 1.
        return max <= min ? min : UnityEngine.Random.Range(min, max + 1);
    }
}
