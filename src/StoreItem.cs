/*
 * Runs one purchasable store slot. Awake caches the child renderers, light and UI text, and Start
 * spawns a price marker below the slot. Update fades the slot out while enemies are within
 * disableRange and back in once none are. Players standing in its trigger become shoppers who see
 * an interact prompt, and pressing Interact while idle or running calls Buy. Buy pays from the
 * shared gold wallet after static handlers may change the cost, then sets the marker text to "x",
 * which UpdatePrice treats as sold. Static delegates let other code see balance checks, change the
 * final cost and react to each purchase.
 */
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles individual store items. Also keeps track of price markers linked to it.
/// </summary>
public class StoreItem : MonoBehaviour
{
    /// <summary>
    /// Optional. When set, Buy plays a refusal emote on failure and the NPC's default emote on
    /// success.
    /// </summary>
    public Npc parentNpc;
    public SyncedNumVarStat costStat;
    public bool usePlatinumCost;

    protected Transform canvasTrans;
    protected Text topText;

    [HideInInspector] public bool isOnSale = false;
    protected Color saleColor = new Color(1f, 0f, 0.3f);
    protected float saleChance = 0.15f;

    private static NumVarStatMod _saleMod;

    /// <summary>
    /// Floors the stat's current value, so a value of 37.9 is shown and charged as 37.
    /// </summary>
    public int Cost
    {
        get { return Mathf.FloorToInt(costStat.CurrentValue); }
    }
    /// <summary>
    /// Created on first access and then shared by every StoreItem instance: one additive modifier
    /// with value -25.
    /// </summary>
    protected static NumVarStatMod SaleMod
    {
        get
        {
            if (_saleMod == null)
                _saleMod = new NumVarStatMod("StoreItemSale", -25f, statReason: VarStatModType.Additive);

            return _saleMod;
        }
    }

    public Animator anim;

    /// <summary>
    /// Players in the trigger who may buy. Update scans this list each frame, and HideSelf empties
    /// it.
    /// </summary>
    protected List<Player> shoppers = new List<Player>();
    private Player triggeringPlayer;
    /// <summary>
    /// The alpha and intensity fields below are read once in Awake and become the targets that
    /// ShowSelf fades back up to.
    /// </summary>
    [HideInInspector] public SpriteRenderer itemSpriteRenderer;
    [HideInInspector] public float itemSpriteAlpha;
    [HideInInspector] public SpriteRenderer itemBGSpriteRenderer;
    [HideInInspector] public float itemBGAlpha;
    private Color tempColor;
    [HideInInspector] public Light itemLight;
    [HideInInspector] public float itemLightIntensity;
    [HideInInspector] public Text itemText;
    [HideInInspector] public Text descText;
    [HideInInspector] public Image canvasBG;
    [HideInInspector] public Collider2D promptTrigger;
    private GameObject infoBoxObj;

    /// <summary>
    /// Radius checked for enemies. If any are inside it, the slot hides and shoppers are turned
    /// away.
    /// </summary>
    public float disableRange = 7f;
    /// <summary>
    /// Starts true in Awake and is flipped only by ToggleVisibility. The fade coroutines stop early
    /// once it changes.
    /// </summary>
    private bool visible;

    private GameObject priceMarkerPrefab;
    /// <summary>
    /// Buy sets its text to "x", and UpdatePrice uses that text to tell that the item is sold.
    /// </summary>
    public PriceMarker priceMarker;
    public float priceMarkerYOffset = -1.5f;
    public bool disablePriceMarker;

    [HideInInspector] public float overheadPromptHeight = 1.75f;
    private OverheadPrompt overHeadPrompt;
    public OverheadPrompt CurrentOverheadPrompt
    {
        // Takes a prompt from the pool on first use and keeps it until it is cleared.
        get => overHeadPrompt ?? (overHeadPrompt = PoolManager.GetPoolItem<OverheadPrompt>());
        // Only null has an effect: it hides the held prompt and drops it, so the next get takes a
        // fresh one. Assigning a non-null prompt is ignored.
        set
        {
            if (value == null && overHeadPrompt != null)
            {
                overHeadPrompt.HidePrompt(string.Empty);
                overHeadPrompt = null;
            }
        }
    }

