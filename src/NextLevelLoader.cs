/*
 * Handles a level exit. OnTriggerStay2D picks up one available player standing in the trigger,
 * shows an "Interact" prompt and prepares the exit portal. Update drops that player if they die or
 * move more than 2 units away. When they press Interact, Update gathers every active player onto
 * this spot, turns off their falls and hurt boxes, and then either closes the portal or loads the
 * next level. LoadNextLevel works out the next scene from the tier and stage counters when none is
 * set.
 */
using UnityEngine;

public class NextLevelLoader : MonoBehaviour
{
	private float overheadPromptHeight = 2.5f;
	
	public string nextLevelName;
	public bool showLevelSummary;
	
	public ExitPortal exitPortal;
	
	private bool portalEntered;
		
	public bool forceTriggerExit;
	
	private Player player;
	private OverheadPrompt overHeadPrompt;
	public OverheadPrompt CurrentOverheadPrompt
	{
		// The first read takes an OverheadPrompt from the pool and caches it, and later reads
		// reuse it.
		get {return overHeadPrompt ?? (overHeadPrompt = PoolManager.GetPoolItem<OverheadPrompt>());}
		// Only null does anything: it hides and forgets the cached prompt, so the next read
		// fetches a new pool item. Other values are ignored.
		set
		{
			if(value == null && overHeadPrompt != null)
			{
				overHeadPrompt.HidePrompt(string.Empty);
				overHeadPrompt = null;
			}
		}
	}

	public void Awake()
	{
		// With a parent, any exitPortal set in the inspector is replaced by the parent's
		// component, which may be null.
		if(transform.parent != null)
			exitPortal = transform.parent.GetComponent<ExitPortal>();
	}
	
	public virtual void Update()
	{
		if(player == null || portalEntered)
			return;
		
		// Keeps the player only within 2 units; for example, at 2.3 units they are released and
		// the prompt is hidden.
		if(player.IsDead || Vector2.Distance(player.transform.position, transform.position) > 2.0f)
		{
			player = null;
			CurrentOverheadPrompt = null;
			if(exitPortal != null)
				exitPortal.Deactivate();
			return;
		}
		
		if(!(player.IsAvailable && player.inputDevice.GetButtonDown("Interact")))
			return;
		
		CurrentOverheadPrompt = null;
		
		// Moves every active player, not just the one who pressed Interact, so the whole party
		// leaves together.
		foreach(Player p in GameController.activePlayers)
		{
			p.transform.position = transform.position;
			p.fall.ignoreFall.AddMod(new BoolVarStatMod("LevelLoad",true));
			p.hurtBoxObj.SetActive(false);
		}
		
		// With a portal, nothing loads here; only the portal's close is requested.
		if(exitPortal != null)
		{
			exitPortal.Deactivate();
			exitPortal.Close();
		}
		else
			LoadNextLevel();
		
		// From now on, Update and OnTriggerStay2D both return early, so the exit fires once.
		portalEntered = true;		
	}
	
	public virtual void OnTriggerStay2D(Collider2D col)
	{
		// Blocks detection until a player leaves the trigger, which clears the flag in
		// OnTriggerExit2D.
		if(forceTriggerExit)
			return;
		
		// Only one player is tracked at a time; others are ignored until this one is released.
		if(portalEntered || player != null)
			return;

		player = Player.CheckForPlayer(col);
		
		if(player == null || !player.IsAvailable)
			return;
		
		CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
		CurrentOverheadPrompt.DisplayPrompt("Interact");
		if(exitPortal != null)
			exitPortal.Prepare();
	}
	
	public virtual void OnTriggerExit2D(Collider2D col)
	{
		bool playerInCollision = Player.CheckForPlayer(col);
		if(forceTriggerExit && playerInCollision)
			forceTriggerExit = false;
		
		if(!(playerInCollision && player != null && player.IsAvailable))
			return;
		
		CurrentOverheadPrompt = null;
		player = null;
		
		if(exitPortal != null)
			exitPortal.Deactivate();
	}
	
