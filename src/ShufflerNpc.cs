/*
 * Runs a card-shuffle game. Start spawns five hidden skill store items in a row. Once the player
 * pays with a shuffler token or a random standard skill, the dialog starts a coroutine that
 * gathers the cards to the centre, spins each one around the NPC, assigns them row slots in random
 * order, and reveals them to the paying player. OnCardSelected counts purchases, and after two it
 * hides and unsubscribes the remaining cards. shufflingInProgress and pickingInProgress block
 * interaction while either phase runs. cardShuffleInitiated is never cleared, so each NPC shuffles
 * only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Chaos;
using Chaos.ListExtensions;
using Chaos.ArrayExtensions;

public class ShufflerNpc : Npc
{
  // Static Members ---------------------
  private static Vector2[] localSpawnVectors = new Vector2[5]
  {
    new Vector2(-3f,-1f),
    new Vector2(-1.5f,-1f),
    new Vector2(0f, -1f),
    new Vector2(1.5f, -1f),
    new Vector2(3f, -1f),
  };



  // Constants --------------------------
  private const int CardCount = 5;



  // Private Members --------------------
  private Transform skillItemsTrans;

  /// <summary>
  /// Card i always travels between shuffledVectors[i] and centeredVectors[i].
  /// </summary>
  private SkillStoreItem[] skillItems = new SkillStoreItem[CardCount];

  /// <summary>
  /// Each card's row slot; shuffling this array later reassigns which slot each card returns to.
  /// </summary>
  private Vector2[] shuffledVectors = new Vector2[CardCount];
  private Vector2[] centeredVectors = new Vector2[CardCount];

  private Vector2 currentPosition;

  private SkillStoreItem currentSSItem;

  private NumVarStatMod costOverrideMod = new NumVarStatMod("IgnoreCost", 0, 10, VarStatModType.Override);

  /// <summary>
  /// Picking ends once pickCounter reaches this value.
  /// </summary>
  private int allowedPickCount = 2;
  private int pickCounter;

  private bool shufflingInProgress;
  private bool pickingInProgress;
  private bool cardShuffleInitiated;
  private Player shuffledPlayer;


  // Animation Members ------------
  private ChaosQuickStopwatch lerpStopwatch = new ChaosQuickStopwatch(0.5f);
  /// <summary>
  /// Mirrors lerpStopwatch.IsRunning, so each lerp loop runs one more frame after the 0.5 s
  /// stopwatch stops.
  /// </summary>
  private bool isLerping;

  private WaitForSeconds waitForHideDelay = new WaitForSeconds(0.5f);
  private WaitForSeconds waitForGatherDelay = new WaitForSeconds(0.5f);
  private WaitForSeconds waitForSpinDelay = new WaitForSeconds(0.125f);

  /// <summary>
  /// Throttles the tick sound during spins; SpinCard changes its delay for each tick.
  /// </summary>
  private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.0625f);


  /// <summary>
  /// Set at dialog index 1 and later decides whether the shuffle costs a token or a skill.
  /// </summary>
  private bool playerHasToken;


  public override void Awake()
  {
    base.Awake();

    skillItemsTrans = transform.Find("SkillItems");
  }


  public override void Start()
  {
    base.Start();

    // Every card position is derived from the NPC's position at Start.
    currentPosition = transform.position;

    for (int i = 0; i < CardCount; i++)
    {
      shuffledVectors[i] = currentPosition + localSpawnVectors[i];
      currentSSItem = Globals.ChaosInst<SkillStoreItem>(SkillStoreItem.Prefab, skillItemsTrans, shuffledVectors[i]);

      // Cards start hidden, with no canvas, prompt or light, until the reveal turns the prompt and
      // light back on.
      currentSSItem.rollRadius = 9999f;
      currentSSItem.anim.Play("Hide", -1, 0f);
      currentSSItem.disablePriceMarker = true;
      currentSSItem.SetCanvasStatus(false);
      currentSSItem.SetPromptTriggerStatus(false);
      currentSSItem.SetLightStatus(false);
      currentSSItem.isEmpowered = true;
      currentSSItem.isShufflerItem = true;

      // Removing before adding keeps a single OnCardSelected subscription per card.
      currentSSItem.buyEventHandlers -= OnCardSelected;
      currentSSItem.buyEventHandlers += OnCardSelected;

      skillItems[i] = currentSSItem;

      // All five cards stack on the middle slot, offset 0.0625 apart; for example, card 0 sits
      // 0.125 below it and card 4 sits 0.125 above.
      centeredVectors[i] = currentPosition + localSpawnVectors[2];
      centeredVectors[i].y += (i - 2) * 0.0625f;
    }

    CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.SlotsRoom, transform.position, transform, 1f);
  }


  // Interaction related overrides
  public override void Interacted()
  {
    // Interaction is ignored while cards are shuffling or being picked.
    if (!shufflingInProgress && !pickingInProgress) base.Interacted();
  }



  // Conditional overrides ------------------------------------------------------
  // Note: Always return "false" when using Conditional since that will just stop the pattern's continuation.
  public override bool HandleConditionalInteraction()
  {
    // States
    // 0 :: TokenCheck
    // 1 :: SkillChoice

    switch (DialogManager.dialogDict[myDialogID].CurrentIndex)
    {
      // Once a shuffle has started, the dialog jumps from index 0 to index 4.
      case 0: if (cardShuffleInitiated) DialogManager.dialogDict[myDialogID].CurrentIndex = 4; break;
      case 1:
        {
          // Any missing card sends the dialog to index 5.
          for (int i = 0; i < CardCount; i++) if (skillItems[i] == null) { DialogManager.dialogDict[myDialogID].CurrentIndex = 5; return false; }

          playerHasToken = player.inventory.ContainsItem("TokenShuffler");
          // Without a token the dialog goes to index 2, so the shuffle started there runs with
          // playerHasToken false and takes a skill.
          if (!playerHasToken) { DialogManager.dialogDict[myDialogID].CurrentIndex = 2; return false; }

          break;
        }
      case 2:   // Play Token
        {
          if (!cardShuffleInitiated && player != null)  // Double checking to prevent cards appearing with no player
          {
            InitCardShuffle();
            playerLeavingDialog = true;
            return true;
          }

          break;
        }

      case 3: // Use Skill
        {
          // Unlike index 2, this path also requires the player to have a standard skill to give
          // up.
          if (!cardShuffleInitiated && player != null && player.GetRandomStandardSkill(true, true) != null) // Double checking to prevent cards appearing with no player
          {
            InitCardShuffle();
            playerLeavingDialog = true;
            return true;
          }

          break;
        }
      case 4: { if(!cardShuffleInitiated) { playerLeavingDialog = true; return true; } break; }
      case 5: { if (cardShuffleInitiated) { playerLeavingDialog = true; return true; } break; }
    }

    return false;
  }

  private void InitCardShuffle()
  {
    cardShuffleInitiated = true;
    // The paying player is kept for token removal and card ownership during the coroutine.
    shuffledPlayer = player;

    RunData.miscSlotsRoomFound = true;

    SoundManager.PlayAudio("Shuffler0");
    StartCoroutine(ShuffleCards(playerHasToken));
  }

  // Coroutines ----------------------------------------------------------------------------------
  private IEnumerator ShuffleCards(bool useToken)
  {
    shufflingInProgress = true;


    // Consuming relevant resources
    if (useToken)
      shuffledPlayer.inventory.RemoveItem("TokenShuffler");
    else
      shuffledPlayer.RemoveSkill(player.GetRandomStandardSkill() ?? player.GetRandomStandardSkill(true));


    // Preparing the item for shuffling
    for (int i = 0; i < CardCount; i++)
    {
      currentSSItem = skillItems[i];
      // Missing cards are skipped; the rest get the cost override, a flipped spawn animation, and
      // are restricted to the paying player.
      if (currentSSItem == null) continue;

      currentSSItem.costStat.AddMod(costOverrideMod);
      currentSSItem.anim.Play("SpawnFlipped", -1, 0f);
      currentSSItem.SetAllowedPlayerID(shuffledPlayer.playerID);
    }



    // Starting the shuffling animation-------- Start
    SoundManager.PlayAudioWithDistance("CardSpawn", transform.position);

    yield return waitForHideDelay;

    lerpStopwatch.IsRunning = true;
    isLerping = true;
    SoundManager.PlayAudio("CardShuffle");

    // For 0.5 s each card lerps from its row slot to its stack slot.
    while (isLerping)
    {
      for (int i = 0; i < 5; i++)
        skillItems[i].transform.position = Vector2.Lerp(shuffledVectors[i], centeredVectors[i], lerpStopwatch.TimePercentage);

      isLerping = lerpStopwatch.IsRunning;
      yield return null;
    }
    // Starting the shuffling animation-------- End



    // Spinning the cards-------- Start
    yield return waitForGatherDelay;

    // The first four spins start 0.125 s apart without being awaited, and only the fifth is
    // awaited. With 4 s spins this phase lasts about 4.5 s.
    for (int i = 0; i < 4; i++)
    {
      StartCoroutine(SpinCard(skillItems[i].transform));
      yield return waitForSpinDelay;
    }
    yield return StartCoroutine(SpinCard(skillItems[4].transform));


    // Only the row slots are reordered; the stack positions stay the same.
    shuffledVectors.Shuffle();
    // Spinning the cards-------- End



    // Final placement ---------------- Start
    lerpStopwatch.IsRunning = true;
    // The same 0.5 s stopwatch is restarted to move each card from the stack to its new slot.
    isLerping = true;

    while (isLerping)
    {
      for (int i = 0; i < 5; i++)
      skillItems[i].transform.position = Vector2.Lerp(centeredVectors[i], shuffledVectors[i], lerpStopwatch.TimePercentage);

      isLerping = lerpStopwatch.IsRunning;
      yield return null;
    }
    // Final placement -------End



    for (int i = 0; i < 5; i++)
    {
      currentSSItem = skillItems[i];
      if (currentSSItem == null) continue;

      currentSSItem.overheadPromptHeight = 2.25f;
      currentSSItem.SetPromptTriggerStatus(true);
      currentSSItem.SetLightStatus(true);
      // Each unflip starts at a random normalized time from 0 to 0.125, so the cards don't flip in
      // sync.
      currentSSItem.anim.Play("Unflip", -1, Random.Range(0f, 0.125f));

      SoundManager.PlayAudio("CardSelect");
    }

    // The picking phase still blocks Interacted until OnCardSelected ends it.
    shufflingInProgress = false;
    pickingInProgress = true;
  }

  private IEnumerator SpinCard(Transform givenTrans)
  {
    Vector2 spinVector = Vector2.zero;
    int spinCount = 4;
    // The angle runs from -π/2 to 7.5π, which is 8π or four full turns, and both ends point
    // straight down.
    float minAngle = -Mathf.PI * 0.5f, maxAngle = (2f * spinCount - 0.5f) * Mathf.PI, spinAngle = 0f;


    int spinStopwatchID = ChaosStopwatch.Begin(4f, false);
    bool isSpinning = true;

    // A card's starting radius is the negative of its local y, and the card is drawn at radius + 1
    // from the NPC.
    float minRadius = -givenTrans.localPosition.y;
    float maxRadius = 3f;
    float radiusValue = 0f;



    // All five cards move to the Overlay layer, not only the spinning one, and all are set back to
    // Actor when this spin ends.
    for (int i = 0; i < 5; i++)
    {
      skillItems[i].itemSpriteRenderer.sortingLayerName = "Overlay";
      skillItems[i].itemBGSpriteRenderer.sortingLayerName = "Overlay";
      skillItems[i].standardSR.sortingLayerName = "Overlay";
      skillItems[i].empoweredSR.sortingLayerName = "Overlay";
      skillItems[i].sigSR.sortingLayerName = "Overlay";
    }

    while (isSpinning)
    {
      float spinValue = Globals.GetSmoothLerpValue(ChaosStopwatch.GetTimePercentage(spinStopwatchID));
      spinAngle = Mathf.Lerp(minAngle, maxAngle, spinValue);
      spinVector.x = Mathf.Cos(spinAngle);
      spinVector.y = Mathf.Sin(spinAngle);


      // PingPong(spinValue*4, 1) rises to 1 at 0.25 and 0.75 and falls to 0 at 0.5 and 1, so the
      // radius swings out to 3 twice. Between 0.25 and 0.75 it is kept at least 0.25.
      radiusValue = Mathf.Lerp(minRadius, maxRadius, Mathf.PingPong(spinValue * 4f, 1f));
      if (spinValue > 0.25f && spinValue < 0.75f) radiusValue = Mathf.Clamp(radiusValue, 0.25f, maxRadius);

      if (!audioStopwatch.IsRunning)
      {
        // PingPong(spinValue*2, 1) peaks at mid-spin, and (1+p)²−1 reaches 1 at p≈0.41. Because
        // Lerp clamps, the tick delay falls from 0.2 s to 0.0625 s near the middle and rises again
        // toward the end.
        audioStopwatch.SetDelay(Mathf.Lerp(0.2f, 0.0625f, Mathf.Pow(1f + Mathf.PingPong(spinValue * 2f, 1f), 2f) - 1f));
        SoundManager.PlayAudioWithDistance("CardSelect", transform.position);
      }




      givenTrans.position = currentPosition + spinVector * (radiusValue + 1f);

      // The spin ends when the 4 s stopwatch expires.
      isSpinning = !ChaosStopwatch.Check(spinStopwatchID);
      yield return null;
    }
    for (int i = 0; i < 5; i++)
    {
      skillItems[i].itemSpriteRenderer.sortingLayerName = "Actor";
      skillItems[i].itemBGSpriteRenderer.sortingLayerName = "Actor";
      skillItems[i].standardSR.sortingLayerName = "Actor";
      skillItems[i].empoweredSR.sortingLayerName = "Actor";
      skillItems[i].sigSR.sortingLayerName = "Actor";
    }
  }

  private void OnCardSelected(Player givenPlayer, StoreItem storeItem)
  {
    pickCounter++;
    SoundManager.PlayAudio("Powerup");

    // Each purchase plays a sound, but only the second one closes picking.
    if (pickCounter < allowedPickCount) return;

    pickingInProgress = false;
    // The remaining cards are unsubscribed, lose their prompts and are hidden.
    for (int i = 0; i < 5; i++)
    {
      currentSSItem = skillItems[i];
      if (currentSSItem == null) continue;

      currentSSItem.buyEventHandlers -= OnCardSelected;
      currentSSItem.SetPromptTriggerStatus(false);
      currentSSItem.anim.Play("Hide", -1, 0f);
    }

  }
}
