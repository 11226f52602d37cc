using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


//The foundation of stats, stat types allow for arbitrary mods to be organically layered and have more than one mod affect a given stat type.
//Base is a kind of variable being modified (int, float, bool, etc.)

//Modifications to a Given StatType are done thorugh mods.
//Mods behave organically on a per mod type basis using some pretty cool, but straight forwards fundamental math
//Each mod type has a priority level, which dictate how different mod types are appliced relative to eachother. Each mod also has a priority within the same type -- mods with adjacent priorities will have teh same applied math operation signs, but not neccesarily the same level of effect
//e.g. Luck is an int, and has a few mod types. They are as follows:
//BEFORE STAGE: Item Bonus/Multiplier mods : These have a positive icnrease in luck and act like a part of your innate luck. Mods in this category can act like an addition to your innate luck stat, OR add a fraction of your innate luck to your total.
//DURING STAGE: Stage mods : These are modifications to luck that only happen over the course of a single stage.
//AFTER STAGE: Curse mods : These are mods that decrease the luckStat by some amount. This one is last, since some items may depend on your luck value itself, and having a more stable value to work off, even if it'll only last for a very short amount of time, can be useful.
//These give way to effects layering organically and modifications to flow bidirectionally, as long as generic order is kept.
//An example of this, is that Item Mods by priority of 0, 1 layering with one another is an addition of their own bonuses, ie a positive effect on luck -- again, going off of luck example. Priority of 2 would be take their innate values and multiply it back up to their original effect.
//Say we wanted to add another item to this feature. If that mod layers with mods of different luck adjustment priorities, but the same type (order is conserved), we can just account for this when our new item mod is added or subtracted (where order is kept).
//Say our new bonus is on the other side of the fence (multiplied effects), we can simply subtract from a new mod of greater then 2 priority. This sets the marker on where this new mod will layer relative to our previous mods.
//This allows for the mod types to be side-scrolled by whatever priority you want and organically conserve math operation ORDER, considerations, and a badge of other helpful things.


//PARENT CASE


//Making this def to mark switches to continue making math operations smoother between sets of unique type signs (+/-, when priority increases)
//the lower order should always be evaluated first (as modifiers layer and become percieved as different math operations side by side, x - 2 + 4 doesn't evaluate the same as --> x + 4 - 2, by in large stats are baseline readable as an abs value to other stats, HOWEVER, some stats like attractiveness are readable as percentages to one another)

[System.Serializable]
public class VarStat<T> : ISerializationCallbackReceiver
{
    //Stat mods overrides / innate considerations
    private VarStatMod<T> topPriorityOverride;

    //EVENTS
    //Events stats
    public delegate void StatChangedEventHandler();
    /// <summary>
    /// These handlers fire on every CurrentValue assignment, which includes each Recalculate.
    /// </summary>
    public StatChangedEventHandler statChangedEventHandlers;

    //STATS
    public T _currentValue;
    public T _baseValue;
    public T _modifiedValue;
    //OVERRIDES
    public int overrideModCount = 0;

    //MODS
    public List<VarStatMod<T>> modifiers;

    //--CONSTRUCTORS>
    //STANDARD CONSTRUCTOR
    public VarStat(T newBaseVal) { Initialize(newBaseVal, true); }

    //PROPERTIES>
    //CURRENT VALUE
    public virtual T CurrentValue { get { return _currentValue; } set { _currentValue = value; AnnounceStatChangedEvent(); } }
    //BASE VALUE
    public virtual T BaseValue { get { return _baseValue; } set { _baseValue = value; Recalculate(); } }
    //RE-MODIFIABLE
    public virtual T ModifiedValue { get { return _modifiedValue; } set { _modifiedValue = value; } }
    public bool HasOverrideMod { get { return overrideModCount > 0; } }

    //INIT
    public void Initialize(T newBaseVal, bool initModList = true)
    {
        // The BaseValue setter recalculates against the existing list. The two lines after it then
        // overwrite both values with the raw base.
        BaseValue = newBaseVal;
        ModifiedValue = newBaseVal;
        CurrentValue = newBaseVal;
        //Only reinit the entire mod stack if flag is set (this is just so it can be reused if the val is being modified outside of the unity inspector)
        if (initModList) { modifiers = new List<VarStatMod<T>>(); }
    }

    public void OnBeforeSerialize() { }
    /// <summary>
    /// Deserialization rebuilds from the serialized base with an empty mod list. overrideModCount
    /// and topPriorityOverride are left as they were.
    /// </summary>
    public virtual void OnAfterDeserialize() { Initialize(_baseValue); }

