/*
 * Rebinds and queries Rewired keyboard and mouse controller maps for the players listed by
 * InputController. KeyboardMaps and MouseMaps are filled lazily by InitAllMaps and cached, so maps
 * added to players afterwards are not seen until InitAllMaps runs again. CreateElementMapForAll
 * first clears an action's bindings through DeleteElementMapForAll, then binds the key in the
 * matching mouse or keyboard maps, deleting conflicting bindings on the way. GetActionElementName
 * and GetActionKeyCode read bindings back, searching keyboard maps before mouse maps and
 * preferring non-arrow keys. Several methods reuse the same static scratch lists and fields, so
 * their contents are overwritten by the next call.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;
/**
 * Before asking a line's purpose check Rewired docs 
 * carefully for function & property's definition.
 **/
public class InputMapHelper
{
    static List<ControllerMap> keyboardMaps;
    /// <summary>
    /// The first read runs InitAllMaps, which fills MouseMaps as well, and later reads return the
    /// cached list without scanning the players again.
    /// </summary>
    public static List<ControllerMap> KeyboardMaps
    {
        get
        {
            if (keyboardMaps == null)
                InitAllMaps();
            return keyboardMaps;
        }
    }

    static List<ControllerMap> mouseMaps;
    public static List<ControllerMap> MouseMaps
    {
        get
        {
            if (mouseMaps == null)
                InitAllMaps();
            return mouseMaps;
        }
    }

    /// <summary>
    /// Scratch list for DeleteElementMapForAll and PrintElementMapForAll. Bindings to delete are
    /// collected here first and removed afterwards, so a map is not changed while its bindings are
    /// being enumerated.
    /// </summary>
    static List<ActionElementMap> actionMaps = new List<ActionElementMap>(5);
    /// <summary>
    /// Receives each player's maps of one controller type, and is cleared before every use so maps
    /// from an earlier player or type do not carry over.
    /// </summary>
    static List<ControllerMap> tempMaps = new List<ControllerMap>(10);

    /// <summary>
    /// Key codes that send CreateElementMapForAll down its mouse branch. Their order matches the
    /// indices 0 to 5 used by GetMouseButtonIndex and GetMouseButtonKeyCode.
    /// </summary>
    static List<KeyCode> MouseKeyCodes = new List<KeyCode>
    {
        KeyCode.Mouse0,
        KeyCode.Mouse1,
        KeyCode.Mouse2,
        KeyCode.Mouse3,
        KeyCode.Mouse4,
        KeyCode.Mouse5
    };

    /// <summary>
    /// Copies every keyboard and mouse map of each player into the two caches. Clearing existing
    /// lists instead of allocating new ones keeps references already returned by KeyboardMaps and
    /// MouseMaps pointing at the refreshed contents.
    /// </summary>
    public static void InitAllMaps()
    {
        if (keyboardMaps == null)
            keyboardMaps = new List<ControllerMap>();
        else
            keyboardMaps.Clear();
        if (mouseMaps == null)
            mouseMaps = new List<ControllerMap>();
        else
            mouseMaps.Clear();

        foreach (Rewired.Player player in InputController.Players)
        {
            tempMaps.Clear();
            player.controllers.maps.GetAllMaps(ControllerType.Keyboard, tempMaps);

            foreach (ControllerMap map in tempMaps)
                keyboardMaps.Add(map);

            tempMaps.Clear();
            player.controllers.maps.GetAllMaps(ControllerType.Mouse, tempMaps);

            foreach (ControllerMap map in tempMaps)
                mouseMaps.Add(map);
        }
    }


    static List<ElementAssignmentConflictInfo> tempConflicts = new List<ElementAssignmentConflictInfo>();
    /// <summary>
    /// Holds the probe binding used for conflict checks in CreateElementMapForAll, and the
    /// remembered arrow-key fallback in the two getters.
    /// </summary>
    static ActionElementMap tempActionMap;
    static int tempActionID = 0;
    static int tempCounter = 0;
    static int tempIndex = 0;

