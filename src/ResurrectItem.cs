/*
 * Base resurrection item. ResurrectPlayer resets the parent player with resHealthValue health,
 * which is 0.25 unless a subclass changes it. It then looks for another player not in the "Dead"
 * state, moves next to them with an ally portal, and removes the item from the inventory through
 * HandleReset. Subclasses override IsAvailable and HandleReset to add their own conditions and
 * costs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResurrectItem : Item {
    public int priority;
    protected Player otherPlayer;
    protected float resHealthValue = 0.25f;

    public virtual bool IsAvailable {
        get {
            return true;
        }
    }

    public virtual void ResurrectPlayer() {
        if (SetParentAsPlayer()) {
            this.parentPlayer.ResetPlayer(false, false, true, true, this.resHealthValue);
            this.FindOtherPlayer();
            this.TeleportToOtherPlayer();
        }
        // HandleReset runs even when the parent is not a player, so the item is consumed either
        // way.
        this.HandleReset();
    }

    public virtual void FindOtherPlayer() {
        this.otherPlayer = null;
        Player[] list = GameController.activePlayers;
        foreach (Player player in list) {
            // The first other player who is not in the "Dead" state is chosen; if there is none,
            // otherPlayer stays null and the teleport is skipped.
            if (player.playerID != this.parentPlayer.playerID && player.fsm.currentStateName != "Dead") {
                this.otherPlayer = player;
                return;
            }
        }
    }

    public virtual void TeleportToOtherPlayer() {
        if (this.otherPlayer != null) {
            // If TeleportToArea reports failure, the position is set directly so the player still
            // ends up at the ally.
            if (!this.parentPlayer.TeleportToArea(this.otherPlayer.transform.position, false, true, false)) {
                this.parentPlayer.transform.position = this.otherPlayer.transform.position;
            }
            Player.SpawnAllyPortal(this.parentPlayer.transform.position, 1f, true);
        }
    }

    public virtual void HandleReset() {
        if (this.parentEntity != null) {
            this.parentEntity.inventory.RemoveItem(ID, true, true);
        }
    }
}
