/*
 * Lets a player talk to an NPC. Trigger callbacks pick up a player whose AllyFloorContact collider
 * overlaps, show an overhead prompt, and may start dialog on their own. Update then drops that
 * player once they are beyond maxPlayerRange, turns the sprite toward them, and turns Interact,
 * Confirm and Cancel presses into either Interacted or a request to leave. The player field and
 * playerLeavingDialog are the shared state. Interacted pauses the player, and Exiting, run from
 * Update or the exit trigger, restores the player's default state and rewinds and closes the
 * dialog.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using Rewired.Integration.UnityUI;
using System.Xml.Serialization;
using Chaos;
using System;

public class Npc : MonoBehaviour
{
	[HideInInspector]
	public Player player;
	[HideInInspector]
	public bool playerLeavingDialog;
	[HideInInspector]
	public bool isSpeaking;
	[HideInInspector]
	public SpriteRenderer sprite;
	[HideInInspector]
	public Animator anim;
	[HideInInspector]
	private SpriteRenderer headSpriteRenderer;
	public Sprite headLeftSprite;
	public Sprite headRightSprite;
	public Vector3 headLeftOffset;

	//assign this in the inspector
	public bool autoFacePlayer = true;
	public bool facingRight = true;
	protected float defaultXScale = 1;



	private OverheadPrompt overHeadPrompt;

	/// <summary>
	/// The first read takes a prompt from the pool, and later reads reuse it until it is cleared.
	/// The setter only acts on null: it hides the held prompt and drops the reference, so the next
	/// read pulls a fresh one. Assigning a non-null prompt is ignored.
	/// </summary>
	public OverheadPrompt CurrentOverheadPrompt
	{
		get { return overHeadPrompt ?? (overHeadPrompt = PoolManager.GetPoolItem<OverheadPrompt>()); }
		set
		{
			if (value == null && overHeadPrompt != null)
			{
				overHeadPrompt.HidePrompt();
				overHeadPrompt = null;
			}
		}
	}

	protected float overheadPromptHeight = 2.75f;
	public float overheadPromptXOffset;
	public float overheadPromptYOffset;
	public bool ignoreEnemiesInRange;
	public bool flipAutoX;
	public bool autoTriggerDialog;
	public bool disableAutoTrigger;
	public bool hidePrompt = true;

	/// <summary>
	/// Start may replace this with the object name and then add "-" and the active scene name, so
	/// "Sage" in scene "Town" becomes "Sage-Town".
	/// </summary>
	public string myDialogID = string.Empty;

	public bool appendSceneNameToDialogID = true;
	public float enemyDetectionRange = 8;
	public float maxPlayerRange = 3;

	public Collider2D activationTrigger;
	public bool useObjectNameAsDialogID;
	public bool randomizeDialog;
	/// <summary>
	/// With randomizeDialog, the dialog is split into randomizeCount blocks of
	/// randomDialogMsgLength messages. randomDialogIndex is the first index of the chosen block,
	/// and stays -1 until Start picks one.
	/// </summary>
	public int randomizeCount;
	public int randomDialogMsgLength = 1;
	protected int randomDialogIndex = -1;
	public EmoteType defaultEmote = EmoteType.None;

	public int CurrentDialogIndex
	{
		get { return DialogManager.dialogDict[myDialogID].CurrentIndex; }
		set { DialogManager.dialogDict[myDialogID].CurrentIndex = value; }
	}
	public bool autoDisableNpc;


	public virtual void Awake()
	{
		playerLeavingDialog = false;
		activationTrigger = GetComponent<Collider2D>();
		anim = GetComponent<Animator>();
		overheadPromptHeight = 2.75f;

		var spriteTrans = transform.Find("NpcSprite");

		if (spriteTrans != null)
		{
			sprite = spriteTrans.GetComponent<SpriteRenderer>();
		}

		spriteTrans = transform.Find("NpcHeadSprite");

		if (spriteTrans != null)
		{
			headSpriteRenderer = spriteTrans.GetComponent<SpriteRenderer>();
		}

		defaultXScale = transform.localScale.x;
	}

	public virtual void Start()
	{
		// This runs before myDialogID is replaced or suffixed, so the merchant cases match the ID
		// as set in the inspector.
		SpawnCompassTrigger();
		if (useObjectNameAsDialogID)
		{
			myDialogID = gameObject.name;
		}

		if (appendSceneNameToDialogID)
			myDialogID = $"{myDialogID}-{SceneManager.GetActiveScene().name}";

		if (randomizeDialog)
		{
			// Integer Random.Range excludes its upper bound. For example, a randomizeCount of 3
			// and a length of 2 give a start of 0, 2 or 4.
			randomDialogIndex = UnityEngine.Random.Range(0, randomizeCount) * randomDialogMsgLength;
		}
	}




	int dialogDelayStopwatchID = -1;
	private float dialogDelay = 0.0625f;

	public virtual void Update()
	{
		if (player == null)
			return;

		// Leaving range clears the player and hides the prompt but does not call Exiting.
		if (Vector2.Distance(player.transform.position, transform.position) > maxPlayerRange)
		{
			player = null;
			CurrentOverheadPrompt = null;
			return;
		}

		if (autoFacePlayer)
		{
			FacePlayer();
		}

		// Cancel or a dialog that cannot continue sets this flag, and the exit runs on a later
		// Update.
		if (playerLeavingDialog)
		{
			playerLeavingDialog = false;
			Exiting();
			return;
		}


		if (player.fsm.currentStateName.Contains("Dead"))
			return;

		if (GameUI.dialogManager.IsActive)
		{
			if (DialogManager.currentDialogID == myDialogID && ChaosStopwatch.Check(dialogDelayStopwatchID))
			{
				if (player.inputDevice.GetButtonDown("Confirm") || player.inputDevice.GetButtonDown("Interact"))
				{
					// A true result from HandleDialogDelay consumes the press. Otherwise the press
					// advances the dialog through Interacted.
					if (!HandleDialogDelay())
						Interacted();
				}
				else if (player.inputDevice.GetButtonUp("Cancel"))
				{
					if (!HandleDialogDelay())
						playerLeavingDialog = true;
				}
			}
		}
		else if (!player.fsm.currentStateName.Contains("Paused") && player.inputDevice.GetButtonDown("Interact"))
		{
			if (randomizeDialog)
				CurrentDialogIndex = randomDialogIndex;
			Interacted();
		}
	}

	/// <summary>
	/// Returns true when EndGhostWrite does. It then starts a stopwatch of dialogDelay (0.0625 s),
	/// and Update checks that stopwatch before it reads more dialog input.
	/// </summary>
	public virtual bool HandleDialogDelay()
	{
		if (GameUI.dialogManager.EndGhostWrite())
		{
			dialogDelayStopwatchID = ChaosStopwatch.Begin(dialogDelay);
			return true;
		}
		return false;
	}

	public virtual void SpawnCompassTrigger()
	{
		Compass.CompassIndicatorType compassType;
		switch (myDialogID)
		{
			case "ItemMerchant":
				compassType = Compass.CompassIndicatorType.ItemMerchant;
				break;
			case "SpellMerchant":
				compassType = Compass.CompassIndicatorType.SpellMerchant;
				break;
			case "CursedMerchant":
				compassType = Compass.CompassIndicatorType.CursedStore;
				break;
			default:
				return;
		}

		CompassIndicatorTrigger.Spawn(compassType, transform.position, transform);
	}

	/// <summary>
	/// The value 99999 means "use the player's X", so calling this without an argument needs player
	/// to be set. Nothing happens when there is no body sprite or the side is unchanged.
	/// </summary>
	public virtual void FacePlayer(float worldXPos = 99999)
	{
		if (worldXPos == 99999)
		{
			worldXPos = player.transform.position.x;
		}

		if (sprite != null)
		{
			var toFaceRight = worldXPos > transform.position.x;
			if (toFaceRight == facingRight)
				return;
			facingRight = toFaceRight;

			if (headSpriteRenderer != null)
			{
				// Without a dedicated head sprite, the head is mirrored and shifted by
				// headLeftOffset. Turning right subtracts the same offset, so the two moves
				// cancel.
				if (!facingRight)
				{
					if (headLeftSprite != null)
					{
						headSpriteRenderer.sprite = headLeftSprite;
					}
					else
					{
						headSpriteRenderer.transform.localScale = new Vector3(-defaultXScale, 1, 1);
						headSpriteRenderer.transform.position += headLeftOffset;
					}
				}
				else
				{
					if (headRightSprite != null)
					{
						headSpriteRenderer.sprite = headRightSprite;
					}
					else
					{
						headSpriteRenderer.transform.localScale = new Vector3(defaultXScale, 1, 1);
						headSpriteRenderer.transform.position -= headLeftOffset;
					}
				}

			}
			else
			{
				// Facing left sets X scale to -1, and flipAutoX inverts the result.
				Vector3 newScale = !facingRight ? new Vector3(-1, 1, 1) : Vector3.one;

				if (flipAutoX)
					newScale = new Vector3(newScale.x * -1, newScale.y, newScale.z);


				sprite.transform.localScale = newScale;
			}
		}
	}



	public virtual void Interacted()
	{
		if (DialogManager.dialogInProgress && DialogManager.currentDialogID != myDialogID)
			return;

		if (PlayerRoomUI.CurrentUIExists && PlayerRoomUI.CurrentUI.AnyUIOpen)
			return;


		InteractEvent();

		isSpeaking = true;
		// The player is paused before the hook and the dialog display. If
		// HandleConditionalInteraction returns true, the player stays paused until something else
		// restores the state.
		player.fsm.ChangeState("Paused");
		if (hidePrompt)
		{
			CurrentOverheadPrompt = null;
		}



		if (HandleConditionalInteraction())
			return;


		// Once the index passes the block, the conversation ends. With a start of 2 and a length
		// of 2, indexes 2 and 3 are shown and 4 leaves.
		if (randomizeDialog && CurrentDialogIndex > (randomDialogIndex + randomDialogMsgLength - 1))
		{
			playerLeavingDialog = true;
			return;
		}

		if (!GameUI.dialogManager.DisplayDialog(myDialogID, -1, player.playerData.name))
		{
			playerLeavingDialog = true;
			return;
		}
	}

	public virtual void InteractEvent()
	{
	}

	public virtual bool HandleConditionalInteraction()
	{
		return false;
	}

	public virtual void Exiting()
	{
		player.fsm.ChangeState(player.fsm.defaultStateName);
		player = null;
		GameUI.dialogManager.ResetDialog(myDialogID, 0);
		GameUI.dialogManager.Deactivate();

		// After an auto-triggered conversation, auto-trigger stays on only when disableAutoTrigger
		// is false.
		if (autoTriggerDialog)
			autoTriggerDialog = !disableAutoTrigger;

		if (autoDisableNpc)
		{
			activationTrigger.enabled = false;
			enabled = false;
		}
	}


	public virtual void OnTriggerEnter2D(Collider2D col)
	{
		if (!autoTriggerDialog)
			return;

		// Enemies within enemyDetectionRange cancel the interaction. The player is restored and
		// the dialog closed, and the exit handler then clears the prompt if col is the tracked
		// player.
		if (!ignoreEnemiesInRange && Entity.GetAllTargetsInRange(GameController.enemies, transform.position, enemyDetectionRange).Count > 0)
		{
			if (player != null)
			{
				player.fsm.ChangeState(player.fsm.defaultStateName);
				GameUI.dialogManager.Deactivate();
			}
			OnTriggerExit2D(col);
			return;
		}

		// A player is recognised by a child collider named AllyFloorContact whose parent carries
		// Player.
		if (col.gameObject.name == "AllyFloorContact" && col.transform.parent.gameObject.GetComponent<Player>() != null && player == null)
		{//when system is started and another input is triggered while on an NPC
			player = col.transform.parent.gameObject.GetComponent<Player>();


			if (!GameUI.dialogManager.IsActive && !player.fsm.currentStateName.Contains("Paused") && !player.fsm.currentStateName.Contains("Dead"))
			{
				Interacted();
			}
		}
	}

	public void PlayDefaultEmote()
	{
		if (defaultEmote == EmoteType.None)
			return;

		PlayEmote(defaultEmote);
	}

	public void PlayEmote(EmoteType emoteType)
	{
		PoolManager.GetPoolItem<EmoteEmitter>().Emit(emoteType, 1, transform.position + emoteOffset, ParticleEffectOverrides.LayerOverlayDoodad);
	}

	Vector3 emoteOffset = new Vector3(0, 2.75f, 0);
	/// <summary>
	/// This runs on every physics step while the colliders overlap, so the enemy check and the
	/// auto-trigger attempt repeat each step.
	/// </summary>
	public virtual void OnTriggerStay2D(Collider2D col)
	{

		if (!ignoreEnemiesInRange && Entity.GetAllTargetsInRange(GameController.enemies, transform.position, enemyDetectionRange).Count > 0)
		{
			if (player != null)
			{
				player.fsm.ChangeState(player.fsm.defaultStateName);
				GameUI.dialogManager.Deactivate();
			}
			OnTriggerExit2D(col);
			return;
		}


		if (col.gameObject.name == "AllyFloorContact" && col.transform.parent.gameObject.GetComponent<Player>() != null)
		{
			if (autoTriggerDialog)
			{
				if (player == null)
				{
					player = col.transform.parent.gameObject.GetComponent<Player>();
				}

				if (!GameUI.dialogManager.IsActive && !player.fsm.currentStateName.Contains("Paused") && !player.fsm.currentStateName.Contains("Dead"))
				{
					Interacted();
				}
			}

			// The prompt appears only when the player is first assigned here. On the auto-trigger
			// path the player is already set above, so this block is skipped.
			if (player == null)
			{
				player = col.transform.parent.gameObject.GetComponent<Player>();

				CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight + overheadPromptYOffset, overheadPromptXOffset);
				CurrentOverheadPrompt.DisplayPrompt("Interact");
			}
		}
	}

	public void ForcePlayerActivation(Player newPlayer)
	{
		if (player == null)
		{
			player = newPlayer;
		}
		if (!GameUI.dialogManager.IsActive)
		{
			Interacted();
		}
	}

	public virtual void OnTriggerExit2D(Collider2D col)
	{
		if (col.gameObject.name == "AllyFloorContact" && col.transform.parent.gameObject.GetComponent<Player>() != null && player != null && player == col.transform.parent.gameObject.GetComponent<Player>())
		{
			if (isSpeaking && GameUI.dialogManager.IsActive && DialogManager.currentDialogID == myDialogID)
			{
				Exiting();
			}

			CurrentOverheadPrompt = null;

			player = null;
			isSpeaking = false;
		}
	}
}