    /// <summary>
    /// Handles conflicts and depracates actions. (No need for input elements with 'positive' since negative inputs related 
    /// to actions with button + '_Neg' suffix evaulated to 0 in rewired's settings)
    /// </summary>
    /// <param name="actionName"></param>
    /// <param name="keyCode"></param>
    /// <param name="pole"></param>
    public static void CreateElementMapForAll(string actionName, KeyCode keyCode, Pole pole)
    {
        // Clearing first leaves the action with only the new binding for this pole, plus the arrow
        // keys that DeleteElementMapForAll keeps on horizontal and vertical actions.
        DeleteElementMapForAll(actionName, pole);
        tempActionID = ReInput.mapping.GetAction(actionName).id;

        // A mouse key is bound in the maps of every Mouse controller and the method returns early;
        // any other key is bound in every cached keyboard map.
        if (MouseKeyCodes.Contains(keyCode))
        {
            foreach (Controller mouseCont in ReInput.controllers.Controllers)
            {
                if (mouseCont is Mouse)
                {
                    tempCounter = 0;
                    // Mouse0 to Mouse5 give 0 to 5, which is used directly as a position in the
                    // controller's ButtonElementIdentifiers, so Mouse2 selects the third button
                    // identifier.
                    tempIndex = GetMouseButtonIndex(keyCode);

                    foreach (ControllerElementIdentifier id in mouseCont.ButtonElementIdentifiers)
                    {
                        if (tempCounter == tempIndex)
                            break;
                    }

                    if (tempIndex < 0)
                        continue;

                    foreach (var mouseMap in MouseMaps)
                    {
                        // Only maps owned by this mouse get the binding, matched by controller id.
                        if (mouseMap.controllerId == mouseCont.id)
                        {
                            // Check conflicts with current map
                            tempActionMap = new ActionElementMap(tempActionID, mouseCont.ButtonElementIdentifiers[tempIndex].elementType,
                                      mouseCont.ButtonElementIdentifiers[tempIndex].id);
                            // Removing conflicts before creating the assignment leaves the chosen
                            // button bound only to this action in this map, and unlike the
                            // keyboard path no actions are exempted here.
                            mouseMap.RemoveElementAssignmentConflicts(tempActionMap);

                            mouseMap.CreateElementMap(new ElementAssignment(ControllerType.Mouse,
                                                tempActionMap.elementType, tempActionMap.elementIdentifierId,
                                                AxisRange.Full, keyCode, ModifierKeyFlags.None,
                                                tempActionID, pole, false));
                        }
                    }
                }
            }
            return;
        }

        // Each keyboard map gets the key after HandleConflicts has removed the bindings that would
        // collide with it.
        foreach (var kMap in KeyboardMaps)
        {
            // The probe mirrors the binding about to be created (a button with this pole, the
            // converted key and no modifiers), so conflict detection matches what CreateElementMap
            // adds. For a key outside UnityToRewiredKeyCode's ranges the probe uses
            // KeyboardKeyCode.None.
            tempActionMap = new ActionElementMap(tempActionID, ControllerElementType.Button,
                      pole, UnityToRewiredKeyCode(keyCode),
                      ModifierKey.None, ModifierKey.None, ModifierKey.None);

            HandleConflicts(kMap, tempActionMap);

            kMap.CreateElementMap(ReInput.mapping.GetAction(actionName).id, pole, keyCode, ModifierKeyFlags.None);
        }
    }

    /// <summary>
    /// Deletes every binding in cMap that conflicts with actionMap, except bindings of Cancel,
    /// Confirm and Menu and arrow keys on MoveHorizontal and MoveVertical, which stay bound
    /// alongside the new key. For example, binding an action to a key that Confirm also uses keeps
    /// the Confirm binding, but the same key on any other action is removed. Conflicts are gathered
    /// first and deleted afterwards so the map is not changed while they are being enumerated.
    /// </summary>
    public static void HandleConflicts(ControllerMap cMap, ActionElementMap actionMap)
    {
        tempConflicts.Clear();

        foreach (var conflict in cMap.ElementAssignmentConflicts(actionMap))
        {
            // Deprecated actions
            if (conflict.actionId == ReInput.mapping.GetAction("Cancel").id
                || conflict.actionId == ReInput.mapping.GetAction("Confirm").id
                || conflict.actionId == ReInput.mapping.GetAction("Menu").id)
                continue;
            // Exception positive directional inputs for up/down/right/left actions
            if (conflict.actionId == ReInput.mapping.GetAction("MoveHorizontal").id)
                if (conflict.keyCode == KeyCode.LeftArrow || conflict.keyCode == KeyCode.RightArrow)
                    continue;
            if (conflict.actionId == ReInput.mapping.GetAction("MoveVertical").id)
                if (conflict.keyCode == KeyCode.UpArrow || conflict.keyCode == KeyCode.DownArrow)
                    continue;
            tempConflicts.Add(conflict);
        }
        for (int i = 0; i < tempConflicts.Count; i++)
        {
            cMap.DeleteElementMap(tempConflicts[i].elementMapId);
        }
    }

