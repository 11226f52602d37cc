/*
 * Optional combat challenge offered by an NPC: a player inside its trigger becomes the interactor,
 * and Interact opens a question box that describes the challenge type and pauses that player.
 * Confirming hides the NPC and activates the challenge room; SkillRemoval strips spells, and
 * NoDamage records who was already dead. While someone is in range, every Update re-derives the
 * status from the survival rooms: Failed restores skills and destroys the merchant, Completed
 * restores skills, shows the NPC, spawns a reward chest and disables the component. Enemies within
 * 8 units cancel the interaction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeMerchant : MonoBehaviour
{
	public ChallengeMerchant.ChallengeType challengeType;

	/// <summary>
	/// Awake sets this to NotStarted; afterwards only Update overwrites it, from
	/// CheckChallengeStatus.
	/// </summary>
	public ChallengeMerchant.ChallengeStatus status;

	/// <summary>
	/// An empty string keeps the chest's own loot table.
	/// </summary>
	public string rewardLootTableName = "TreasureChestChallenge";

	private Text challengeTypeText;

	private GameObject spriteObject;

	private GameObject questionBox;

	private GameObject minimapBox;

	private Image acceptIconImage;

	private Image refuseIconImage;

	private CircleCollider2D[] circColliders;

	private ChaosInputDevice currentInput;

	private Player playerScript;

	private GameObject challengeRoom;

	private SurvivalRoom[] survivalRooms;

	private bool skillsRemoved;

	/// <summary>
	/// Indexed like GameController.activePlayers; only filled on a NoDamage confirm, and only read
	/// for NoDamage.
	/// </summary>
	private bool[] playerDead;

	/// <summary>
	/// This flag and playerExit are set from outside as alternatives to the Confirm and Cancel
	/// buttons.
	/// </summary>
	private bool playerConfirm;

	private bool playerExit;

	/// <summary>
	/// Keyed by slot + playerID * Player.maxSkillCount; with a max of 4, player 1's slot 2 is
	/// stored under key 6.
	/// </summary>
	private Dictionary<int, Player.SkillState> removedSkills = new Dictionary<int, Player.SkillState>();

	public ChallengeMerchant()
	{
	}

	private void Awake()
	{
		// These child paths must exist under the merchant, since each lookup is dereferenced
		// directly.
		this.spriteObject = this.transform.Find("Sprite").gameObject;
		this.questionBox = this.transform.Find("Canvas/QuestionBox").gameObject;
		this.acceptIconImage = this.questionBox.transform.Find("Accept/AcceptButton").GetComponent<Image>();
		this.refuseIconImage = this.questionBox.transform.Find("Refuse/RefuseButton").GetComponent<Image>();
		this.challengeTypeText = this.questionBox.transform.Find("ChallengeTypeText").GetComponent<Text>();
		this.circColliders = base.GetComponentsInChildren<CircleCollider2D>();
		this.currentInput = null;
		this.status = ChallengeMerchant.ChallengeStatus.NotStarted;
	}

	private void Start()
	{
		// Rooms are collected before ChallengeRoom is deactivated, because GetComponentsInChildren
		// skips inactive objects by default.
		this.survivalRooms = base.GetComponentsInChildren<SurvivalRoom>();
		this.challengeRoom = this.transform.Find("ChallengeRoom").gameObject;
		this.challengeRoom.SetActive(false);
		this.minimapBox = this.transform.Find("MinimapBox").gameObject;
	}

	private void SetUIButtonsToMatchInputDev()
	{
		if (this.playerScript.IsKeyboardInput)
		{
			this.acceptIconImage.sprite = GameUI.KeyboardKeyIcons["Space"];
			this.refuseIconImage.sprite = GameUI.KeyboardKeyIcons["Escape"];
		}
		else
		{
			this.acceptIconImage.sprite = GameUI.UIButtonIcons["GamepadButtonGreen"];
			this.refuseIconImage.sprite = GameUI.UIButtonIcons["GamepadButtonRed"];
		}
	}

	private void Update()
	{
		// With no interacting player nothing runs, so the status is only re-evaluated while
		// someone stands in the trigger.
		if (this.currentInput == null)
		{
			return;
		}
		this.status = this.CheckChallengeStatus();
		ChallengeMerchant.ChallengeStatus challengeStatus = this.status;
		if (challengeStatus != ChallengeMerchant.ChallengeStatus.NotStarted)
		{
			if (challengeStatus != ChallengeMerchant.ChallengeStatus.Completed)
			{
				if (challengeStatus == ChallengeMerchant.ChallengeStatus.Failed)
				{
					SoundManager.PlayAudio("MenuError", 1f, false, -1f, -1f);
					if (this.challengeType == ChallengeMerchant.ChallengeType.SkillRemoval)
					{
						this.EditPlayerSkills(false);
					}
					// Destroying the merchant also destroys its children, challenge room included;
					// no reward is given.
					UnityEngine.Object.Destroy(base.gameObject);
				}
			}
			else
			{
				this.HandleChallengeComplete();
			}
		}
		else
		{
			// A dead player cannot open the box; the early return keeps Confirm from being read in
			// the same frame that opens it.
			if (this.currentInput.GetButtonDown("Interact") && !this.playerScript.fsm.currentStateName.Contains("Dead"))
			{
				this.playerScript.overheadPrompt.HidePrompt(string.Empty);
				string str = "Take the challenge?\nDefeat ";
				string str1 = "all enemies ";
				switch (this.challengeType)
				{
					case ChallengeMerchant.ChallengeType.StraightSurvival:
					{
						str = string.Concat(str, str1, "!");
						break;
					}
					case ChallengeMerchant.ChallengeType.NoDamage:
					{
						str = string.Concat(str, str1, "without taking damage!");
						break;
					}
					case ChallengeMerchant.ChallengeType.SkillRemoval:
					{
						str = string.Concat(str, str1, "without using spells!");
						break;
					}
				}
				this.challengeTypeText.text = str;
				this.questionBox.SetActive(true);
				this.SetUIButtonsToMatchInputDev();
				this.playerScript.fsm.ChangeState("Paused", false);
				return;
			}
			// Stale confirm and exit requests are dropped while the box is hidden, so they cannot
			// act when it next opens.
			if (!this.questionBox.activeSelf)
			{
				this.playerConfirm = false;
				this.playerExit = false;
			}
		}
		if (this.status == ChallengeMerchant.ChallengeStatus.InProgress)
		{
			// The remaining count is rebroadcast every frame while the challenge is running.
			GameUI.BroadcastNoticeMessage(string.Concat("Enemies: ", this.GetEnemyCount().ToString()), 1f);
		}
		if (this.questionBox.activeSelf)
		{
			if (this.currentInput.GetButtonUp("Confirm") || this.playerConfirm)
			{
				// With includeOverheadImage true the prompt is shown and then immediately hidden,
				// because on is false.
				this.ToggleNPC(false, true);
				this.challengeRoom.SetActive(true);
				if (this.challengeType == ChallengeMerchant.ChallengeType.SkillRemoval)
				{
					this.EditPlayerSkills(true);
				}
				if (this.challengeType == ChallengeMerchant.ChallengeType.NoDamage)
				{
					// Snapshot of players who were already dead, so that they alone do not fail a
					// NoDamage run.
					this.playerDead = new bool[GameController.activePlayers.Length];
					for (int i = 0; i < GameController.activePlayers.Length; i++)
					{
						if (!(GameController.activePlayers[i] != null))
						{
							this.playerDead[i] = false;
						}
						else
						{
							this.playerDead[i] = GameController.activePlayers[i].fsm.currentStateName.Contains("Dead");
						}
					}
				}
				this.playerScript.fsm.ChangeState(this.playerScript.fsm.defaultStateName, false);
				this.questionBox.SetActive(false);
				this.minimapBox.SetActive(false);
			}
			// Cancel only restores the player's state; the challenge stays available.
			if (this.currentInput.GetButtonUp("Cancel") || this.playerExit)
			{
				this.playerScript.fsm.ChangeState(this.playerScript.fsm.defaultStateName, false);
				this.questionBox.SetActive(false);
			}
		}
	}

	private int GetEnemyCount()
	{
		int maxSpawnCycles = 0;
		SurvivalRoom[] survivalRoomArray = this.survivalRooms;
		for (int i = 0; i < survivalRoomArray.Length; i++)
		{
			SurvivalRoom survivalRoom = survivalRoomArray[i];
			EnemyFactory[] enemyFactoryArray = survivalRoom.enemyFactories;
			for (int j = 0; j < enemyFactoryArray.Length; j++)
			{
				EnemyFactory enemyFactory = enemyFactoryArray[j];
				// Remaining spawns are (maxSpawnCycles - currentSpawnCycle) * enemiesPerCycle; a
				// factory at 2 of 5 cycles with 3 per cycle adds 9, and four living enemies make
				// 13.
				maxSpawnCycles = maxSpawnCycles + (enemyFactory.maxSpawnCycles - enemyFactory.currentSpawnCycle) * enemyFactory.enemiesPerCycle;
			}
			// Living enemies are read from an EnemyLocations sibling of each room, which must
			// exist.
			Enemy[] componentsInChildren = survivalRoom.transform.parent.Find("EnemyLocations").GetComponentsInChildren<Enemy>();
			for (int k = 0; k < componentsInChildren.Length; k++)
			{
				if (!componentsInChildren[k].fsm.currentStateName.Contains("Dead"))
				{
					maxSpawnCycles++;
				}
			}
		}
		return maxSpawnCycles;
	}

	private void EditPlayerSkills(bool remove = true)
	{
		Player[] activePlayers;
		Player player;
		// Removal only touches living players and keeps Slash and Dash; restoring covers every
		// non-null player, dead or alive. AssignSkillSlot takes 1-based slots, hence i + 1.
		if (remove)
		{
			activePlayers = GameController.activePlayers;
			foreach (Player activePlayer in activePlayers)
			{
				if (activePlayer != null && !activePlayer.fsm.currentStateName.Contains("Dead"))
				{
					for (int i = 0; i < Player.maxSkillCount; i++)
					{
						int slotKey = i + activePlayer.playerID * Player.maxSkillCount;
						// Empty slots are skipped, so they get no dictionary entry and are not
						// restored.
						if (activePlayer.assignedSkills[i] != null && !(activePlayer.assignedSkills[i].name == "Slash") && !(activePlayer.assignedSkills[i].name == "Dash"))
						{
							this.removedSkills.Add(slotKey, activePlayer.assignedSkills[i]);
							activePlayer.AssignSkillSlot(i + 1, string.Empty, false, false);
						}
					}
					activePlayer.lowerHUD.cooldownUI.RefreshEntries();
				}
			}
		}
		else
		{
			activePlayers = GameController.activePlayers;
			for (int j = 0; j < activePlayers.Length; j++)
			{
				player = activePlayers[j];
				if (player == null)
				{
					continue;
				}
				for (int k = 0; k < Player.maxSkillCount; k++)
				{
					int slotKey = k + player.playerID * Player.maxSkillCount;
					if (this.removedSkills.ContainsKey(slotKey))
					{
						player.AssignSkillSlot(k + 1, this.removedSkills[slotKey].skillID, false, false);
					}
				}
				player.lowerHUD.cooldownUI.RefreshEntries();
			}
		}
	}

	private void HandleChallengeComplete()
	{
		if (this.challengeType == ChallengeMerchant.ChallengeType.SkillRemoval)
		{
			this.EditPlayerSkills(false);
		}
		// With on true and includeOverheadImage false, the NPC reappears without changing the
		// prompt.
		this.ToggleNPC(true, false);
		// The reward chest is spawned 2 units below the merchant.
		TreasureChest component = UnityEngine.Object.Instantiate<GameObject>(ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/TreasureChest.prefab"), base.transform.position + Vector3.down * 2f, Quaternion.identity).GetComponent<TreasureChest>();
		if (this.rewardLootTableName != string.Empty)
		{
			component.lootTableName = this.rewardLootTableName;
		}
		// Disabling stops Update, and OnTriggerStay's enabled check blocks a new interaction.
		base.enabled = false;
	}

	/// <summary>
	/// Reads playerScript, so an interacting player must be set; turning off always hides the
	/// prompt.
	/// </summary>
	private void ToggleNPC(bool on, bool includeOverheadImage = true)
	{
		this.spriteObject.SetActive(on);
		CircleCollider2D[] circleCollider2DArray = this.circColliders;
		for (int i = 0; i < circleCollider2DArray.Length; i++)
		{
			circleCollider2DArray[i].enabled = on;
		}
		if (includeOverheadImage)
		{
			this.playerScript.overheadPrompt.DisplayPrompt("Interact", false, false);
		}
		if (!on)
		{
			this.playerScript.overheadPrompt.HidePrompt(string.Empty);
		}
	}

	private ChallengeMerchant.ChallengeStatus CheckChallengeStatus()
	{
		// Untriggered rooms are skipped. The first triggered room that fails returns Failed, and
		// the first triggered uncleared room returns InProgress. Completed needs at least one
		// triggered room with every triggered room cleared.
		bool anyRoomTriggered = false;
		SurvivalRoom[] survivalRoomArray = this.survivalRooms;
		for (int i = 0; i < survivalRoomArray.Length; i++)
		{
			SurvivalRoom survivalRoom = survivalRoomArray[i];
			if (survivalRoom.triggered)
			{
				anyRoomTriggered = true;
				if (this.challengeType == ChallengeMerchant.ChallengeType.NoDamage)
				{
					for (int j = 0; j < GameController.activePlayers.Length; j++)
					{
						Player player = GameController.activePlayers[j];
						// NoDamage fails on any Hurt state, or on a Dead state for a player who
						// was alive at confirm.
						if (player != null && (player.fsm.currentStateName.Contains("Hurt") || (player.fsm.currentStateName.Contains("Dead") && !this.playerDead[j])))
						{
							return ChallengeMerchant.ChallengeStatus.Failed;
						}
					}
				}
				if (!survivalRoom.CheckPlayers())
				{
					return ChallengeMerchant.ChallengeStatus.Failed;
				}
				if (!survivalRoom.roomCleared)
				{
					return ChallengeMerchant.ChallengeStatus.InProgress;
				}
			}
		}
		if (!anyRoomTriggered)
		{
			return ChallengeMerchant.ChallengeStatus.NotStarted;
		}
		return ChallengeMerchant.ChallengeStatus.Completed;
	}

	private void OnTriggerStay2D(Collider2D col)
	{
		// Enemies within 8 units close the box, restore the player and release the interaction
		// before anyone can be claimed.
		if (Entity.GetAllTargetsInRange(GameController.enemies, base.transform.position, 8f, false, null, null, false, 0).Count > 0)
		{
			if (this.playerScript != null)
			{
				this.playerScript.fsm.ChangeState(this.playerScript.fsm.defaultStateName, false);
			}
			this.questionBox.SetActive(false);
			this.OnTriggerExit2D(col);
			return;
		}
		// A player is only claimed while nobody else holds the merchant; the script comes from
		// GameController.playerScripts by playerID.
		if (col.gameObject.name == "AllyHurtBox" && base.enabled && col.transform.parent.gameObject.GetComponent<Player>() != null && this.currentInput == null)
		{
			this.playerScript = GameController.playerScripts[col.transform.parent.gameObject.GetComponent<Player>().playerID];
			this.currentInput = this.playerScript.inputDevice;
			this.playerScript.overheadPrompt.DisplayPrompt("Interact", false, false);
		}
	}

	private void OnTriggerExit2D(Collider2D col)
	{
		// Only the player currently holding the interaction can release it.
		if (col.gameObject.name == "AllyHurtBox" && col.transform.parent.gameObject.GetComponent<Player>() != null && this.playerScript == GameController.playerScripts[col.transform.parent.gameObject.GetComponent<Player>().playerID])
		{
			this.playerScript.overheadPrompt.HidePrompt(string.Empty);
			this.playerScript = null;
			this.currentInput = null;
		}
	}

	public void PlayerPressedConfirm()
	{
		this.playerConfirm = true;
	}

	public void PlayerPressedExit()
	{
		this.playerExit = true;
	}

	public enum ChallengeStatus
	{
		NotStarted,
		InProgress,
		Completed,
		Failed
	}

	public enum ChallengeType
	{
		StraightSurvival,
		NoDamage,
		SkillRemoval
	}
}
