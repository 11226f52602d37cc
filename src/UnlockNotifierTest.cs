/*
 * Each time a player's floor-contact collider enters this trigger, the fireball spell unlock
 * notice is shown.
 */
using UnityEngine;

public class UnlockNotifierTest : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D col)
    {
        // Both the collider name and the "Player" tag must match.
        if (col.name == "AllyFloorContact" && col.CompareTag("Player"))
        {
            GameController.unlockNotifier.Notify(Player.ShootFireball.staticID, UnlockNotifier.NoticeType.Spell);
        }
    }
}