    /// <summary>
    /// Actions whose names contain neither Horizontal nor Vertical lose every binding in every
    /// cached keyboard and mouse map, whatever their pole. Axis actions lose only bindings of the
    /// given pole. On keyboards, the arrow key for that direction is kept: Up and Right for
    /// positive, Down and Left for negative.
    /// </summary>
    public static void DeleteElementMapForAll(string actionName, Pole pole)
    {
        if (!actionName.Contains("Horizontal") && !actionName.Contains("Vertical"))
        {
            foreach (ControllerMap kMap in KeyboardMaps)
                kMap.DeleteElementMapsWithAction(actionName);
            foreach (ControllerMap mMap in MouseMaps)
                mMap.DeleteElementMapsWithAction(actionName);
            return;
        }

        foreach (ControllerMap kMap in KeyboardMaps)
        {
            actionMaps.Clear();
            foreach (var key in kMap.GetButtonMapsWithAction(actionName))
            {
                // Match same poles before try to remove
                if (key.axisContribution != pole)
                    continue;
                // Filter positive axis inputs which cannot be resettable
                if (pole == Pole.Positive)
                    if (key.keyCode == KeyCode.UpArrow || key.keyCode == KeyCode.RightArrow)
                        continue;
                if (pole == Pole.Negative)
                    if (key.keyCode == KeyCode.DownArrow || key.keyCode == KeyCode.LeftArrow)
                        continue;
                // Add rest
                actionMaps.Add(key);
            }
            for (int i = 0; i < actionMaps.Count; i++)
                kMap.DeleteElementMap(actionMaps[i].id);
        }
        // Mouse maps have no arrow-key exemption, so every same-pole binding is deleted.
        foreach(ControllerMap mMap in MouseMaps)
        {
            actionMaps.Clear();
            foreach (var key in mMap.GetButtonMapsWithAction(actionName))
                if (key.axisContribution == pole)
                    actionMaps.Add(key);
            for (int i = 0; i < actionMaps.Count; i++)
                mMap.DeleteElementMap(actionMaps[i].id);
        }
    }
    /// <summary>
    /// Logs the action's bindings from the cached maps, keyboard first and then mouse.
    /// </summary>
    public static void PrintElementMapForAll(string actionName)
    {
        Debug.Log("---- Keyboard ----");
        foreach (ControllerMap kMap in KeyboardMaps)
        {
            actionMaps.Clear();
            kMap.GetElementMapsWithAction(actionName, actionMaps);
            foreach (ActionElementMap attach in actionMaps)
                Debug.Log(attach);
        }
        Debug.Log("---- Mouse ----");
        foreach (ControllerMap mMap in MouseMaps)
        {
            actionMaps.Clear();
            mMap.GetElementMapsWithAction(actionName, actionMaps);
            foreach (ActionElementMap attach in actionMaps)
                Debug.Log(attach);
        }
    }

