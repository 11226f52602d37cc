using System;

//A single modification to a VarStat<T>. Mods are layered by the stat: sorted by modType first, then by priority (lower first),
//and each mod then applies its own math to the stat's ModifiedValue in that order (see VarStat.cs).
//IDs are unique per stat: adding a mod with an ID the stat already holds replaces the old one.
[System.Serializable]
public abstract class VarStatMod<T>
{
    public string ID;
    public VarStatModType modType;
    public int priority;
    public T modValue;

    //--CONSTRUCTORS>
    protected VarStatMod(string givenID, T givenValue, int givenPriority, VarStatModType givenType)
    {
        ID = givenID;
        modValue = givenValue;
        priority = givenPriority;
        modType = givenType;
    }

    //Runs this mod's math on the stat's ModifiedValue (called by VarStat.Recalculate in layered order)
    public abstract void Apply(VarStat<T> givenStat);

    //Called by the stat while this mod is still in its list, right before the stat drops it. Plain mods keep no per stat state, so there is nothing to clear here.
    public virtual void Remove(VarStat<T> givenStat) { }
}