    public delegate void BalanceCheckEvent(Player p, StoreItem storeItem);
    /// <summary>
    /// Invoked at the start of Buy, before affordability is checked.
    /// </summary>
    public static BalanceCheckEvent globalBalanceCheckEventHandlers;

    public delegate void BuyEventHandler(Player p, StoreItem storeItem);
    public BuyEventHandler buyEventHandlers;
    public static BuyEventHandler globalBuyEventHandlers;

    /// <summary>
    /// Handlers receive the cost by ref and can raise or lower what is actually withdrawn.
    /// </summary>
    public delegate void GlobalPreBuyEvent(Player p, StoreItem storeItem, ref int finalCost);
    public static GlobalPreBuyEvent globalPreBuyEventHandlers;
    public virtual void Awake()
    {
        anim = GetComponent<Animator>();
        // ItemIcon, ItemSprite, ItemLight and ItemInteractTrigger must exist as children, because
        // GetComponent on a missing child throws here.
        itemSpriteRenderer = transform.Find("ItemIcon").GetComponent<SpriteRenderer>();
        itemSpriteAlpha = itemSpriteRenderer.color.a;
        itemBGSpriteRenderer = transform.Find("ItemSprite").GetComponent<SpriteRenderer>();
        itemBGAlpha = itemBGSpriteRenderer.color.a;
        itemLight = transform.Find("ItemLight").GetComponent<Light>();
        itemLightIntensity = itemLight.intensity;
        visible = true;
        promptTrigger = transform.Find("ItemInteractTrigger").GetComponent<Collider2D>();
        // Everything under Canvas is optional, and each part is cached only if it is found.
        canvasTrans = transform.Find("Canvas");
        if (canvasTrans != null)
        {
            Transform obj = canvasTrans.Find("TopText");
            if (obj != null)
                TextManager.SetUITextByScale(topText = obj.GetComponent<Text>());

            obj = canvasTrans.Find("InfoContainer/InfoGroup/ItemName");
            if (obj != null)
                TextManager.SetUITextByScale(itemText = obj.GetComponent<Text>());

            obj = canvasTrans.Find("InfoContainer/InfoGroup/DescText");
            if (obj != null)
                TextManager.SetUITextByScale(descText = obj.GetComponent<Text>());

            obj = canvasTrans.Find("InfoContainer/InfoGroup/BGImage");
            if (obj != null)
                canvasBG = obj.GetComponent<Image>();

            obj = canvasTrans.Find("InfoContainer");
            if (obj != null)
                infoBoxObj = obj.gameObject;
        }
        // Starts with the top text shown and the info box hidden.
        ToggleItemInfo(false);

        // Loaded here because Start uses the prefab to spawn the marker.
        priceMarkerPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Store/PriceMarker.prefab");
    }

    /// <summary>
    /// Does nothing if there is no marker or the item is already sold. forceTopText replaces the
    /// top line only when a top text exists. The marker then shows the current floored Cost.
    /// </summary>
    public void UpdatePrice(string forceTopText = null)
    {
        // Don't update sold items
        if (priceMarker == null || priceMarker.GetText() == "x")
            return;

        if (topText != null && forceTopText != null)
            topText.text = forceTopText;
        priceMarker.SetText(Cost.ToString());
    }

    public virtual void Start()
    {
        // The marker sits under the item's parent at a vertical offset. For an item at y = 4 with
        // the default offset of -1.5, the marker appears at y = 2.5.
        Vector2 markerPosition = transform.position;
        markerPosition.y += priceMarkerYOffset;

        priceMarker = Globals.ChaosInst<PriceMarker>(priceMarkerPrefab, transform.parent, markerPosition);
        priceMarker.SetText(Cost.ToString());
        priceMarker.PlatinumMarker = usePlatinumCost;

        // The marker is still created when disabled, so Buy and UpdatePrice always have one to
        // work with.
        if (disablePriceMarker)
            priceMarker.gameObject.SetActive(false);
    }