    /// <summary>
    /// Returns first possible keyboard identifier for the given action. 
    /// It returns 'None' if there isn't any element map of that action.
    /// </summary>
    /// <param name="actionName"></param>
    /// <returns></returns>
    public static string GetActionElementName(string actionName, bool useAxis = false, bool positive = true)
    {
        // Players are searched in order, and within a player all keyboard maps come before mouse
        // maps. With useAxis false the pole is ignored. With it true, only bindings whose
        // contribution matches positive count. An arrow-key match is kept in reserve and returned
        // only if its map has no other matching key, so a map binding both LeftArrow and A to the
        // action returns A.
        foreach (Rewired.Player player in InputController.Players)
        {
            if (player.controllers.hasKeyboard)
            {
                tempMaps.Clear();
                player.controllers.maps.GetAllMaps(ControllerType.Keyboard, tempMaps);
                foreach (ControllerMap cMap in tempMaps)
                {
                    // Reset for each map so an arrow fallback never carries into the next map. A
                    // later arrow match in the same map replaces an earlier one.
                    tempActionMap = null;
                    foreach (ActionElementMap aMap in cMap.GetButtonMapsWithAction(actionName))
                    {
                        // Bindings whose element name is None are skipped.
                        if (aMap.elementIdentifierName != "None")
                        {
                            if (!useAxis || (aMap.axisContribution == Pole.Positive && positive)
                                || (aMap.axisContribution == Pole.Negative && !positive))
                            {
                                // Prioritize non-axis elements
                                if (aMap.keyCode == KeyCode.UpArrow || aMap.keyCode == KeyCode.DownArrow
                                    || aMap.keyCode == KeyCode.RightArrow || aMap.keyCode == KeyCode.LeftArrow)
                                    tempActionMap = aMap;
                                else
                                    return aMap.elementIdentifierName;
                            }
                        }
                    }
                    // Returning here means a later map's non-arrow key never wins over an earlier
                    // map's arrow key.
                    if (tempActionMap != null)
                        return tempActionMap.elementIdentifierName;
                }
                if (player.controllers.hasMouse)
                {
                    tempMaps.Clear();
                    player.controllers.maps.GetAllMaps(ControllerType.Mouse, tempMaps);
                    foreach (ControllerMap cMap in tempMaps)
                    {
                        foreach (ActionElementMap aMap in cMap.GetButtonMapsWithAction(actionName))
                        {
                            if (aMap.elementIdentifierName != "None")
                            {
                                if (!useAxis || (aMap.axisContribution == Pole.Positive && positive)
                                    || (aMap.axisContribution == Pole.Negative && !positive))
                                    return aMap.elementIdentifierName;
                            }
                        }
                    }
                }
            }
        }
        // Also reached when no player has a keyboard.
        return "None";
    }

