/*
 * Runs the lightning stage's sky colour and parallax clouds. Awake finds the foreground and
 * background cloud layers and picks one of two root scales at random. Start subscribes to scene
 * loads and enables the effect, which paints the sky and records an origin. Each LateUpdate shifts
 * both layers by the first player's offset from that origin, divided by the pan ratios. Loading a
 * scene other than the two lightning scenes unsubscribes and blacks out the background.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LightningStageCameraEffects : MonoBehaviour 
{
    protected Transform cloudTrans;
    protected Transform cloudBGTrans;
    protected Transform cloudFGTrans;

    protected Vector2 startPos;
    protected Vector2 lastPos;
    protected Vector3 lastPosV3;
    protected Vector3 calcPos;
    protected const float PanRatio = 48f;
    protected const float PanRatioBG = 54f;
    protected const float CloudZPos = 10f;

    static Color skyColor = new Color32(19, 29, 36, 255);

    public void Awake()
    {
        cloudTrans = transform.Find("Clouds");
        cloudFGTrans = cloudTrans.Find("Foreground");
        cloudBGTrans = cloudTrans.Find("Background");
        // Half the time the cloud root takes Globals.Vector3NegativeX as its scale instead of
        // Vector3.one.
        cloudTrans.localScale = UnityEngine.Random.value > 0.5f ? Vector3.one : Globals.Vector3NegativeX;
    }

    public void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        Toggle();
    }

    public void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // The handler stays subscribed while either lightning scene reloads, and removes itself on
        // the first load of any other scene.
        if (scene.name != "Lightning" && scene.name != "LightningBossLevel")
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Camera.main.backgroundColor = Color.black;
        }
    }

    public void Toggle(bool enable = true)
    {
        if (enable)
        {
            if (gameObject != null)
            {
                gameObject.SetActive(true);
            }

            Camera.main.backgroundColor = skyColor;

            InitPosition();
        }
        else
        {
            if (gameObject != null)
            {
                gameObject.SetActive(false);
            }

            Camera.main.backgroundColor = Color.black;
        }
    }

    public void InitPosition()
    {
        startPos = MinimapFullscreen.stageOrigin;
        // Test and PvP arena scenes measure from their player spawn point instead of the minimap's
        // stage origin.
        if (Application.loadedLevelName.Contains("Test"))
            startPos = GameObject.Find("PlayerSpawnArea").transform.position;
        else if (Application.loadedLevelName.Contains("PvPArena"))
            startPos = GameObject.Find("PvpController/PlayerSpawnLocations/P1Spawn").transform.position;


        lastPos = startPos;
        lastPosV3 = startPos;
    }

    public void LateUpdate()
    {
        // Parallax pauses while the camera does not track the player, is locked to spawn, or is
        // limited to both axes at once.
        if (GameController.cameraController.disablePlayerTracking
            || GameController.cameraController.lockToSpawnPos
            || GameController.cameraController.HoriMoveOnly && GameController.cameraController.VertMoveOnly
            )
            return;

        if (GameController.activePlayers.Length == 0 || GameController.activePlayers[0] == null)
            return;

        if (lastPosV3 == GameController.activePlayers[0].transform.position)
            return;

        lastPos = GameController.activePlayers[0].transform.position;
        // On an axis-limited camera, the other coordinate is zeroed, so only the free axis moves
        // the clouds.
        if (GameController.cameraController.HoriMoveOnly)
            lastPos = new Vector3(lastPos.x, 0, 0);
        else if (GameController.cameraController.VertMoveOnly)
            lastPos = new Vector3(0, lastPos.y, 0);

        lastPosV3 = lastPos;

        // Example: origin (0,0) and player at (48,54) give calcPos (-48,-54). The foreground goes
        // to (-1,-1.125) and the background to (-1,-1), both at z 10. PanRatioBG only slows the
        // background's vertical drift.
        calcPos = startPos - lastPos;

        cloudFGTrans.transform.localPosition = new Vector3(calcPos.x / PanRatio, calcPos.y / PanRatio, CloudZPos);
        cloudBGTrans.transform.localPosition = new Vector3(calcPos.x / PanRatio, calcPos.y / PanRatioBG, CloudZPos);
    }
}
