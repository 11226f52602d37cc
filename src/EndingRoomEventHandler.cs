/*
 * Runs the ending cutscene in which the final boss summons the other bosses, grants the win item
 * and plays its closing dialog. Awake looks up each boss under the EndingStage/BossNpcs object and
 * hides all but the final boss. A player's floor-contact collider entering the trigger starts
 * SpawnBosses once. SpawnBosses pauses the players, moves the camera, staggers the per-boss spawn
 * coroutines and then steps through the dialog IDs by polling IsInDialog. Update keeps a
 * crowd-cheer clip playing through static fields that every instance shares.
 */
using System.Collections;
using System.Collections.Generic;
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class EndingRoomEventHandler : MonoBehaviour
{
	public bool overrideCameraLocks;

	/// <summary>
	/// Read only when overrideCameraLocks is set; its negation becomes the vertical lock passed
	/// when the camera is restored.
	/// </summary>
	public bool overrideVertLockValue;

	public bool overrideHoriLockValue;

	/// <summary>
	/// Where the camera returns after the cutscene; Vector3.zero means the camera's position when
	/// SpawnBosses starts.
	/// </summary>
	public Vector3 cameraLockPosition = Vector3.zero;

	protected Collider2D triggerCollider;

	public Vector3 bossCameraOffset;

	private GameObject finalBossObj;

	private BossNpc finalBoss;

	private GameObject airBossObj;

	private BossNpc airBoss;

	private GameObject fireBossObj;

	private BossNpc fireBoss;

	private GameObject iceBossObj;

	private BossNpc iceBoss;

	private Animator iceWheelAnim;

	private GameObject earthBossObj;

	private BossNpc earthBoss;

	private GameObject lightBossAObj;

	private GameObject lightBossBObj;

	private BossNpc lightBossA;

	private BossNpc lightBossB;

	public Transform playerWinItemTrans;

	public Animator playerWinItemAnim;

	public Transform playerWinItemSpriteTrans;

	private bool playAllDialog = true;

	/// <summary>
	/// The dialog that IsInDialog advances; SpawnBosses sets it before each wait loop.
	/// </summary>
	private string currentDialogID = string.Empty;

	private string currentChaosID = string.Empty;

	public static bool playCrowdAudio;

	public static AudioSource crowdAudio;

	private bool allowDialogSkip;

	private void Awake()
	{
		triggerCollider = GetComponent<BoxCollider2D>();
		// A missing child under this path throws here, because every result is dereferenced
		// without a check.
		Transform transform = GameObject.Find("EndingStage/BossNpcs").transform;
		finalBossObj = transform.Find("FinalBoss").gameObject;
		finalBoss = finalBossObj.GetComponent<BossNpc>();
		airBossObj = transform.Find("AirBoss").gameObject;
		airBoss = airBossObj.GetComponent<BossNpc>();
		airBossObj.SetActive(value: false);
		fireBossObj = transform.Find("FireBoss").gameObject;
		fireBoss = fireBossObj.GetComponent<BossNpc>();
		fireBossObj.SetActive(value: false);
		iceBossObj = transform.Find("IceBoss").gameObject;
		iceBoss = iceBossObj.GetComponent<BossNpc>();
		iceWheelAnim = iceBossObj.transform.Find("IceWheel").GetComponent<Animator>();
		iceBossObj.SetActive(value: false);
		earthBossObj = transform.Find("EarthBoss").gameObject;
		earthBoss = earthBossObj.GetComponent<BossNpc>();
		earthBossObj.SetActive(value: false);
		lightBossAObj = transform.Find("LightningBossA").gameObject;
		lightBossA = lightBossAObj.GetComponent<BossNpc>();
		lightBossAObj.SetActive(value: false);
		lightBossBObj = transform.Find("LightningBossB").gameObject;
		lightBossB = lightBossBObj.GetComponent<BossNpc>();
		lightBossBObj.SetActive(value: false);
	}

	private void Start()
	{
		playCrowdAudio = true;
	}

	public void Update()
	{
		if (playCrowdAudio)
		{
			// Restarts the clip whenever it ends, so the volume is computed only once per replay.
			// Example: with this object 4 units above the camera, the clamp gives 0.5 and the
			// volume is 0.0725; at or below the camera it is 0.02, and from 8 units above it is
			// 0.125.
			if (crowdAudio == null || !crowdAudio.isPlaying)
			{
				float a = 0.02f;
				float b = 0.125f;
				float y = base.transform.position.y;
				Vector3 position = GameController.cameraController.transform.position;
				float volume = Mathf.Lerp(a, b, Mathf.Clamp01((y - position.y) * 0.125f));
				crowdAudio = SoundManager.PlayAudio("CrowdCheer", 1f, ignoreTimeRestriction: false, volume);
			}
		}
		else if (crowdAudio != null)
		{
			crowdAudio.Stop();
			crowdAudio = null;
		}
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		// Reacts only to a Player-tagged object named AllyFloorContact or IgnoreFloorContact; any
		// other collider leaves the trigger armed.
		if (!(col.gameObject.tag == "Player") || (!(col.gameObject.name == "AllyFloorContact") && !(col.gameObject.name == "IgnoreFloorContact")))
		{
			return;
		}
		// Disabling the trigger keeps the cutscene from starting twice.
		triggerCollider.enabled = false;
		int playerID = col.transform.parent.gameObject.GetComponent<Player>().playerID;
		Player[] activePlayers = GameController.activePlayers;
		foreach (Player player in activePlayers)
		{
			// If the first teleport call returns false, it is retried with the last argument
			// false.
			if (player.playerID != playerID && !player.TeleportToPartner(playerID, true, true))
			{
				player.TeleportToPartner(playerID, true, false);
			}
		}
		StartCoroutine(SpawnBosses());
	}

	private IEnumerator SpawnAirBoss()
	{
		// Spawn effects play before the object is activated; the boss then stays in Hidden for
		// 0.27 s before it spins.
		AirBoss.PlaySpawnEffects(airBossObj.transform.position, airBossObj.transform);
		airBossObj.SetActive(value: true);
		airBoss.anim.Play("Hidden", -1, 0f);
		yield return new WaitForSeconds(0.27f);
		airBoss.anim.Play("Spin", -1, 0f);
		yield return Globals.waitForHalf;
		airBoss.anim.Play("SpinEnd", -1, 0f);
		yield return Globals.waitForHalf;
		airBoss.anim.Play("Idle", -1, 0f);
	}

	private IEnumerator SpawnFireBoss()
	{
		FireBoss.PlaySpawnEffects(fireBossObj.transform.position);
		yield return Globals.waitForQuarter;
		fireBossObj.SetActive(value: true);
	}

	private IEnumerator SpawnEarthBoss()
	{
		int refInt = 0;
		// The ref counter is passed in and not read afterwards.
		EarthBoss.SpawnIntroPillars(earthBossObj.transform.position, null, ref refInt);
		earthBossObj.SetActive(value: true);
		earthBoss.anim.Play("Hidden", -1, 0f);
		yield return Globals.waitForOne;
		earthBoss.anim.Play("Intro", -1, 0f);
	}

	private IEnumerator SpawnIceBoss()
	{
		iceBossObj.SetActive(value: true);
		iceBoss.anim.Play("Intro", -1, 0f);
		// The frame skip lets the Intro state take effect before AnimPlayed is checked.
		yield return null;
		while (!iceBoss.anim.AnimPlayed())
		{
			yield return null;
		}
		// Normalized time 1 starts the wheel on the last frame of Fold.
		iceWheelAnim.Play("Fold", -1, 1f);
	}

	private IEnumerator SpawnLightningBoss()
	{
		lightBossAObj.SetActive(value: true);
		lightBossBObj.SetActive(value: true);
		lightBossA.anim.Play("Land", -1, 0f);
		Animator tpAnim = Globals.ChaosInst<Animator>(ChaosBundle.Get("Assets/Prefabs/Effects/Lightning/LightningTeleportEffect.prefab"));
		tpAnim.transform.position = lightBossA.transform.position;
		tpAnim.Play("Land", -1, 0f);
		Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, lightBossA.transform.position);
		SoundManager.PlayWithDistAndSPR("ThunderClap", lightBossA.transform.position);
		lightBossB.anim.Play("DashEnd");
		LightningBoss.EmitStatueMetalBreak(lightBossB.transform.position);
		yield return Globals.waitForOne;
		// The teleport effect is an instance made by this coroutine, so it is destroyed here after
		// one wait.
		Object.Destroy(tpAnim.gameObject);
	}

	public IEnumerator SpawnBosses()
	{
		CameraController cameraControl = GameController.cameraController;
		Vector3 center = ((cameraLockPosition == Vector3.zero) ? cameraControl.transform.position : cameraLockPosition);
		// The current locks are captured before the camera is overridden so the final move can
		// restore them.
		bool horizontal = (overrideCameraLocks ? (!overrideHoriLockValue) : cameraControl.HoriMoveOnly);
		bool vertical = (overrideCameraLocks ? (!overrideVertLockValue) : cameraControl.VertMoveOnly);
		GameController.PauseAllPlayers();
		cameraControl.OverrideAndMoveCameraToLocation(null, finalBossObj.transform.position + bossCameraOffset);
		yield return Globals.waitForQuarter;
		finalBoss.anim.Play("Shield", -1, 0f);
		yield return Globals.waitForHalf;
		StartCoroutine(SpawnAirBoss());
		StartCoroutine(SpawnEarthBoss());
		yield return Globals.waitForHalf;
		StartCoroutine(SpawnFireBoss());
		StartCoroutine(SpawnIceBoss());
		yield return Globals.waitForHalf;
		StartCoroutine(SpawnLightningBoss());
		yield return new WaitForSeconds(1.5f);
		playAllDialog = true;
		currentChaosID = LootManager.GetLockedChaosArcana();
		// Dialog can be skipped only when the win item is already unlocked and
		// GetLockedChaosArcana returned an empty ID.
		allowDialogSkip = Item.IsUnlocked(PlayerWinItem.staticID) && currentChaosID == string.Empty;
		currentDialogID = "FinalBoss-Ending0";
		// Each poll of IsInDialog advances the dialog, so the loop ends once the dialog finishes
		// or is skipped.
		while (IsInDialog)
		{
			yield return null;
		}
		if (playAllDialog)
		{
			yield return Globals.waitForOne;
			finalBoss.anim.Play("Summon", -1, 0f);
			playerWinItemTrans.position = finalBossObj.transform.position + Vector3.up * 2f;
			playerWinItemAnim.Play("Spawn", -1, 0f);
			ParticleEffect p = PoolManager.GetPoolItem<ParticleEffect>("SparkleEffect");
			p.followTransform = playerWinItemSpriteTrans;
			p.Play(3f);
			yield return null;
			// A chime plays whenever the stopwatch is not running, and the stopwatch restarts with
			// a random 0.35 to 0.5 s delay, so chimes repeat until the spawn animation ends.
			ChaosQuickStopwatch qSW = new ChaosQuickStopwatch(0.5f);
			while (!playerWinItemAnim.AnimPlayed())
			{
				if (!qSW.IsRunning)
				{
					qSW.SetDelay(Random.Range(0.35f, 0.5f), stopCurrent: false, autoStart: true);
					SoundManager.PlayAudio("Chime", Random.Range(1f, 1.5f), ignoreTimeRestriction: false, -1f);
				}
				yield return null;
			}
			yield return Globals.waitForOne;
			currentDialogID = "FinalBoss-Ending1";
			while (IsInDialog)
			{
				yield return null;
			}
			playerWinItemAnim.Play("Hidden", -1, 0f);
			p.Stop();
			PlayerRunData winnerData = RunData.GetWinnerData();
			// In co-op the notice goes to the winner's playerID used as an index into
			// activePlayers; otherwise it goes to player 0.
			GameController.activePlayers[(GameController.coopOn && winnerData != null) ? winnerData.playerID : 0].newItemNoticeUI.Display(TextManager.GetItemName(PlayerWinItem.staticID), IconManager.GetItemIcon(PlayerWinItem.staticID));
			SoundManager.PlayAudio("Powerup");
			if (!Item.IsUnlocked(PlayerWinItem.staticID))
			{
				Item.IsUnlocked(PlayerWinItem.staticID, setUnlocked: true);
			}
			finalBoss.anim.Play("SummonRecovery", -1, 0f);
			yield return new WaitForSeconds(1.5f);
		}
		else
		{
			// The skipped path starts the recovery animation 35% in.
			finalBoss.anim.Play("SummonRecovery", -1, 0.35f);
		}
		// Ending2 and the arcana unlock run only when skipping was not allowed.
		if (playAllDialog && !allowDialogSkip)
		{
			currentDialogID = "FinalBoss-Ending2";
			while (IsInDialog)
			{
				yield return null;
			}
			GameController.activePlayers[0].HandleSkillUnlock(currentChaosID, isSignature: true);
			AchievementManager.UnlockAchievement(Achievement.UnlockThreeChaos);
			yield return new WaitForSeconds(1.5f);
		}
		if (playAllDialog)
		{
			currentDialogID = "FinalBoss-Ending3";
			while (IsInDialog)
			{
				yield return null;
			}
		}
		// The camera returns to the saved center with the saved locks, and players are unpaused
		// only after the override finishes.
		cameraControl.OverrideAndMoveCameraToLocation(null, center, 1f, followPlayer: false, setLocks: true, horizontal, vertical);
		while (cameraControl.overrideCameraUpdate)
		{
			yield return null;
		}
		yield return Globals.waitFor0p15;
		GameController.PauseAllPlayers(state: false);
	}

	/// <summary>
	/// The getter has side effects: each read lets the dialog manager process currentDialogID, and
	/// it can clear playAllDialog. After playAllDialog is cleared, every read returns false at
	/// once, so each remaining wait loop ends immediately. Cancel is read only on a poll in which
	/// HandleDialog returns true, and a press from any active player counts.
	/// </summary>
	private bool IsInDialog
	{
		get
		{
			if (playAllDialog)
			{
				if (!GameUI.dialogManager.HandleDialog(currentDialogID, useSpellKey: true))
				{
					return true;
				}
				if (allowDialogSkip)
				{
					Player[] activePlayers = GameController.activePlayers;
					foreach (Player player in activePlayers)
					{
						if (!(player == null) && player.inputDevice.GetButtonDown("Cancel"))
						{
							playAllDialog = false;
						}
					}
				}
			}
			return false;
		}
	}
}
