/*
 * Switches background music to the PlayerRoom track after base exit handling.
 */
using UnityEngine;

public class PlayerRoomTutorialNpc : Npc
{
  public override void Exiting()
  {
    base.Exiting();

    SoundManager.PlayBGM("PlayerRoom");
  }
}
