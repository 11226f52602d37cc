/*
 * Holds a boolean availability mod tagged with this item's ID; activating or deactivating leaves
 * player state untouched.
 */
using UnityEngine;

public class WindSlash : Item
{
    internal BoolVarStatMod windSlashAvailable;
    public static string staticID = "WindSlash";
    Player.SkillState windSlashBasic;

    public WindSlash()
    {
        ID = staticID;
        windSlashAvailable = new BoolVarStatMod(ID, true, 10);
    }

    public override void Activate()
    {
    }

    public override void Deactivate()
    {
    }
}
