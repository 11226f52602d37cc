using UnityEngine;
using UnityEngine.SceneManagement;

public class AirStageCameraEffects : MonoBehaviour {
	// Inspector variables
	// N/A
	
	// Utility variables
	private Transform cloudTrans;
	private Transform cloudBGTrans;
	private Transform cloudFGTrans;
	private Vector2 startPos;
	private Vector2 lastPos;
	private Vector3 lastPosV3;
	private Vector3 calcPos;
	/// <summary>
	/// For example, a player 96 units right of the start moves the clouds 2 units left.
	/// </summary>
	private const float PanRatio = 48f;		// Higher number makes the effect weaker
	/// <summary>
	/// Used only for the background's vertical axis, so the background drifts up and down less than
	/// the foreground.
	/// </summary>
	private const float PanRatioBG = 54f;		// Higher number makes the effect weaker
	private const float CloudZPos = 10;		// Clouds have a z position of 10, and are close behind the camera
	private static Color skyColor = new Color32(146,174,174,255);
	
	
	/* -----------------
	 * ---- Methods ----
	 * -----------------*/
	public void Awake() {
		cloudTrans = transform.Find("Clouds");
		cloudFGTrans = cloudTrans.Find("Foreground");
		cloudBGTrans = cloudTrans.Find("Background");
		// Randomize which end has taller clouds
		cloudTrans.localScale = Random.value > 0.5f ? Vector3.one : Globals.Vector3NegativeX;
	}
	
	public void Start() {
		SceneManager.sceneLoaded += OnSceneLoaded;
		Toggle();
	}
	
	/// <summary>
	/// Unsubscribes on leaving the air scenes, so the handler stops running once the backdrop is no
	/// longer in use.
	/// </summary>
	public void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode) {
		if (scene.name != "Air" && scene.name != "AirBossLevel") {
			SceneManager.sceneLoaded -= OnSceneLoaded;
			// Switch background color back to black, since we're not pulling from this script anymore
			Camera.main.backgroundColor = Color.black;
		}
	}
	
	public void Toggle(bool enable = true) {
		if (enable) {
			if (gameObject != null) { gameObject.SetActive(true); }
			// Switch background color to match this script
			Camera.main.backgroundColor = skyColor;
			InitPosition();
		} else {
			if (gameObject != null) { gameObject.SetActive(false); }
			// Switch background color back to black, since we're not pulling from this script anymore
			Camera.main.backgroundColor = Color.black;
		}
	}
	
	/// <summary>
	/// Parallax offsets are measured from this point, so it has to match where the player spawns.
	/// </summary>
	public void InitPosition() {
		// In case myOrigin isn't loaded
		startPos = MinimapFullscreen.stageOrigin;
		// Some special exceptions
		if (Application.loadedLevelName.Contains("Test")) { startPos = GameObject.Find("PlayerSpawnArea").transform.position; }
		else if (Application.loadedLevelName.Contains("PvPArena")) { startPos = GameObject.Find("PvpController/PlayerSpawnLocations/P1Spawn").transform.position; }
		
		lastPos = startPos;
		lastPosV3 = startPos;
	}
	
	/// <summary>
	/// Locked camera modes skip the effect, as does the case where both single-axis flags are set
	/// at once.
	/// </summary>
	public void LateUpdate() {
		// Disabled if cameraController.mode is disabled or locked
		if ((GameController.cameraController.disablePlayerTracking == true) || (GameController.cameraController.lockToSpawnPos == true) || (GameController.cameraController.HoriMoveOnly && GameController.cameraController.VertMoveOnly)) { return; }
		
		// Can't track a non-existent player
		if (GameController.activePlayers.Length == 0 || GameController.activePlayers[0] == null) { return; }
		
		// If player is still, don't use effect
		if (lastPosV3 == GameController.activePlayers[0].transform.position) { return; }
		// Otherwise, calculate layer positions
		lastPos = GameController.activePlayers[0].transform.position;
		// Adjust if using limited movement modes
		if (GameController.cameraController.HoriMoveOnly) { lastPos = new Vector3(lastPos.x,0,0); }
		else if (GameController.cameraController.VertMoveOnly) { lastPos = new Vector3(0,lastPos.y,0); }
		// Comparing against the Vector3 form keeps the stillness check from failing just because
		// of the z value.
		lastPosV3 = lastPos;	// Needed since player positions are Vector3
		calcPos = startPos - lastPos;
		// XYZ
		cloudFGTrans.transform.localPosition = new Vector3(calcPos.x/PanRatio,calcPos.y/PanRatio,CloudZPos);
		cloudBGTrans.transform.localPosition = new Vector3(calcPos.x/PanRatio,calcPos.y/PanRatioBG,CloudZPos);
	}
}
