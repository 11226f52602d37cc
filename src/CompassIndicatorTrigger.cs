/*
 * Places a minimap marker in the world and ties it to the compass. Spawn instantiates a cached
 * prefab, moves it to a fixed depth, sets its indicator type, registers it in the static Triggers
 * list and in Level.ctDict, and returns it; the marker shows on the minimap once Activate is
 * called. Activate picks the override sprite or the sprite matched to the indicator type, shows it
 * and marks the trigger revealed, then forwards to GameController.compass unless the type is in
 * the ignore array. Deactivate undoes each of those steps. Activate is called directly or when a
 * collider named "AllyMinimapRevealer" enters.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos.ArrayExtensions;
using System;

public class CompassIndicatorTrigger : MonoBehaviour
{
    /// <summary>
    /// Spawn discards the z of the position it is given and always uses this depth.
    /// </summary>
    public static float cameraZPos = -45f;
    /// <summary>
    /// Types listed here still get a minimap icon, but Activate and Deactivate never forward them
    /// to GameController.compass.
    /// </summary>
    public static Compass.CompassIndicatorType[] compassIgnoreArray = new[]
    {
        Compass.CompassIndicatorType.Arcana,
        Compass.CompassIndicatorType.Relic,
        Compass.CompassIndicatorType.HealthPowerup,
        Compass.CompassIndicatorType.MiscRoom,
        Compass.CompassIndicatorType.StartRoom,
        Compass.CompassIndicatorType.TreasureChest
    };

    private static List<CompassIndicatorTrigger> _triggers;
    /// <summary>
    /// Created on first read; Spawn prunes destroyed entries before each add.
    /// </summary>
    public static List<CompassIndicatorTrigger> Triggers
    {
        get
        {
            if (_triggers == null)
            {
                _triggers = new List<CompassIndicatorTrigger>();
            }

            return _triggers;
        }
    }

    public bool revealed;
    public bool revealedByStageMap;
    
    /// <summary>
    /// Searched through minimapIconDict by indicatorType. If two entries share a type, the later
    /// one wins. With no override set, a type that has no entry throws KeyNotFoundException in
    /// SetIconOverride and Activate.
    /// </summary>
    public MinimapIcon[] minimapIcons;
    private SpriteRenderer iconRenderer;
    public Sprite iconOverride;
    private BoxCollider2D revealCol;

    public Compass.CompassIndicatorType indicatorType;
    private Dictionary<Compass.CompassIndicatorType, int> minimapIconDict;

    public static GameObject _compassIndicatorTriggerPrefab;
    public static GameObject CompassIndicatorTriggerPrefab
    {
        get
        {
            if (_compassIndicatorTriggerPrefab == null)
            {
                _compassIndicatorTriggerPrefab = ChaosBundle.Get("Assets/Prefabs/UI/CompassIndicatorTrigger.prefab");
            }

            return _compassIndicatorTriggerPrefab;
        }
    }

    /// <summary>
    /// Spawn relies on these fields having been filled during Instantiate.
    /// </summary>
    void Awake()
    {
        iconRenderer = GetComponent<SpriteRenderer>();
        revealCol = GetComponent<BoxCollider2D>();

        minimapIconDict = new Dictionary<Compass.CompassIndicatorType, int>();
        for (int i = 0; i < minimapIcons.Length; i++)
        {
            minimapIconDict[minimapIcons[i].indicatorType] = i;
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.name == "AllyMinimapRevealer")
        {
            Activate();
        }
    }

    public void SetIconOverride(Sprite newIcon = null)
    {
        iconOverride = newIcon;
        iconRenderer.sprite = newIcon == null ? minimapIcons[minimapIconDict[indicatorType]].minimapSprite : newIcon;
        // This only picks the sprite; the icon stays hidden until Activate, or shown if already revealed.
        iconRenderer.enabled = revealed;
    }

    /// <summary>
    /// Returns without changing any state if the components or the lookup are missing.
    /// </summary>
    public void Activate(bool revealedByStageMapVal = false)
    {
        if (iconRenderer == null || revealCol == null || minimapIconDict == null)
        {
            return;
        }
        
        iconRenderer.sprite = iconOverride == null ? minimapIcons[minimapIconDict[indicatorType]].minimapSprite : iconOverride;
        iconRenderer.enabled = true;

        revealed = true;
        revealedByStageMap = revealedByStageMapVal;

        // The collider stays on after a stage-map reveal, so a later ally reveal can still call
        // Activate. That call clears revealedByStageMap and turns the collider off.
        if (!revealedByStageMap && revealCol != null)
        {
            revealCol.enabled = false;
        }

        if (!compassIgnoreArray.Contains(indicatorType))
        {
            GameController.compass.Activate(indicatorType, transform.position, null, revealedByStageMapVal);
        }
    }

    /// <summary>
    /// Re-enabling the collider lets the same trigger be revealed again.
    /// </summary>
    public void Deactivate()
    {
        if (iconRenderer != null)
        {
            iconRenderer.enabled = false;
        }
        
        if (revealCol != null)
        {
            revealCol.enabled = true;
        }

        revealed = false;
        revealedByStageMap = false;

        if (!compassIgnoreArray.Contains(indicatorType))
        {
            GameController.compass.Deactivate(indicatorType);
        }
    }

    // spawns and returns a trigger. call trigger.Activate() for it to appear on the minimap
    public static CompassIndicatorTrigger Spawn(Compass.CompassIndicatorType indicatorType, Vector3 position,
                                                Transform parentTrans = null, float scaleOverride = 1f,
                                                float colliderScale = -1)
    {
        GameObject triggerObj = Instantiate(CompassIndicatorTriggerPrefab);
        CompassIndicatorTrigger trigger = triggerObj.GetComponent<CompassIndicatorTrigger>();

        if (parentTrans != null)
        {
            triggerObj.transform.SetParent(parentTrans);
        }
        
        triggerObj.transform.position = new Vector3(position.x, position.y, cameraZPos);
        trigger.indicatorType = indicatorType;
        triggerObj.gameObject.name = "CompassIndicatorTrigger (" + trigger.indicatorType.ToString() + ")";

        // 1f means keep the prefab scale, and -1 means keep the collider scale. Both renderer and
        // collider come from GetComponent on this object, so both branches set the trigger's own
        // scale, and when both are given colliderScale wins.
        if (scaleOverride != 1f)
        {
            trigger.iconRenderer.transform.localScale = new Vector3(scaleOverride, scaleOverride, 1f);
        }

        if (colliderScale != -1)
        {
            trigger.revealCol.transform.localScale = new Vector3(colliderScale, colliderScale, 1f);
        }

        // cleanup and add to list
        Triggers.RemoveAll(t => t == null);
        Triggers.Add(trigger);
        // A second spawn of the same type replaces the earlier entry here, while Triggers keeps
        // both.
        Level.ctDict[indicatorType] = trigger;
        if (Compass.miscTypeList.Contains(indicatorType))
        {
            // Holds the most recently spawned type that is in Compass.miscTypeList.
            Level.miscType = indicatorType;
        }

        return trigger;
    }
}

[System.Serializable]
public class MinimapIcon
{
    public Compass.CompassIndicatorType indicatorType;
    public Sprite minimapSprite;
}
