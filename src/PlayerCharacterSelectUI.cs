/*
 * Runs one player's join panel. It waits for a Cancel or Confirm press from any device and claims
 * the pressing controller through InputController. On a later frame it spawns the player for that
 * device and closes itself. Awake caches the child UI elements and leaves the panel inactive until
 * Activate, which shows the join prompt when no device has been claimed. DisplayJoinPrompt keeps
 * inputDeviceClaimed in step with which prompt is shown, and ReleaseInputDevice undoes a claim and
 * brings the prompt back.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerCharacterSelectUI : MonoBehaviour 
{
	private Image[] buildImages;
	private int curBuildIndex;
	private int maxBuildCount;
	private Text buildName;
	private Text buildTitle;
	private Text buildSkill1Name;
	private Text buildSkill2Name;
	private Image buildSkill1Image;
	private Image buildSkill2Image;
	private Image startPromptImage;
	
	public int playerID = 0;
	private GameObject joinPrompt;
	private Image joinPromptImage;
	private Image joinPromptBG;
	private GameObject characterSelector;
	
	private ChaosInputDevice playerInputDev = null;
	
	private Player player;
	
	private bool lockDirInput = false;
	
	public bool activated = false;
	public bool inputDeviceClaimed = false;
	
	private Rewired.Controller currentController = null;
	
	private void Awake()
	{
		activated = false;
		inputDeviceClaimed = false;

		playerInputDev = null;
		currentController = null;

		// The five build slots must exist as children named Build0 to Build4, or the lookup in the
		// loop below throws.
		maxBuildCount = 5;
		
		buildImages = new Image[maxBuildCount];
		
		// initialize UI references
		
		joinPrompt = transform.Find("JoinPrompt").gameObject;
		
		TextManager.AddUIRef("startPrompt-pressToJoin", joinPrompt.transform.Find("Text").GetComponent<Text>(), true);
		
		joinPromptImage = joinPrompt.transform.Find("Text/GamepadButton").GetComponent<Image>();
		
		joinPromptBG = GetComponent<Image>();
		
		characterSelector = transform.Find("CharacterSelector").gameObject;
		
		buildName = transform.Find("CharacterSelector/Name").GetComponent<Text>();
		
		buildTitle = transform.Find("CharacterSelector/Title").GetComponent<Text>();
		
		buildSkill1Name = transform.Find("CharacterSelector/Skill1Name").GetComponent<Text>();

		buildSkill2Name = transform.Find("CharacterSelector/Skill2Name").GetComponent<Text>();

		buildSkill1Image = transform.Find("CharacterSelector/Skill1Icon/Image").GetComponent<Image>();
		buildSkill2Image = transform.Find("CharacterSelector/Skill2Icon/Image").GetComponent<Image>();
		
		
		startPromptImage = transform.Find("CharacterSelector/StartPrompt/GamepadButton").GetComponent<Image>();
		
		for (int i = 0; i < maxBuildCount; i++)
		{
			buildImages[i] = transform.Find("CharacterSelector/Build" + i).GetComponent<Image>(); 
			// Each slot gets its own copy of its material, so changing one slot's material
			// properties doesn't change the other slots that shared the original.
			buildImages[i].material = new Material(buildImages[i].material);
		}
		
		
		gameObject.SetActive(false);
	}
	
	private bool ClaimInputDevice()
	{
		// With nothing pressed there is nothing to claim.
		if (currentController == null)
			return false;
		
		playerInputDev = InputController.ClaimController(playerID, currentController);
		
		// A refused claim clears currentController so the next frame polls again.
		if (playerInputDev == null)
		{
			currentController = null;
			return false;
		}
		else
		{
			// The start prompt now shows the Confirm button for the claimed device's input scheme.
			startPromptImage.sprite = GameUI.GetInputSprite(playerInputDev.inputScheme, "Confirm");
			
			SoundManager.PlayAudio("Equip");
			DisplayJoinPrompt(false);
			return true;
		}
	}
	
	private void ReleaseInputDevice()
	{
		InputController.ReleaseControllers(playerInputDev);
		playerInputDev = null;
		currentController = null;
		DisplayJoinPrompt();
	}
	
	private void DisplayJoinPrompt(bool enable = true)
	{
		if (enable)
		{
			inputDeviceClaimed = false;
			joinPromptBG.enabled = true;
			joinPrompt.SetActive(true);
			characterSelector.SetActive(false);
			
			joinPromptImage.sprite = GameUI.GetInputSprite(ChaosInputDevice.InputScheme.Gamepad, "Confirm");
		}
		else
		{
			inputDeviceClaimed = true;
			joinPromptBG.enabled = false;
			joinPrompt.SetActive(false);
		}
			
	}
	
	private void Update() 
	{
		if (!activated || LoadingScreen.loading)
			return;
		
		// A claimed device with controllers moves straight on to spawning below; until then the
		// panel keeps polling and returns early.
		if (playerInputDev != null && playerInputDev.controllerCount > 0)
		{
			playerInputDev.SetPlayer(player);
		}
		else
		{
			// need to cancel before confirming in this order so that if the player presses START and A on the same frame
			// to enter the game it will cancel the controller select phase
			currentController = InputController.GetAnyDeviceButtonDown("Cancel");
			
			// cancelling in a single player game goes back to the title screen
			if (currentController != null && !GameController.coopOn && !GameController.pvpOn)
			{
				GameController.LoadLevel("TitleScreen");
			}
			else
			{
				// find out if any button is pressed (has to be confirm button)
				currentController = InputController.GetAnyDeviceButtonDown("Confirm");
				
				// Claiming doesn't spawn anything; spawning happens on a later frame, once the
				// device reports at least one controller.
				if (currentController != null)
					ClaimInputDevice();
			}
			
			return;
		}
		
		SpawnPlayer();
		Disable();
	}
	
	public void SpawnPlayer()
	{
		// The spawned player is bound to this panel's input device.
		player = Player.Spawn(playerInputDev);
		player.AssignPlayerID(playerID);
		Player.UpdateActivePlayers();
		SoundManager.PlayAudio("Equip");
		
		// The joined flag follows the ID the player holds after assignment, and CharacterSelectUI
		// reads these flags so it doesn't reopen this panel.
		if (player.playerID == 0)
		{
			GameController.p1Joined = true;
		}
		else
		{
			GameController.p2Joined = true;
		}
		
		if (GameController.p1Joined || GameController.p2Joined)
		{
			// try to teleport to the partner 
			if (!player.TeleportToPartner())
			{
				player.TeleportToPartner();
				PoolManager.GetPoolItem<AnimEffect>("TeleportEffect").Play(player.transform.position);
			}
		}
		
	}
	
	public void Activate()
	{
		// Activating again after a claim skips the join prompt.
		DisplayJoinPrompt(playerInputDev == null);
		gameObject.SetActive(true);
		activated = true;
	}
	
	public void Disable(bool releaseInputDevice = false)
	{
		// By default the claimed device stays assigned; pass true to free it and show the join
		// prompt again.
		if (releaseInputDevice)
			ReleaseInputDevice();
		
		gameObject.SetActive(false);
		activated = false;
	}
	

}
