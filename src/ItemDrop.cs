/*
 * Is a dropped relic in the world: it cannot be picked up for a short time after it appears, it
 * fades out near the end of its lifetime, and it adds itself to a player's inventory on contact or
 * on interaction. Awake caches child components and works out the fade rates. Activate resets the
 * visuals and starts the pickup-delay stopwatch, and Update turns pickup on once that stopwatch
 * finishes. A compass indicator is spawned once and reused on every later activation.
 */
using UnityEngine;

public class ItemDrop : PickupItem
{
    private static GameObject prefab;

    private float spawnEnableTime = 0.4f;

    public string itemID;

    private int enableStopwatchID;

    private bool noPickUpMode = true;

    private SpriteRenderer itemIcon;

    private CircleCollider2D floorCollider;

    private Light itemLight;

    private float itemLightInitIntensity;

    private float lightFadeoutIncrement;

    private Color spriteColor;

    private float spriteInitAlpha;

    private float spriteAlphaFadeoutIncrement;

    private float fadeoutStartVal = 0.75f;

    private CompassIndicatorTrigger compassTrigger;

    public static GameObject Prefab
    {
        get
        {
            // The prefab is loaded from the bundle on first access and cached in the static field
            // after that.
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/ItemDrop.prefab"));
        }
    }

    public override void Awake()
    {
        base.Awake();
        autoPickupDelay = 0.3f;
        itemIcon = base.transform.Find("ItemIcon").GetComponent<SpriteRenderer>();
        floorCollider = base.transform.Find("ItemFloorCollider").GetComponent<CircleCollider2D>();
        floorCollider.enabled = false;
        // Converts the fraction into seconds of remaining lifetime. For example, a lifeTime of 10
        // makes the fade begin when 7.5 seconds are left.
        fadeoutStartVal *= lifeTime;
        itemLight = base.transform.Find("ItemLight").GetComponent<Light>();
        itemLightInitIntensity = itemLight.intensity;
        // The light loses half its starting intensity over the fade window. For example, an
        // intensity of 2 over 7.5 seconds drops by about 0.133 per second and ends near 1. The
        // sprite alpha, by contrast, goes all the way to zero.
        lightFadeoutIncrement = itemLightInitIntensity / fadeoutStartVal * 0.5f;
        spriteColor = itemIcon.color;
        spriteInitAlpha = spriteColor.a;
        spriteAlphaFadeoutIncrement = spriteInitAlpha / fadeoutStartVal;
        overheadPromptHeight = 1.25f;
        if (itemID != string.Empty)
        {
            Activate(false);
        }
        else
        {
            Reset();
        }
    }

    public override void Activate(bool disableActivationSFX = false)
    {
        base.Activate(disableActivationSFX);
        // While this stopwatch runs, the pickup collider stays off and noPickUpMode blocks trigger
        // pickups.
        enableStopwatchID = ChaosStopwatch.Begin(spawnEnableTime, false, 0f, 0, 0);
        pickupCollider.enabled = false;
        noPickUpMode = true;
        itemLight.enabled = true;
        itemLight.intensity = itemLightInitIntensity;
        itemLight.color = Color.white;
        spriteColor.a = spriteInitAlpha;
        itemIcon.color = spriteColor;
        itemIcon.sprite = IconManager.GetItemIcon(this.itemID);
        if (compassTrigger == null)
        {
            compassTrigger = CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.Relic, base.transform.position, base.transform, 8f, -1f);
        }
        compassTrigger.SetIconOverride(itemIcon.sprite);
        compassTrigger.Activate(false);
        // Cursed drops get an aura and a red light at intensity 4, but the fade rate is still
        // based on the intensity captured in Awake.
        if (Item.IsCursedItem(itemID))
        {
            PoolManager.GetPoolItem<CursedAura>("CursedAura").Play(base.gameObject, new Vector3(0f, -0.25f, 0f));
            itemLight.intensity = 4f;
            itemLight.color = new Color32(102, 0, 0, byte.MaxValue);
        }
    }

    public override void Update()
    {
        base.Update();
        if (!pickupCollider.enabled && ChaosStopwatch.Check(enableStopwatchID))
        {
            pickupCollider.enabled = true;
            noPickUpMode = false;
        }
        if (useLifeTime && LifeTimeRemaining < fadeoutStartVal)
        {
            itemLight.intensity -= lightFadeoutIncrement * Time.deltaTime;
            spriteColor.a -= spriteAlphaFadeoutIncrement * Time.deltaTime;
            itemIcon.color = spriteColor;
        }
        // The floor collider is turned on only after the drop has finished moving.
        if (finishedMoving && !floorCollider.enabled)
        {
            floorCollider.enabled = true;
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        // The Player component sits on the parent of the tagged collider, and a player who already
        // holds this ID is ignored.
        if (col.gameObject.tag == "Player" && !noPickUpMode)
        {
            Player component = col.transform.parent.GetComponent<Player>();
            if (!(component == null) && !component.inventory.ContainsItem(this.itemID))
            {
                // Interact mode only shows the prompt and records the player; the item is added
                // later, through OnInteract.
                if (requireInteract)
                {
                    CurrentOverheadPrompt.Initialize(base.transform, component.inputDevice.inputScheme, overheadPromptHeight, 0f);
                    CurrentOverheadPrompt.DisplayPrompt("Interact", false, false);
                    if (!players.Contains(component))
                    {
                        players.Add(component);
                    }
                }
                else if (component.inventory.AddItem(itemID, true, false))
                {
                    Disable();
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        BaseOnTriggerExit2D(col);
    }

    /// <summary>
    /// base.OnInteract runs only when the add succeeds, so a full or blocked inventory leaves the
    /// drop in place.
    /// </summary>
    public override void OnInteract(Player player)
    {
        if (player != null && player.inventory.AddItem(itemID, true, false))
        {
            base.OnInteract(player);
        }
    }
}
