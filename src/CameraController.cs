/*
 * Runs one persistent camera that each frame follows the average position of the living players,
 * unless an override move is running. In two-player play, Update grows the orthographic size with
 * player distance in PvP. In co-op it teleports players who drift too far apart and sets
 * movement-prevent flags to keep them within the max distances. Shake coroutines set lockCamera,
 * so Update holds the camera at a fixed offset from the players while random offsets are added,
 * and a static counter caps concurrent shakes. Override moves are ordered by two static counters
 * so that only the newest one runs. Every position change goes through SetCameraPosition, which
 * applies the axis locks.
 */
using UnityEngine;
using System.Collections;
using Rewired;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;
using Chaos;
using Chaos.VectorExtensions;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Shake offsets scale by this, by ShakeCamera's multiplier, by shakeIntensityMultiplier and by
    /// .0166 per step. With both multipliers at 1 that is 12 × .0166 ≈ 0.2 before the random
    /// vector.
    /// </summary>
    public const float defaultShakeIntensity = 12f;
    /// <summary>
    /// The grid that SnapCameraToPixelUnit rounds to: 1/16 unit per pixel.
    /// </summary>
    public static int pixelsPerUnit = 16;

    /// <summary>
    /// Taken from the main camera in Awake. Update writes it back every frame before any PvP zoom.
    /// </summary>
    public static float originalCameraSize;

    /// <summary>
    /// Co-op limits: beyond these axis gaps, Update blocks movement that would widen the gap. Past
    /// the teleport range, other players are moved to player 0.
    /// </summary>
    public float maxHorizontalDistBetweenPlayers = 25f;
    public float maxVerticalDistBetweenPlayers = 15f;
    public float teleportToOtherPlayerRange = 32;

    /// <summary>
    /// Set to 0 and ShakeCamera does nothing at all.
    /// </summary>
    [HideInInspector]
    public static float shakeIntensityMultiplier = 1f;

    public float shakeDuration;
    /// <summary>
    /// Scratch vector that Randomize fills for each shake step.
    /// </summary>
    Vector3 shakeOffsetVector = Vector3.zero;

    /// <summary>
    /// Returns Vector2.zero when no camera instance exists yet.
    /// </summary>
    public static Vector2 V2Position { get { return instance == null ? Vector2.zero : (Vector2)instance.transform.position; } }

    public Vector3 avgPlayerPos;
    public Vector3 spawnPos;
    public bool disablePlayerTracking;
    public bool lockToSpawnPos;

    /// <summary>
    /// Set by Shake and cleared when the last running shake finishes. While true, Update keeps the
    /// camera at a captured offset from the players.
    /// </summary>
    private bool lockCamera;
    /// <summary>
    /// Recomputed every Update and also checked by Shake before it starts.
    /// </summary>
    private bool disableLockCamera;
    /// <summary>
    /// Vector3.zero marks that no lock position has been captured yet for the current shake.
    /// </summary>
    Vector3 cameraLockLocation;
    Vector3 lockedLocDistToPlayer;
    /// <summary>
    /// Public fields that can be set without the properties below, which skips capturing
    /// moveLockVector.
    /// </summary>
    public bool horiMoveOnly;
    public bool vertMoveOnly;
    float lerpDistTime;
    public static bool lerp;
    public static float lerpSpeed;

    const float defaultLerpSpeed = 12f;

    float distanceBetweenPlayers;
    Vector2 playerDiff;
    /// <summary>
    /// Holds the fixed y for horizontal-only motion and the fixed x for vertical-only motion,
    /// captured when a lock is turned on.
    /// </summary>
    Vector2 moveLockVector = Vector2.zero;
    
    Movement p1Movement;
    Movement p2Movement;

    /// <summary>
    /// Left at the last override's followPlayer value after that move ends, and used in Update's
    /// disableLockCamera test.
    /// </summary>
    bool overrideCameraFollowPlayer = true;
    public bool overrideCameraUpdate;
    bool overrideCameraInProgress;

    /// <summary>
    /// Count of override moves started and not yet finished. Update stays suppressed until it
    /// returns to zero.
    /// </summary>
    static int currentOverrideAndMoveCount;
    /// <summary>
    /// Id of the newest override request, so older waiting requests can tell they were replaced.
    /// </summary>
    static int latestOverrideAndMoveRequest;

    public Blur blur;
    public static int shakeCounter;
    public int shakeCounterMax;
    public Movement movement;

    public static CameraHurtEffect cameraHurtEffect;

    [HideInInspector]
    public Transform cameraWorldTrans;

    public bool HoriMoveOnly
    {
        get { return horiMoveOnly; }
        // Turning the lock on pins y at the camera's current height. Turning it off leaves the old
        // value in moveLockVector.
        set
        {
            horiMoveOnly = value;

            if (value) moveLockVector.y = transform.position.y;
        }
    }

    public bool VertMoveOnly
    {
        get { return vertMoveOnly; }
        set
        {
            vertMoveOnly = value;

            if (value) moveLockVector.x = transform.position.x;
        }
    }

    public static CameraController Instance { get { return instance; } }
    static CameraController instance;

    /// <summary>
    /// Cached so each shake step does not allocate a new wait, about one 60 fps frame long.
    /// </summary>
    WaitForSeconds waitForShakeDelay = new WaitForSeconds(.0166f);

    /// <summary>
    /// The first instance survives scene loads and any later duplicate destroys itself. Needs
    /// Camera.main, a Blur component and the child objects "CameraHurtEffect" and
    /// "CameraWorldPosition". If any of these is missing, the following lines throw
    /// NullReferenceException.
    /// </summary>
    public void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(gameObject);

        spawnPos = transform.position;
        shakeDuration = .15f;
        shakeCounter = 0;
        shakeCounterMax = 4;
        lerp = false;
        lerpSpeed = defaultLerpSpeed;
        overrideCameraUpdate = false;
        originalCameraSize = Camera.main.orthographicSize;

        blur = GetComponent<Blur>();
        blur.enabled = false;
        movement = GetComponent<Movement>();

        cameraHurtEffect = transform.Find("CameraHurtEffect").GetComponent<CameraHurtEffect>();

        cameraWorldTrans = transform.Find("CameraWorldPosition");
    }

    void Update()
    {
        // While an override move runs, Update skips everything, including the size reset and co-op
        // clamping.
        if (overrideCameraUpdate) return;

        // Make sure the camera size is always the default unless we are in pvp
        Camera.main.orthographicSize = originalCameraSize;

        // The distance logic needs both player script slots to be filled.
        if (GameController.playerScripts[0] != null && GameController.playerScripts[1] != null)
        {
            if (p1Movement == null) p1Movement = GameController.playerScripts[0].movement;
            if (p2Movement == null) p2Movement = GameController.playerScripts[1].movement;

            // playerDiff is p1 minus p2, so a positive y means player 1 is above player 2.
            playerDiff = GameController.playerScripts[0].transform.position - GameController.playerScripts[1].transform.position;
            distanceBetweenPlayers = playerDiff.magnitude;

            // PVP camera controls
            if (GameController.pvpOn || SceneManager.GetActiveScene().name.Contains("PvP"))
            {
                // Size becomes max(0.42 × distance, original). With an original size of 8, players
                // 30 apart give 12.6, while 15 apart gives 6.3, so the size stays 8.
                distanceBetweenPlayers *= .42f;
                Camera.main.orthographicSize = distanceBetweenPlayers > originalCameraSize ? distanceBetweenPlayers : originalCameraSize;
            }
            else if (GameController.coopOn)
            {
                // -1 makes the teleport and clamp branches fail and clears all prevents. It also
                // makes the co-op lerp test below false.
                if (GameController.PlayerIsDead()) distanceBetweenPlayers = -1f;

                // Telport dead/offscreen players to alive ones
                if (distanceBetweenPlayers > teleportToOtherPlayerRange)
                {
                    Vector2 targetPos = Vector2.zero;

                    // targetPos is taken from player 0, so player 0 must come before the others in
                    // activePlayers. Unavailable or dead players are skipped.
                    foreach (Player p in GameController.activePlayers)
                    {
                        if (p.playerID == 0)
                        {
                            targetPos = p.transform.position;
                            continue;
                        }

                        if (!p.IsAvailable || p.IsDead) continue;

                        p.RequestTeleportMoveToLocation(targetPos, false);
                    }
                }

                // The total distance is tested against the vertical limit first, then each axis
                // separately. For example, a diff of (20, 5) has distance ≈ 20.6 > 15, but neither
                // axis exceeds its limit, so both axes are cleared. A diff of (30, 0) blocks
                // player 1 moving right and player 2 moving left.
                if (distanceBetweenPlayers > maxVerticalDistBetweenPlayers)
                {
                    if (Mathf.Abs(playerDiff.y) > maxVerticalDistBetweenPlayers)
                    {
                        // Each player is blocked only in the direction that would widen the
                        // vertical gap.
                        if (playerDiff.y > 0)
                        {
                            p1Movement.preventUpMovement = true;
                            p2Movement.preventDownMovement = true;
                        }
                        else
                        {
                            p1Movement.preventDownMovement = true;
                            p2Movement.preventUpMovement = true;
                        }
                    }
                    else
                    {
                        p1Movement.RemoveAllPrevents(false, true);
                        p2Movement.RemoveAllPrevents(false, true);
                    }

                    if (Mathf.Abs(playerDiff.x) > maxHorizontalDistBetweenPlayers)
                    {
                        if (playerDiff.x > 0)
                        {
                            p1Movement.preventRightMovement = true;
                            p2Movement.preventLeftMovement = true;
                        }
                        else
                        {
                            p1Movement.preventLeftMovement = true;
                            p2Movement.preventRightMovement = true;
                        }
                    }
                    else
                    {
                        p1Movement.RemoveAllPrevents(true, false);
                        p2Movement.RemoveAllPrevents(true, false);
                    }
                }
                else
                {
                    p1Movement.RemoveAllPrevents(true, true);
                    p2Movement.RemoveAllPrevents(true, true);
                }
            }
        }

        // The camera stays where it is, or is pinned to the Awake position when lockToSpawnPos is
        // set.
        if (disablePlayerTracking)
        {
            if (lockToSpawnPos) transform.position = spawnPos;
            return;
        }
        
        if (GameController.GetAlivePlayerCount() == 0) return;

        avgPlayerPos = GameController.GetPlayerPositionAverage();

        // True when following the players, with no axis lock, and more than 3 units away from
        // them. The shake lock is then ignored, so the camera catches up.
        disableLockCamera = overrideCameraFollowPlayer && !HoriMoveOnly && !VertMoveOnly && Vector2.Distance(avgPlayerPos, transform.position) > 3;

        if (lockCamera && !disableLockCamera)
        {
            // The offset is captured once per shake sequence. Shake resets the marker when its
            // counter reaches zero.
            if (cameraLockLocation == Vector3.zero)
            {
                cameraLockLocation = transform.position;
                lockedLocDistToPlayer = avgPlayerPos - cameraLockLocation;
                lockedLocDistToPlayer.z = 0;
            }

            // Shake adds its offsets after Update in the frame, and this line puts the camera back
            // at the fixed player offset on the next Update.
            SetCameraPosition(avgPlayerPos - lockedLocDistToPlayer);
        }
        else if (GameController.coopOn && distanceBetweenPlayers > 0 || lerp)
        {
            // && binds tighter than ||, so this runs for (co-op with a positive distance) or
            // whenever lerp is set.
            LerpCamera(avgPlayerPos, lerpSpeed);
        }
        else
        {
            SetCameraPosition(avgPlayerPos);
        }
    }

    /// <summary>
    /// Sets the camera position
    /// </summary>
    /// <param name="newPosition">The new target position for the camera</param>
    public void SetCameraPosition(Vector3 newPosition)
    {
        // Keeps the camera's own z, then forces the locked axis back to moveLockVector, so no
        // caller can move along a locked axis.
        newPosition.z = transform.position.z;

        if (horiMoveOnly) newPosition.y = moveLockVector.y;
        if (vertMoveOnly) newPosition.x = moveLockVector.x;

        transform.position = newPosition;
    }

    /// <summary>
    /// Lerps the camera between the positions
    /// </summary>
    /// <param name="targetPosition">New target position to lerp to</param>
    /// <param name="speed">How fast the camera will lerp. Higher number means faster speed</param>
    private void LerpCamera(Vector3 targetPosition, float speed)
    {
        // t = speed × deltaTime, so 12 × 0.016 ≈ 0.19 closes about a fifth of the remaining gap
        // per frame. Vector3.Lerp clamps t at 1, which gives a full snap.
        SetCameraPosition(Vector3.Lerp(transform.position, targetPosition, speed * Time.deltaTime));
    }

    /// <summary>
    /// Moves the camera to the target over the given duration. This call interrupts all other camera functions
    /// </summary>
    public void OverrideAndMoveCameraToLocation(Transform targetTrans = null, Vector3? targetLoc = null, float duration = 1f, bool followPlayer = false, bool setLocks = false, bool vertLockStatus = false, bool horiLockStatus = false)
    {
        // Without a transform, a location or player following there is nothing to move toward. A
        // null location then becomes zero.
        if (!followPlayer && targetTrans == null && targetLoc == null) return;

        if (targetLoc == null) targetLoc = Vector3.zero;

        StartCoroutine(OverrideAndMoveToLocation(targetTrans, (Vector3)targetLoc, duration, followPlayer, setLocks, vertLockStatus, horiLockStatus));
    }

    /// <summary>
    /// Runs one override move. It waits behind older moves, lerps toward the target over duration,
    /// then snaps, optionally sets the axis locks, and releases Update only when no moves remain.
    /// </summary>
    IEnumerator OverrideAndMoveToLocation(Transform targetTransform, Vector3 targetLocation, float duration, bool followPlayer, bool setLocks, bool vertLockStatus, bool horiLockStatus)
    {
        // With both axes locked and no lock change, the camera could not move, so the request is
        // dropped before touching the counters.
        if (!setLocks && VertMoveOnly && HoriMoveOnly) yield break;

        currentOverrideAndMoveCount++;
        int requestID = ++latestOverrideAndMoveRequest;

        // A newer request clears the progress flag, which ends the running move's loop and lets
        // this one wait until the count drops back to 1. A waiting request that a newer one
        // replaces gives up.
        while (currentOverrideAndMoveCount > 1)
        {
            if (requestID != latestOverrideAndMoveRequest)
            {
                currentOverrideAndMoveCount--;
                yield break;
            }
            overrideCameraInProgress = false;
            yield return null;
        }

        // Set only once this request is the sole one counted. A newer request clears it to end
        // this loop early.
        overrideCameraInProgress = true;
        overrideCameraUpdate = true;
        // With followPlayer false, Update's disableLockCamera stays false after the move, because
        // this value persists.
        overrideCameraFollowPlayer = followPlayer;

        // Both locks are cleared during the move so SetCameraPosition does not pin either axis.
        if (setLocks) { HoriMoveOnly = false; VertMoveOnly = false; }

        int durationStopwatchID = ChaosStopwatch.Begin(duration);

        // Ends when the duration passes, when a newer request clears overrideCameraInProgress, or
        // when overrideCameraUpdate is set to false elsewhere.
        while (overrideCameraUpdate && overrideCameraInProgress && !ChaosStopwatch.Check(durationStopwatchID))
        {
            if (targetTransform != null) targetLocation = targetTransform.position;
            else if (GameController.GetAlivePlayerCount() > 0)
            {
                // A target transform wins. Otherwise, with living players, followPlayer tracks
                // their average. A single lock status tracks the players only on the free axis.
                if (followPlayer) targetLocation = GameController.GetPlayerPositionAverage();
                else if (vertLockStatus && !horiLockStatus)
                {
                    targetLocation.x = GameController.GetPlayerPositionAverage().x;
                }
                else if (!vertLockStatus && horiLockStatus)
                {
                    targetLocation.y = GameController.GetPlayerPositionAverage().y;
                }
            }

            // Lerps from the current position with t equal to the elapsed fraction, so the motion
            // eases in. At 50% the camera covers half of the remaining gap, and at 100% it reaches
            // the target.
            SetCameraPosition(Vector3.Lerp(transform.position, targetLocation, ChaosStopwatch.GetTimePercentage(durationStopwatchID)));

            yield return null;
        }

        // Also reached when the move is interrupted, so a replaced move still snaps to its own
        // target first.
        SetCameraPosition(targetLocation);

        if (setLocks)
        {
            // vertLockStatus true fixes y (horizontal-only motion), matching the loop, which then
            // tracks only x.
            HoriMoveOnly = vertLockStatus;
            VertMoveOnly = horiLockStatus;
        }

        currentOverrideAndMoveCount--;
        overrideCameraInProgress = false;
        // Update resumes only after the last pending move has finished.
        overrideCameraUpdate = !(currentOverrideAndMoveCount == 0);

        yield break;
    }

    /// <summary>
    /// Static entry point. It does nothing without an instance or when shakes are scaled to zero.
    /// </summary>
    public static void ShakeCamera(float intensityMultiplier = 1f, bool ignoreShakeCount = false)
    {
        if (Instance == null || shakeIntensityMultiplier == 0) return;

        Instance.StartCoroutine(Instance.Shake(defaultShakeIntensity * intensityMultiplier, ignoreShakeCount));
    }

    /// <summary>
    /// Shake the camera with the given intensity in unity coordinates
    /// </summary>
    IEnumerator Shake(float shakeIntensity, bool ignoreShakeCounter = false)
    {
        // No shake starts while the camera is catching up to the players.
        if (disableLockCamera) yield break;

        // Set before the cap check, so a rejected shake still sets the lock. The running shakes
        // clear it when the count reaches zero.
        lockCamera = true;

        // At most shakeCounterMax (4) shakes run at once. ignoreShakeCounter can push the count
        // above that.
        if ((shakeCounter >= shakeCounterMax) && !ignoreShakeCounter)
        {
            yield break;
        }

        shakeCounter++;

        shakeIntensity *= shakeIntensityMultiplier;

        int shakeStopwatchID = ChaosStopwatch.Begin(shakeDuration);

        while (!ChaosStopwatch.Check(shakeStopwatchID))
        {
            // Offsets add up on the transform. When the lock is active, Update restores the player
            // offset between steps.
            transform.position += shakeOffsetVector.Randomize(1, 1, 1) * shakeIntensity * .0166f;

            yield return waitForShakeDelay;
        }

        shakeCounter--;

        // The last shake to finish releases the lock and clears the capture marker.
        if (shakeCounter == 0)
        {
            lockCamera = false;
            cameraLockLocation = Vector3.zero;
        }
    }

    /// <summary>
    /// Shared scratch values, so calls from several places overwrite the same statics.
    /// </summary>
    static float sctpuXAbs;
    static float sctpuYAbs;
    static float sctpuXDiff;
    static float sctpuYDiff;
    /// <summary>
    /// Rounds x and y to the nearest 1/pixelsPerUnit and leaves z unchanged. For x = -3.53: abs
    /// 3.53, fraction .53 × 16 = 8.48, rounded to 8, /16 = .5, plus 3 = 3.5, giving -3.5.
    /// </summary>
    public static void SnapCameraToPixelUnit(Transform trans)
    {
        sctpuXAbs = Mathf.Abs(trans.position.x);
        sctpuYAbs = Mathf.Abs(trans.position.y);

        sctpuXDiff = sctpuXAbs - (int)sctpuXAbs;
        sctpuYDiff = sctpuYAbs - (int)sctpuYAbs;

        sctpuXDiff *= pixelsPerUnit;
        sctpuYDiff *= pixelsPerUnit;

        // The test is strictly > .5, so exactly half a pixel rounds down: 8.5 becomes 8.
        sctpuXDiff = sctpuXDiff - (int)sctpuXDiff > .5f ? (int)sctpuXDiff + 1 : (int)sctpuXDiff;
        sctpuYDiff = sctpuYDiff - (int)sctpuYDiff > .5f ? (int)sctpuYDiff + 1 : (int)sctpuYDiff;

        sctpuXDiff /= pixelsPerUnit;
        sctpuYDiff /= pixelsPerUnit;

        sctpuXAbs = sctpuXDiff + (int)sctpuXAbs;
        sctpuYAbs = sctpuYDiff + (int)sctpuYAbs;

        // The sign is restored after rounding the magnitude, so negative positions round the same
        // way as positive ones.
        if (trans.position.x < 0) sctpuXAbs = -sctpuXAbs;
        if (trans.position.y < 0) sctpuYAbs = -sctpuYAbs;

        trans.position = new Vector3(sctpuXAbs, sctpuYAbs, trans.position.z);
    }
}
