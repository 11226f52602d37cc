/*
 * Chooses a merchant by speakerID when a player's floor-contact collider enters this trigger. It
 * spawns that merchant only while the merchant's static spawned flag is unset, then raises the
 * flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


/*
 * Prevents the SkillMerchant / ItemMerchant / OutfitMerchant from respawning whenever the player reloads the Lobby.
*/
public class NPCSpawner : MonoBehaviour
{
   public string speakerID;
   private void OnTriggerEnter2D(Collider2D col)
   {
        // The collider's parent must hold a Player component. A speakerID matching none of the
        // three cases does nothing.
        if (col.gameObject.name != "AllyFloorContact" || col.transform.parent.gameObject.GetComponent<Player>() == null)
            return;
        
        if (speakerID == "SpellBook")
        {
            if (SkillStoreItem.tomiSpawned)
                return;
            SkillStoreItem.SpawnTomi();
            SkillStoreItem.tomiSpawned = true;
        }
        else if (speakerID == "Mimic")
        {
            if (ItemStoreItem.mimiSpawned)
                return;
            ItemStoreItem.SpawnMimi();
            ItemStoreItem.mimiSpawned = true;
        }
        else if (speakerID == "Wardrobe")
        {
            if (OutfitStoreItem.wardSpawned)
                return;
            OutfitStoreItem.SpawnWard();
            OutfitStoreItem.wardSpawned = true;
        }
   }
}
