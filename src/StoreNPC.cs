/*
 * Runs a shop trigger. Players whose "AllyHurtBox" is inside the trigger are tracked in shoppers.
 * Pressing Interact from an idle or running state pauses that player and loads them into a store
 * UI object, which is looked up by storeName.
 */
using System.Collections.Generic;
using UnityEngine;


public class StoreNPC : MonoBehaviour
{
    internal StoreUI storeUI;
    internal List<Player> shoppers = new List<Player>();

    public string storeName = "SkillStoreUI";

    public void Awake()
    {
        // Only creates the UI when no object with this name exists, so store NPCs with the same
        // storeName share one instance.
        if (GameObject.Find(storeName) == null)
        {
            GameObject storePrefab = ChaosBundle.Get("Assets/Prefabs/UI/" + storeName + ".prefab");
            GameObject _go = GameObject.Instantiate(storePrefab);
            _go.name = storeName;
            storeUI = _go.GetComponent<StoreUI>();
        }
    }

    public void Start()
    {
        // Looked up again in Start so an NPC that found an existing UI in Awake still gets a
        // reference.
        storeUI = GameObject.Find(storeName).GetComponent<StoreUI>();
    }

    public void Update()
    {
        if(shoppers.Count == 0) { return; }
        foreach(Player shopper in shoppers)
        {
            if(shopper.fsm.currentStateName == "Paused") { continue; }
            if(shopper.inputDevice.GetButton("Interact"))
            {
                // Only Idle or Run states (matched by substring) can open the store, which stops
                // re-entry once the player is Paused.
                if (shopper.fsm.currentStateName.Contains("Idle") || shopper.fsm.currentStateName.Contains("Run"))
                {
                    shopper.fsm.ChangeState("Paused");
                    storeUI.Load(shopper);
                }
            }
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyHurtBox" && col.gameObject.tag == "Player")
        {
            Player player = col.transform.parent.gameObject.GetComponent<Player>();
            // Stay fires every physics step, so the Contains check keeps each player in the list
            // once.
            if (!shoppers.Contains(player))
            {
                shoppers.Add(player);
            }
            player.overheadPrompt.DisplayPrompt("Interact", false, false);
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyHurtBox" && col.gameObject.tag == "Player")
        {
            Player player = col.transform.parent.gameObject.GetComponent<Player>();
            // Removing a player that is not in the list leaves it unchanged.
            shoppers.Remove(player);
            player.overheadPrompt.HidePrompt("");
        }
    }
}