	/// <summary>
	/// An empty name means the currently loaded scene.
	/// </summary>
	public static bool InBossScene(string levelName = "")
	{		
		if(levelName == string.Empty)
			levelName = Application.loadedLevelName;
		
		if(levelName == "FinalBossLevel")
			return true;
		
		foreach(string s in GameController.bossLevelNameDict.Values)
			if(levelName == s)
				return true;
				
		return false;
	}
	
	public static bool InTierScene(string levelName = "")
	{
		if(levelName == string.Empty)
			levelName = Application.loadedLevelName;
		
		return GameController.levelNameList.Contains(levelName);
	}
	
	public static string GetCurrentTierScene(int tierCount = -1)
	{
		if(tierCount == -1)
			tierCount = GameController.tierCount;
		
		// Clamped into the list's range, so tierCount 9 with MaxTierCount 4 reads index 4.
		tierCount = Mathf.Clamp(tierCount, 0, GameController.MaxTierCount);
		return GameController.levelNameList[tierCount];
	}
	
	public static void SetLevelInfo(string nextLevelName = "")
	{
		string newTileSetName = string.Empty;
		ElementType newElement = ElementType.Neutral;
		
		switch(nextLevelName)
		{
		case "Forest":
			newTileSetName = "ForestTileSet";
			newElement = ElementType.Earth;
			break;
		case "Earth":
			newTileSetName = "EarthTileSet";
			newElement = ElementType.Earth;				
			break;			
		case "Ice":
			newTileSetName = "IceTileSet";
			newElement = ElementType.Water;
			break;
		case "Fire":
			newTileSetName = "FireTileSet";
			newElement = ElementType.Fire;
			break;
		case "Air":
			newTileSetName = "AirTileSet";
			newElement = ElementType.Air;
			break;
		case "Lightning":
			newTileSetName = "LightningTileSet";
			newElement = ElementType.Lightning;
			break;
		case "PlayerRoom":
			newTileSetName = "HomeTileSet";
			newElement = ElementType.Neutral;
			break;
		// Any other name, including an empty one, gets the castle tile set and Neutral.
		default:
			newTileSetName = "CastleBaseTileSet";	
			newElement = ElementType.Neutral;
			break;
		}
		
		Level.tileSetName = newTileSetName;
		Level.element = newElement;
	}
	
	public virtual void LoadNextLevel()
	{
		// The chosen scene is written back into the field, so a later call reuses it.
		if(nextLevelName == string.Empty)
		{
			nextLevelName = GetCurrentTierScene();
			
			if(Level.isBossRushMode)
				RunData.AddTimeStamp();
			
			if(InTierScene())
			{
				// The boss scene is chosen only after the stage count passes the limit; with
				// stagesPerTier 3, that happens at stage 4.
				if(GameController.stageCount > (Level.isBossRushMode ? GameController.stagesPerRush : GameController.stagesPerTier))
					nextLevelName = GameController.bossLevelNameDict[Application.loadedLevelName];
			}
			else if(Application.loadedLevelName.Contains("BossLevel"))
			{
				// Leaving a boss level starts the next tier at stage zero.
				GameController.stageCount = 0;
				GameController.tierCount++;
				
				if(Level.isBossRushMode)
				{
					// In boss rush, tier 5 goes to the final boss and tier 6 to the title screen.
					switch(GameController.tierCount)
					{
					case 5:
						nextLevelName = "FinalBossLevel";
						break;
					case 6:
						nextLevelName = "TitleScreen";
						break;
					default:
						nextLevelName = GetCurrentTierScene();
						break;
					}
				}
				else
				{
					// In a normal run, tier 3 goes to the final boss and tier 4 to the ending.
					switch(GameController.tierCount)
					{
					case 3:
						nextLevelName = "FinalBossLevel";
						break;
					case 4:
						nextLevelName = "Ending";
						break;
					default:
						nextLevelName = GetCurrentTierScene();
						break;
					}
				}
			}
		}
		
		// The summary receives the scene name instead of the level being loaded directly.
		if(showLevelSummary)
			GameController.levelSummary.Activate(nextLevelName);
		else
			GameController.LoadLevel(nextLevelName);
	}
}