    //MANAGE MOD STACK
    //Get find info
    public virtual int GetModIndex(string modID) { for (int i = 0; i < modifiers.Count; i++) { if (modifiers[i].ID == modID) { return i; } } return -1; }
    //Reset and reinit
    public virtual void Reset() { modifiers.Clear(); overrideModCount = 0; topPriorityOverride = null; Recalculate(); }

    //Both add and remove are just ways of streamlining obtaining mods (dict based vs more explicit) and helping manage stat stack // all methods eventually descend into add / remove mod funcs, which then sanity check the list, prioritize by every mod individually, set overrides, and then recalculate the stat
    public virtual void Modify(VarStatMod<T> givenMod, bool addMod) { if (addMod){ AddMod(givenMod); } else { RemoveMod(givenMod); } }
    public virtual void AddMod(VarStatMod<T> newMod)
    {
        // Mod IDs are unique; adding an ID that is already present replaces the old mod in place.
        int modIndex = GetModIndex(newMod.ID);
        if (modIndex != -1) { modifiers[modIndex] = newMod; } //Present - override old entry
        else { modifiers.Add(newMod); } //absent - add new entry
        // Sorting must come before picking the override, because the override is the first
        // Override in sorted order. Ties keep insertion order, since OrderBy is stable.
        Reprioritize(); SetTopPriorityOverride(); Recalculate(); //Reorder math pipeline and announce changes to stats
        //This remains to ensure that removing reference back to this stat ID will still have proper sanitation with modifers as to how it should be removed -- removal and additional will be interspersed b/w normal mods and overrides otherwise -- w/o the need for query calls each time we remove (e.g it will remain accurate under more usage)
        if (newMod.modType == VarStatModType.Override) { overrideModCount++; }
    }
    //this version is just for mods that have overrides where we already know this info
    public virtual void RemoveMod(VarStatMod<T> givenMod) { if(givenMod == null) { return; } RemoveMod(givenMod.ID); if (givenMod.modType == VarStatModType.Override) { overrideModCount--; } }
    /// <summary>
    /// This overload never changes overrideModCount; only the VarStatMod overload adjusts it.
    /// </summary>
    public virtual void RemoveMod(string modID)
    {
        int modIndex = GetModIndex(modID); //Check if entry exists
        if (modIndex == -1) { return; } //Ignore if it doesn't
        // Remove is called while the mod is still in the list, and it is taken out only
        // afterwards.
        modifiers[modIndex].Remove(this); modifiers.Remove(modifiers[modIndex]); //Remove from list afterwards (in case clearing the reference needs to access the list for other methods z_z)
        Reprioritize(); SetTopPriorityOverride(); Recalculate(); //Reorder math pipeline and announce changes to stats
    }

    /// <summary>
    /// Override is 0 and sorts first, so this picks the override with the lowest priority value.
    /// </summary>
    public void SetTopPriorityOverride() { for (int i = 0; i < modifiers.Count; i++) { if (modifiers[i].modType == VarStatModType.Override) { topPriorityOverride = modifiers[i]; return; } } topPriorityOverride = null; }
    public virtual void Recalculate()
    {
        if (modifiers == null) { return; }
        // When an override exists, only it is applied and every other mod is ignored.
        ModifiedValue = BaseValue; //Underlying math:  base + bonus * mult + overrides
        if (topPriorityOverride != null) { topPriorityOverride.Apply(this); } //Run through math for mods only if there isn't an override
        else //Do normal math layering process
        {
            //This part of the process can become tens of layers deep.. so we should only trigger this event to bubble back up after all layer updates have already been reaped
            for (int i = 0; i < modifiers.Count; i++) { modifiers[i].Apply(this); }
        }
        // The self-assignment exists only to fire the changed event through the setter; it does
        // not copy ModifiedValue.
        CurrentValue = CurrentValue; //Tell mods the stat has updated
    }
    //Reimplement list ordering for sorting modifiers
    public virtual void Reprioritize() { modifiers = modifiers.OrderBy(x => x.modType).ThenBy(x => x.priority).ToList(); }

    //temp sets for early runtimes
    public void SetInitialBaseValue(T newBaseVal) { Initialize(newBaseVal, false); }
    public void AnnounceStatChangedEvent() { if (statChangedEventHandlers != null) { statChangedEventHandlers(); } }
}//end of parent class <--
