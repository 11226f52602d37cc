using UnityEngine;
using System.Collections;

public class Portal : MonoBehaviour {
    public enum PortalType{
        Start,
        Item,
        Skill,
        Misc
    }

	private static GameObject prefab;
	
	/// <summary>
	/// The return portal
	/// </summary>
	public Portal returnPortal;

	/// <summary>
	/// The portal light
	/// </summary>
	public Light portalLight;
		
	/// <summary>
	/// The portal sprite
	/// </summary>
	public SpriteRenderer portalSprite;

	/// <summary>
	/// The shadow sprite
	/// </summary>
	public SpriteRenderer shadowSprite;

	/// <summary>
	/// The circle emitter
	/// </summary>
	public ParticleSystem circlePartSys;

	/// <summary>
	/// The edge emitter
	/// </summary>
	public ParticleSystem edgePartSys;

	/// <summary>
	/// The color
	/// </summary>
	public Color color = Color.cyan;

	/// <summary>
	/// The target location
	/// </summary>
	public Vector3 targetLocation = Vector3.zero;

	/// <summary>
	/// The target spawn offset, player position relative to portal on arrival
	/// </summary>
	public Vector3 targetSpawnOffset = Vector3.zero;

	/// <summary>
	/// The flag that controls whether or not a return portal is made
	/// </summary>
	public bool createReturnPortal = true;

	/// <summary>
	/// The return portal spawn offset
	/// </summary>
	public Vector3 returnPortalSpawnOffset = Vector3.zero;
		
	/// <summary>
	/// Has Portal been set up yet?
	/// </summary>
	private bool initialized = false;

	/// <summary>
	/// Wait for the loading screen fade-out
	/// </summary>
	private WaitForSeconds waitForFadeout = new WaitForSeconds(0.8f);

	/// <summary>
	/// Wait for the spawn-in effect
	/// </summary>
	private WaitForSeconds waitForSpawnIn = new WaitForSeconds(0.1f);
	
	/// <summary>
	/// Use flag for location log
	/// </summary>
	public bool useLocLog = false;
	
	/// <summary>
	/// Gets the prefab.
	/// </summary>
	/// <value>The prefab.</value>
	public static GameObject Prefab {
		get {
			// Loaded once on first access and cached in a static field shared by every portal.
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Portal.prefab"));
		}
	}
	
	/// <summary>
	/// Called on load
	/// </summary>
	public void Awake() {
		// Child objects must be named exactly like this; a missing child makes Find return null
		// and the GetComponent call throws.
		portalLight = transform.Find("PortalLight").GetComponent<Light>();
		portalSprite = transform.Find("PortalSprite").GetComponent<SpriteRenderer>();
		shadowSprite = transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();
		circlePartSys = transform.Find("CircleEmitter").GetComponent<ParticleSystem>();
		edgePartSys = transform.Find("EdgeEmitter").GetComponent<ParticleSystem>();
	}

	/// <summary>
	/// Initializes the color.
	/// </summary>
	/// <param name="givenColor">Given color.</param>
    public void InitColor(Color givenColor){	
		color = givenColor;
		portalLight.color = color;
		portalSprite.color = color;
		circlePartSys.startColor = color;
		circlePartSys.Play();
		edgePartSys.startColor = color;
		edgePartSys.Play();
    }
	
	/// <summary>
	/// Called on start
	/// </summary>
	public void Start () {
		// Runs in Start rather than Awake so a color set by the spawning portal right after
		// Instantiate is already applied.
		InitColor(color);
		
		// If createReturnPortal is true, set return portal properties
		if (createReturnPortal){
			// The return portal's Start runs on a later frame, so the fields set below take effect
			// before it builds anything.
			returnPortal = (Instantiate(Prefab, targetLocation, Quaternion.identity)).GetComponent<Portal>();
			returnPortal.color = color;
			returnPortal.targetLocation = transform.position;
			returnPortal.targetSpawnOffset = returnPortalSpawnOffset;
			// Keeps the return portal from spawning its own return portal, which would chain
			// portals back and forth forever.
			returnPortal.createReturnPortal = false;
		}
		
		// Set before the effect call, because PlayPortalEffect does nothing until initialized is
		// true.
		initialized = true;
		PlayPortalEffect();
	}

