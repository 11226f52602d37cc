/*
 * Base for compass items that point at one kind of room. While active, and unless its group item
 * already exists, the item waits for a level load to complete and then activates the level's
 * compass indicator of its type. Level.compassTriggered makes the first locator to handle a load
 * claim it, and later handlers skip it.
 */
using UnityEngine;

public class RoomLocatorItem : Item
{
    public Compass.CompassIndicatorType compassType;

    public RoomLocatorItem(string givenID, Compass.CompassIndicatorType givenType)
    {
        ID = givenID;
        category = Item.Category.Misc;
        compassType = givenType;
        parentCombineID = PerfectRoomLocatorItem.staticID;
        parentGroupID = RoomLocatorGroupItem.staticID;
    }

    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    public virtual void SetEventHandlers(bool givenStatus)
    {
        // With the group item present, activation subscribes nothing; deactivation always
        // unsubscribes.
        if (givenStatus == true && GroupItemCreated(parentGroupID) == true) { return; }

        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
        if (givenStatus == true)
        {
            GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
        }
    }

    public virtual void OnLoadComplete()
    {
        if (Level.compassTriggered == true) { return; }
        Level.compassTriggered = true;
        ActivateCompass(compassType);
    }

    public virtual void ActivateCompass(Compass.CompassIndicatorType givenType)
    {
        // Types missing from Level.ctDict, or mapped to null, are ignored.
        if (Level.ctDict.ContainsKey(givenType) && Level.ctDict[givenType] != null)
        {
            Level.ctDict[givenType].Activate(false);
        }
    }
}