    /// <summary>
    /// Treats the argument as a hide request. When it equals the current visibility, visibility
    /// flips: true while visible starts HideSelf, and false while hidden starts ShowSelf. Otherwise
    /// nothing happens, so a new coroutine is not started every frame.
    /// </summary>
    private void ToggleVisibility(bool status)
    {
        if (visible != status)
        {
            return;
        }
        visible = !visible;
        if (visible)
        {
            StartCoroutine(ShowSelf());
        }
        else
        {
            StartCoroutine(HideSelf());
        }
    }
    /// <summary>
    /// Re-enables colliders and fades UI graphics to full over one second. Sprite alphas then rise
    /// by 1 per second and the light by 2 per second, each clamped to its stored target. For
    /// example, an alpha target of 0.8 takes about 0.8 s from zero, and a light target of 3 takes
    /// 1.5 s.
    /// </summary>
    private IEnumerator ShowSelf()
    {
        Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D col in colliders)
        {
            col.enabled = true;
        }

        Graphic[] graphics = GetComponentsInChildren<Graphic>();
        foreach (Graphic graphic in graphics)
        {
            graphic.CrossFadeAlpha(1f, 1f, false);
        }
        bool transitionComplete = false;
        // Checking visible lets a HideSelf that starts partway through take over without both
        // coroutines fighting over the values.
        while (visible && !transitionComplete)
        {
            transitionComplete = true;
            if (itemSpriteRenderer.color.a < itemSpriteAlpha)
            {
                tempColor = itemSpriteRenderer.color;
                tempColor.a += Time.deltaTime;
                itemSpriteRenderer.color = tempColor;
                transitionComplete = false;
            }
            else
            {
                tempColor = itemSpriteRenderer.color;
                tempColor.a = itemSpriteAlpha;
                itemSpriteRenderer.color = tempColor;
            }
            if (itemBGSpriteRenderer.color.a < itemBGAlpha)
            {
                tempColor = itemBGSpriteRenderer.color;
                tempColor.a += Time.deltaTime;
                itemBGSpriteRenderer.color = tempColor;
                transitionComplete = false;
            }
            else
            {
                tempColor = itemBGSpriteRenderer.color;
                tempColor.a = itemBGAlpha;
                itemBGSpriteRenderer.color = tempColor;
            }
            if (itemLight.intensity < itemLightIntensity)
            {
                itemLight.intensity += Time.deltaTime * 2f;
                transitionComplete = false;
            }
            else
            {
                itemLight.intensity = itemLightIntensity;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Drops all shoppers and the prompt, and disables colliders so trigger callbacks stop. It then
    /// fades graphics, sprites and light downward at the same rates that ShowSelf raises them.
    /// </summary>
    private IEnumerator HideSelf()
    {
        shoppers.Clear();
        CurrentOverheadPrompt = null;
        Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D col in colliders)
        {
            col.enabled = false;
        }

        Graphic[] graphics = GetComponentsInChildren<Graphic>();
        foreach (Graphic graphic in graphics)
        {
            graphic.CrossFadeAlpha(0f, 1f, false);
        }
        bool transitionComplete = false;
        while (!visible && !transitionComplete)
        {
            transitionComplete = true;
            if (itemSpriteRenderer.color.a > 0f)
            {
                tempColor = itemSpriteRenderer.color;
                tempColor.a -= Time.deltaTime;
                itemSpriteRenderer.color = tempColor;
                transitionComplete = false;
            }
            if (itemBGSpriteRenderer.color.a > 0f)
            {
                tempColor = itemBGSpriteRenderer.color;
                tempColor.a -= Time.deltaTime;
                itemBGSpriteRenderer.color = tempColor;
                transitionComplete = false;
            }
            if (itemLight.intensity > 0f)
            {
                itemLight.intensity -= Time.deltaTime * 2f;
                transitionComplete = false;
            }
            yield return null;
        }
    }

    public virtual void Update()
    {
        // Counts enemies in range each frame. The result becomes a hide request for
        // ToggleVisibility.
        ToggleVisibility(Entity.GetAllTargetsInRange(GameController.enemies, transform.position, disableRange).Count > 0);
        if (shoppers.Count == 0)
        {
            return;
        }

        // Removals are collected and applied after the loop, because removing from a list during
        // foreach throws InvalidOperationException.
        List<Player> expiredShoppers = new List<Player>();
        foreach (Player shopper in shoppers)
        {
            if (shopper == null)
            {
                expiredShoppers.Add(shopper);
                continue;
            }
            if (shopper.inputDevice.GetButtonDown("Interact"))
            {
                // Buying is allowed only when the player's state name contains Idle or Run. The
                // player is returned to the default state before Buy.
                if (shopper.fsm.currentStateName.Contains("Idle") || shopper.fsm.currentStateName.Contains("Run"))
                {
                    shopper.fsm.QueueChangeState(shopper.fsm.defaultStateName);
                    Buy(shopper);
                    // Ends the scan after a purchase, so at most one purchase happens per frame
                    // and the remaining shoppers skip the distance check this frame.
                    break;
                }
            }
            // The squared distance is compared with 10, so a shopper more than about 3.16 units
            // away is dropped.
            if (Vector2.SqrMagnitude(shopper.hurtBoxTransform.position - transform.position) > 10f)
            {
                expiredShoppers.Add(shopper);
                continue;
            }
        }

        foreach (Player expiredShopper in expiredShoppers)
        {
            RemoveShopper(expiredShopper);
        }
    }

    /// <summary>
    /// Affordability is checked against Cost before the pre-buy handlers run. For example, with a
    /// wallet of 45 and a cost of 50 the purchase fails even if a handler would discount it to 40.
    /// With a wallet of 60, the same handler leads to a withdrawal of 40. The sound and the spent
    /// stat apply only when the final cost is above zero.
    /// </summary>
    public virtual bool Buy(Player givenPlayer)
    {
        AnnounceBalanceCheckEvent(givenPlayer, this);

        // Can't afford the item
        if (Player.goldWallet.balance < Cost)
        {
            // Play error noise
            SoundManager.PlayAudio("MenuError");

            if (parentNpc != null)
                parentNpc.PlayEmote(EmoteType.No);

            return false;
        }

        int trueCost = Cost;
        AnnouncePreBuyEvent(givenPlayer, this, ref trueCost);
        Player.goldWallet.Withdraw(trueCost);

        if (trueCost > 0)
        {
            SoundManager.PlayAudio("MenuBuy");
            HandleGoldEndStat(givenPlayer);
        }

        CurrentOverheadPrompt = null;
        priceMarker.SetText("x");

        AnnounceBuyEvent(givenPlayer, this);

        if (parentNpc != null)
            parentNpc.PlayDefaultEmote();

        return true;
    }

    /// <summary>
    /// The three Announce methods invoke each delegate only when it has at least one handler.
    /// </summary>
    public void AnnounceBalanceCheckEvent(Player player, StoreItem storeItem)
    {
        if(globalBalanceCheckEventHandlers != null)
        {
            globalBalanceCheckEventHandlers(player, storeItem);
        }
    }
    public void AnnouncePreBuyEvent(Player player, StoreItem storeItem, ref int finalCost)
    {
        if (globalPreBuyEventHandlers != null)
        {
            globalPreBuyEventHandlers(player, storeItem, ref finalCost);
        }
    }
    /// <summary>
    /// Per-item handlers run before the global ones.
    /// </summary>
    public void AnnounceBuyEvent(Player player, StoreItem storeItem)
    {
        if (buyEventHandlers != null)
        {
            buyEventHandlers(player, storeItem);
        }
        if (globalBuyEventHandlers != null)
        {
            globalBuyEventHandlers(player, storeItem);
        }
    }

    /// <summary>
    /// Adds Cost to the given player's Spent end-game stat. Does nothing when no player is given.
    /// </summary>
    public virtual void HandleGoldEndStat(Player givenPlayer = null)
    {
        // Sync stats
        if (givenPlayer != null)
        {
            givenPlayer.stats.ModifyValue(PlayerEndStats.Stat.Spent, Cost);
        }
    }

    /// <summary>
    /// Removing a player who is not in the list does nothing. The prompt is cleared only when no
    /// shoppers remain, but the info box is hidden in both cases.
    /// </summary>
    public void RemoveShopper(Player shopper)
    {
        shoppers.Remove(shopper);
        if (shoppers.Count == 0)
        {
            CurrentOverheadPrompt = null;
        }
        ToggleItemInfo(false);
    }

    /// <summary>
    /// The top text is shown only when info is hidden. The info container is used when present;
    /// otherwise only the item name text is toggled.
    /// </summary>
    public void ToggleItemInfo(bool status = true)
    {
        if (topText != null)
            topText.enabled = !status;

        if (infoBoxObj != null)
            infoBoxObj.SetActive(status);
        else if (itemText != null)
            itemText.enabled = status;
    }

    public void SetCanvasStatus(bool status)
    {
        if (canvasTrans != null)
            canvasTrans.gameObject.SetActive(status);
    }

    public void SetPriceMarkerStatus(bool status)
    {
        if (priceMarker != null)
            priceMarker.gameObject.SetActive(!status);
    }
    public void SetPromptTriggerStatus(bool status)
    {
        if (promptTrigger != null)
            promptTrigger.gameObject.SetActive(status);
    }

    public void SetLightStatus(bool status)
    {
        if (itemLight != null)
            itemLight.gameObject.SetActive(status);
    }

    /// <summary>
    /// Negative values let any player buy. A value of zero or more limits buying to that playerID,
    /// as PlayerIsValid checks.
    /// </summary>
    protected int allowedShopperID = -1;
    public void SetAllowedPlayerID(int givenID)
    {
        allowedShopperID = givenID;
    }

    /// <summary>
    /// Runs every physics step while something overlaps the trigger, so the shopper list and prompt
    /// are refreshed continuously.
    /// </summary>
    private void OnTriggerStay2D(Collider2D col)
    {
        // While enemies are near, an overlap is handled as if the player left.
        if (Entity.GetAllTargetsInRange(GameController.enemies, transform.position, disableRange).Count > 0)
        {
            OnTriggerExit2D(col);
            return;
        }

        // Only a player's floor-contact collider counts. The Player component is taken from its
        // parent.
        if (col.gameObject.name == "AllyFloorContact" && col.gameObject.tag == "Player")
        {
            triggeringPlayer = col.transform.parent.gameObject.GetComponent<Player>();
            if (!PlayerIsValid(triggeringPlayer))
            {
                return;
            }
            if (triggeringPlayer.fsm.currentStateName.Contains("Dead"))
            {
                RemoveShopper(triggeringPlayer);
                return;
            }
            // The check keeps one entry per player despite repeated stay callbacks.
            if (!shoppers.Contains(triggeringPlayer))
            {
                shoppers.Add(triggeringPlayer);
            }

            // Re-initialized on each call with the triggering player's input scheme, so the last
            // player processed sets the button shown.
            CurrentOverheadPrompt.Initialize(transform, triggeringPlayer.inputDevice.inputScheme, overheadPromptHeight);
            CurrentOverheadPrompt.DisplayPrompt("Interact");

            ToggleItemInfo(true);
        }
    }
    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyFloorContact" && col.gameObject.tag == "Player")
        {
            triggeringPlayer = col.transform.parent.gameObject.GetComponent<Player>();
            if (!PlayerIsValid(triggeringPlayer))
            {
                return;
            }

            RemoveShopper(triggeringPlayer);
        }
    }

    private bool PlayerIsValid(Player givenPlayer)
    {
        return givenPlayer != null && (allowedShopperID < 0 || givenPlayer.playerID == allowedShopperID);
    }
}