	/// <summary>
	/// Process when object is colliding
	/// </summary>
	private void OnTriggerEnter2D(Collider2D col){
		if (col.gameObject.tag == "Player"){
			// Only the player's floor-contact children count, so other player colliders do not
			// fire the teleport.
			if (col.gameObject.name == "AllyFloorContact" || col.gameObject.name == "IgnoreFloorContact"){
				Player _player;
				
				// Assumes the contact object sits directly under the Player object.
				_player = col.gameObject.transform.parent.GetComponent<Player>();
				
				// If the player is dead, don't do anything
				if (_player == null || _player.IsDead){
					return;
				}
				
				// The coroutine, not this check, decides whether anyone moves: it gives up unless
				// every active player is available.
				StartCoroutine(TeleportPlayer());
			}
		}
	}
	
	/// <summary>
	/// Plays the portal effect.
	/// </summary>
	private void PlayPortalEffect() {
		//Spawn effect
		if (initialized){
			// The pool may be empty; the null check skips the effect rather than failing.
			var spawnPortal = PoolManager.GetPoolItem<SpawnPortal>();
			if (spawnPortal != null && transform != null){
				spawnPortal.Spawn(transform.position, color, 1.0f, true);
			}
		}
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable() {
		// Because of the initialized check, this plays no effect before Start has run.
		PlayPortalEffect();
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable() {
		// Plays the spawn effect at this spot when the portal is turned off as well as when it is
		// turned on.
		PlayPortalEffect();
	}

	/// <summary>
	/// Teleport All Players
	/// </summary>
	private IEnumerator TeleportPlayer(){
		

		//Only triggers if all players are available.
		foreach (Player player in GameController.activePlayers){
			// A single unavailable player cancels the trip for everyone, so the group always moves
			// together.
			if (player != null && !player.IsAvailable){
				yield break;
			}
		}	

		//Force-close dialog
		GameUI.dialogManager.Deactivate(true);

		SoundManager.PlayAudio("Portal");
		GameController.loadingScreen.Enable(false);
		GameController.loadingScreen.SetPromptText(string.Empty);

		if (targetSpawnOffset == Vector3.zero){
			// A zero offset would place players on top of the return portal and trigger it at
			// once; one unit down keeps them clear of it. The change is stored, so it applies to
			// every later use.
			targetSpawnOffset = Vector3.down;
		}

		//Move, hide, and pause players
		foreach (Player player in GameController.activePlayers){
			//Player is not in game. Skip
			if (player == null || player.IsDead){
				continue;
			}
		
			//Moving player
			player.transform.position = targetLocation + targetSpawnOffset;
			// Every arriving player faces down.
			player.FaceTarget(player.transform.position + Vector3.down, 4);
			player.Hide();
		}
	
		//Pause all players until the portal animation is complete
		GameController.PauseAllPlayers();
		// Set before FadeOut so the loading screen only hides when the fade ends.
		GameController.loadingScreen.queueDisableOnly = true ;
		GameController.loadingScreen.FadeOut();

		if (useLocLog){
			PortalManager.SetLastPortal(this, transform.position);
		}

		// Players stay hidden and paused through the fade so the move is not seen.
		yield return waitForFadeout;
		var spawnPortal = PoolManager.GetPoolItem<SpawnPortal>();
		// Here the pooled item is used without a null check.
		spawnPortal.Spawn(targetLocation + targetSpawnOffset, color, 1.0f, true);
			
		yield return waitForSpawnIn;

		// Reveal Players
		foreach (Player player in GameController.activePlayers){
			// Dead players were never hidden, so showing every non-null player is harmless.
			if (player != null){
				player.Show();
			}
		}
		
		//Unpause all players
		GameController.PauseAllPlayers(false);
	}
	
	/// <summary>
	/// Sets the portal status.
	/// </summary>
	/// <param name="givenStatus">If set to <c>true</c> given status.</param>
	public void SetPortalStatus(bool givenStatus){
		if (gameObject != null){
			gameObject.SetActive(givenStatus);
		}
	}
}