    /// <summary>
    /// Returns first possible keyCode for the given action. 
    /// It attaches a mouse key code if no keyboard key code is found.
    /// It returns KeyCode.None if there isn't any element map of that action.
    /// </summary>
    /// <param name="actionName"></param>
    /// <param name="useAxis"></param>
    /// <param name="positive"></param>
    /// <returns></returns>
    public static KeyCode GetActionKeyCode(string actionName, bool useAxis, bool positive = true)
    {
        // Uses the same search order, filters and arrow-key fallback as GetActionElementName, but
        // returns a Unity key code. For a mouse binding, the code comes from the bound element's
        // position among the mouse's button identifiers, so a binding on the third identifier
        // gives index 2 and KeyCode.Mouse2.
        foreach (Rewired.Player player in InputController.Players)
        {
            if (player.controllers.hasKeyboard)
            {
                tempMaps.Clear();
                player.controllers.maps.GetAllMaps(ControllerType.Keyboard, tempMaps);
                foreach (ControllerMap cMap in tempMaps)
                {
                    tempActionMap = null;
                    foreach (ActionElementMap aMap in cMap.GetButtonMapsWithAction(actionName))
                    {
                        if (aMap.elementIdentifierName != "None")
                        {
                            if (!useAxis || (aMap.axisContribution == Pole.Positive && positive)
                                || (aMap.axisContribution == Pole.Negative && !positive))
                            {
                                // Prioritize non-axis elements
                                if (aMap.keyCode == KeyCode.UpArrow || aMap.keyCode == KeyCode.DownArrow
                                    || aMap.keyCode == KeyCode.RightArrow || aMap.keyCode == KeyCode.LeftArrow)
                                    tempActionMap = aMap;
                                else
                                    return aMap.keyCode;
                            }
                        }
                    }

                    if (tempActionMap != null)
                        return tempActionMap.keyCode;
                }

                if (player.controllers.hasMouse)
                {
                    tempMaps.Clear();
                    player.controllers.maps.GetAllMaps(ControllerType.Mouse, tempMaps);
                    foreach (ControllerMap cMap in tempMaps)
                    {
                        foreach (ActionElementMap aMap in cMap.GetButtonMapsWithAction(actionName))
                        {
                            if (aMap.elementIdentifierName != "None")
                            {
                                if (!useAxis || (aMap.axisContribution == Pole.Positive && positive)
                                    || (aMap.axisContribution == Pole.Negative && !positive))
                                {
                                    // Counts the identifiers passed before reaching the one this
                                    // binding uses.
                                    tempCounter = 0;
                                    if (cMap.controller is Mouse)
                                    {
                                        foreach (var id in (cMap.controller as Mouse).ButtonElementIdentifiers)
                                        {
                                            if (aMap.elementIdentifierId != id.id)
                                            {
                                                tempCounter++;
                                                continue;
                                            }

                                            // A position above 5 turns into KeyCode.None here and
                                            // ends the search, without trying later bindings.
                                            return GetMouseButtonKeyCode(tempCounter);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return KeyCode.None;
    }
    /// <summary>
    /// Inverse of GetMouseButtonIndex, and any index outside 0 to 5 yields KeyCode.None.
    /// </summary>
    private static KeyCode GetMouseButtonKeyCode(int buttonIndex)
    {
        switch (buttonIndex)
        {
            case 0:
                return KeyCode.Mouse0;
            case 1:
                return KeyCode.Mouse1;
            case 2:
                return KeyCode.Mouse2;
            case 3:
                return KeyCode.Mouse3;
            case 4:
                return KeyCode.Mouse4;
            case 5:
                return KeyCode.Mouse5;
        }
        return KeyCode.None;
    }
    /// <summary>
    /// Maps Mouse0 to Mouse5 onto 0 to 5 and any other key onto -1.
    /// </summary>
    private static int GetMouseButtonIndex(KeyCode keyCode)
    {
        switch (keyCode)
        {
            case KeyCode.Mouse0:
                return 0;
            case KeyCode.Mouse1:
                return 1;
            case KeyCode.Mouse2:
                return 2;
            case KeyCode.Mouse3:
                return 3;
            case KeyCode.Mouse4:
                return 4;
            case KeyCode.Mouse5:
                return 5;
        }
        return -1;
    }
    /// <summary>
    /// Keys outside the listed ranges become KeyboardKeyCode.None. Each range relies on the numeric
    /// order of Unity's KeyCode, so every value from UpArrow through F15, F1 included, passes
    /// through unchanged.
    /// </summary>
    private static KeyboardKeyCode UnityToRewiredKeyCode(KeyCode unityKeyCode)
    {
        // Rewired keyboard codes share Unity's values for every supported key
        if (IsInRange(unityKeyCode, KeyCode.A, KeyCode.Z)
            || IsInRange(unityKeyCode, KeyCode.Alpha0, KeyCode.Alpha9)
            || IsInRange(unityKeyCode, KeyCode.Keypad0, KeyCode.KeypadEquals)
            || IsInRange(unityKeyCode, KeyCode.Backspace, KeyCode.Tab)
            || IsInRange(unityKeyCode, KeyCode.Clear, KeyCode.Return)
            || unityKeyCode == KeyCode.Pause
            || unityKeyCode == KeyCode.Escape
            || IsInRange(unityKeyCode, KeyCode.Space, KeyCode.Dollar)
            || IsInRange(unityKeyCode, KeyCode.Ampersand, KeyCode.Slash)
            || IsInRange(unityKeyCode, KeyCode.Colon, KeyCode.At)
            || IsInRange(unityKeyCode, KeyCode.LeftBracket, KeyCode.BackQuote)
            || unityKeyCode == KeyCode.Delete
            || IsInRange(unityKeyCode, KeyCode.UpArrow, KeyCode.F15)
            || IsInRange(unityKeyCode, KeyCode.Numlock, KeyCode.AltGr)
            || IsInRange(unityKeyCode, KeyCode.Help, KeyCode.Menu))
            return (KeyboardKeyCode)(int)unityKeyCode;
        return KeyboardKeyCode.None;
    }
    /// <summary>
    /// Inclusive at both ends, comparing the enum's underlying values.
    /// </summary>
    private static bool IsInRange(KeyCode keyCode, KeyCode first, KeyCode last)
    {
        return keyCode >= first && keyCode <= last;
    }
}
