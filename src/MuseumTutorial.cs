/*
 * Drives the museum hub scene: a looping arcana exhibit, practice loops for two NPC wizards, crowd
 * ambience and the scripted glass-shatter sequence that leaves for the tutorial level. Start
 * builds the pathfinding node map, the shared particle override and the exhibit coroutine. Update
 * polls each frame, starting the wizard loops once and keeping crowd audio alive while
 * playCrowdAudio holds. StartAdventure clears that flag, runs the cutscene on the win item, its
 * glass and the lights, then loads "PlayerRoomTutorial".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class MuseumTutorial : MonoBehaviour {

	public bool showNodeMap;
	public Transform playerWinItemTrans;
	public Animator playerWinItemAnim;
	public Transform playerWinItemSpriteTrans;
	public SpriteRenderer playerWinItemSprite;
	public Light playerWinItemLight;
	public SpriteRenderer glassSpriteBot;
	public SpriteRenderer glassSpriteTop;
	public SpriteRenderer glassSpriteTopBG;
	public GameObject auraEmitter;
	public ParticleSystem sparkleEmitter;
	public Sprite[] glassSprites;
	public Light stageLight;
	public NpcWizard npcWizDash;
	public NpcWizard npcWizFireArc;
	private bool npcWizLoopStarted;
	private bool playCrowdAudio;
	private AudioSource crowdAudio;

	/// <summary>
	/// Skill icons the exhibit shows in turn, wrapping back to the first.
	/// </summary>
	protected string[] skillIDs = new string[]{ Player.ShootFireball.staticID, Player.ShootArrowState.staticID, Player.SummonBoulderShield.staticID, Player.ShootBoltClaymore.staticID, Player.SummonIceWaveState.staticID };

	/// <summary>
	/// Cached waits reused on every yield instead of allocating new ones.
	/// </summary>
	private WaitForSeconds waitForOne = new WaitForSeconds(1f);
	private WaitForSeconds waitForThreeQts = new WaitForSeconds(0.75f);
	private WaitForSeconds waitForHalf = new WaitForSeconds(0.5f);
	private WaitForSeconds waitForQuarter = new WaitForSeconds(0.25f);

	/// <summary>
	/// Built in Start and used by StartAdventure's glass-break emits, so StartAdventure relies on
	/// Start having run.
	/// </summary>
	private static ParticleSystemOverride pSysOverride = null;

	void Start () {
		// The tutorial room's tile grid feeds the pathfinder node map that Update can draw when
		// showNodeMap is on.
		Room unserializedTutorial = transform.Find("DoNotClick/UnserializedTutorial").GetComponent<Room>();

		StartCoroutine(Pathfinder.GenerateNodeMap(unserializedTutorial.tileGrid));

		pSysOverride = new ParticleSystemOverride();
		pSysOverride.startColor = (Color32)new Color(0.86f, 0.79f, 0.62f, 0.5f);
		pSysOverride.startLifetime = 0.66f;
		pSysOverride.radius = 2f;

		StartCoroutine(ArcanaDisplayLoop());

		playCrowdAudio = true;

		// Until the tutorial is cleared, the hub is flagged to play its cutscene.
		if (!GameDataManager.gameData.tutorialCleared) {
			HubEventHandler.playCutSceneOverride = true;
		}
	}

	/// <summary>
	/// Spawns one arcana 1.25 units above the exhibit display and cycles it through spawn, spin,
	/// flash and summon animations while the scene stays loaded.
	/// </summary>
	public IEnumerator ArcanaDisplayLoop() {
		string levelName = Application.loadedLevelName;
		int skillIndex = 0;

		Transform arcanaDisplayTrans = GameObject.Find("Museum").transform.Find("Areas/ArcanaExhibit/Display");
		Arcana arcana = Globals.ChaosInst<Arcana>(Arcana.Prefab, arcanaDisplayTrans, (arcanaDisplayTrans.position + new Vector3(0f, 1.25f, 0f)));

		arcana.light.enabled = false;
		// Background, flash and icon share the Effect layer at orders 0, 1 and 2 so the icon draws
		// on top; the icon takes the background's RGB with the same 0.65 alpha.
		arcana.bgRenderer.color = new Color(arcana.bgRenderer.color.r, arcana.bgRenderer.color.g, arcana.bgRenderer.color.b, 0.65f);
		arcana.bgRenderer.sortingLayerName = "Effect";
		arcana.bgRenderer.sortingOrder = 0;
		SpriteRenderer arcanaFlashSprite = arcana.transform.Find("FlashSprite").GetComponent<SpriteRenderer>();
		arcanaFlashSprite.sortingLayerName = "Effect";
		arcanaFlashSprite.sortingOrder = 1;
		arcana.iconRenderer.color = new Color(arcana.bgRenderer.color.r, arcana.bgRenderer.color.g, arcana.bgRenderer.color.b, 0.65f);
		arcana.iconRenderer.sortingLayerName = "Effect";
		arcana.iconRenderer.sortingOrder = 2;
		arcana.shadowRenderer.enabled = false;
		arcana.shadowRenderer.sortingLayerName = "Effect";
		arcana.useAnimEffect = false;

		yield return null;

		// Activated one frame after setup, once the renderer changes are in place.
		arcana.gameObject.SetActive(true);

		Vector3 ogPos = arcana.transform.position;

		// The loop ends on its own once another level is loaded and the scene name changes.
		while (Application.loadedLevelName == levelName) {
			arcana.transform.position = ogPos;

			arcana.anim.Play("Spawn");
			// Each Play is followed by a one-frame yield so the new animator state is active
			// before AnimPlayed is polled.
			yield return null;
			while (!arcana.anim.AnimPlayed()) { yield return null; }

			yield return waitForQuarter;

			arcana.iconRenderer.sprite = IconManager.GetSkillIcon(skillIDs[skillIndex]);

			arcana.anim.Play("SpinToFront");
			yield return null;
			while (!arcana.anim.AnimPlayed()) { yield return null; }

			arcana.anim.Play("FlashFront");
			yield return null;
			while (!arcana.anim.AnimPlayed()) { yield return null; }

			yield return waitForHalf;

			arcana.anim.Play("SummonEntity");
			yield return null;
			while (!arcana.anim.AnimPlayed()) { yield return null; }

			yield return waitForThreeQts;

			// With five skill ids the index runs 0 to 4, then 5 wraps back to 0.
			skillIndex++;

			if (skillIndex >= skillIDs.Length) {
				skillIndex = 0;
			}
		}
	}

	void Update () {
		if (showNodeMap) {
			foreach (KeyValuePair<Vector2, Node> kvp in Pathfinder.nodeMap) {
				foreach (Node connectedNode in kvp.Value.connectedNodes) {
					Debug.DrawLine(kvp.Value.coordinate, connectedNode.coordinate, Color.gray);
				}
			}
		}

		// Wizard practice loops start only once, on the first frame that has an active player.
		if (!npcWizLoopStarted && GameController.activePlayers.Length > 0) {
			npcWizLoopStarted = true;
			npcWizDash.StartCoroutine(npcWizDash.DashPracticeLoop());
			npcWizFireArc.StartCoroutine(npcWizFireArc.ArcanaPracticeLoop());
		}

		if (playCrowdAudio) {
			// Restarts the murmur whenever it ends, unless sound is paused; once StartAdventure
			// clears the flag, the clip is stopped and dropped.
			if (crowdAudio == null || !crowdAudio.isPlaying) { if (!SoundManager.isPaused) crowdAudio = SoundManager.PlayAudio("CrowdMurmur"); }
		}
		else {
			if (crowdAudio != null) {
				crowdAudio.Stop();
				crowdAudio = null;
			}
		}
	}

	/// <summary>
	/// Scripted exit: fades the stage light, cracks and shatters the display glass, spins and
	/// raises the win item, fires light beams, fills the screen white then black, and loads the
	/// tutorial room.
	/// </summary>
	public IEnumerator StartAdventure () {
		playCrowdAudio = false;
		SoundManager.PlayBGM(string.Empty);
		GameController.PauseAllPlayers(true);
		sparkleEmitter.Stop();
		GameController.cameraController.disablePlayerTracking = true;
		GameController.cameraController.OverrideAndMoveCameraToLocation(null, playerWinItemTrans.position, 1.5f);

		yield return waitForHalf;

		auraEmitter.SetActive(true);

		float origLightIntensity;
		float ogSLightInt, sLightInt, progress;
		ogSLightInt = origLightIntensity = 1f;
		sLightInt = stageLight.intensity;
		// A one-second countdown: progress = 1 - remaining, so after 0.25 s the stage light is
		// three quarters of its start and the item light is 0.375.
		while (ogSLightInt > 0f) {
			ogSLightInt -= Time.deltaTime;
			progress = (1f - (ogSLightInt / origLightIntensity));

			stageLight.intensity = Mathf.Lerp(sLightInt, 0f, progress);
			playerWinItemLight.intensity = Mathf.Lerp(0f, 1.5f, progress);
			yield return null;
		}
		// Forced to zero because the last frame can stop short of exactly zero.
		stageLight.intensity = 0f;

		yield return waitForHalf;

		EmitLightningFromEmblem();
		// glassSprites is read at indices 0 to 3 as successive crack stages, so it needs at least
		// four entries.
		glassSpriteTop.sprite = glassSprites[0];

		yield return waitForHalf;

		EmitLightningFromEmblem();
		glassSpriteTop.sprite = glassSprites[1];

		yield return new WaitForSeconds(0.15f);

		EmitLightningFromEmblem();

		yield return waitForQuarter;

		playerWinItemAnim.Play("Flash");
		glassSpriteBot.enabled = false; // Hide back half of glass
		CameraController.ShakeCamera(0.5f);

		yield return waitForQuarter;

		CameraController.ShakeCamera(0.5f);
		glassSpriteTop.material.SetFloat("_FlashAmount", 1f);
		SoundManager.PlayAudio("ChaosLightningCrackle");
		EmitLightningFromEmblem();
		EmitLightningFromEmblem();
		EmitLightningFromEmblem();

		yield return waitForQuarter;

		glassSpriteTop.material.SetFloat("_FlashAmount", 0f);
		glassSpriteTop.sprite = glassSprites[2];
		glassSpriteTopBG.sprite = glassSprites[3];

		SoundManager.PlayAudio("DisplayGlassShatter");
		PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit(8, (playerWinItemTrans.position + Vector3.up), pSysOverride);
		PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(4, (playerWinItemSpriteTrans.position + Vector3.up), pSysOverride);
		PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(8, playerWinItemSpriteTrans.position, pSysOverride);
		PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit(15, playerWinItemTrans.position, pSysOverride);
		SoundManager.PlayAudio("Shatter");
		playerWinItemAnim.Play("Float");
		auraEmitter.SetActive(false);

		GameController.cameraController.OverrideAndMoveCameraToLocation(null, playerWinItemTrans.position, 0.1f, false);
		yield return waitForOne;

		playerWinItemAnim.Play("SpinUp");
		SoundManager.PlayAudio("CrestSpinUp");

		yield return null;

		GameController.cameraController.OverrideAndMoveCameraToLocation(null, (playerWinItemTrans.position + (Vector3.up * 2)), 2f);

		while (!playerWinItemAnim.AnimPlayed()) { yield return null; }

		yield return waitForQuarter;

		// Raise Minimap Piece slightly
		playerWinItemTrans.position = playerWinItemTrans.position + (Vector3.up * 2.5f);

		playerWinItemAnim.Play("Flash");

		yield return waitForQuarter;

		CameraController.ShakeCamera(0.5f);

		yield return new WaitForSeconds(0.2f);

		CameraController.ShakeCamera(0.75f);

		SoundManager.PlayAudio("LightBeamWindup");

		// Three bursts; the first fires 3 beams, later ones take an integer Random.Range(2, 3),
		// which returns 2.
		int flareCount = 3;
		int flareVariance = 3;
		bool preFlareVar = true;
		float prevRot = 0f;

		while (flareCount > 0) {
			flareCount--;

			if (!preFlareVar) {
				flareVariance = UnityEngine.Random.Range(2, 3);
			}
			else {
				preFlareVar = false;
			}

			prevRot = UnityEngine.Random.Range(0f, 360f);

			// Spawn main ray beams
			for (int i = 0; i < flareVariance; i++) {
				AnimEffect runeBeam = PoolManager.GetPoolItem<AnimEffect>("LightBeam");
				// Beams are spaced evenly around a random start and each jittered by up to 45
				// degrees; e.g. start 10 with 3 beams centres them on 10, 130 and 250.
				float rot = prevRot + ((360f / flareVariance) * i);
				float rotMax = rot;

				runeBeam.Play(playerWinItemTrans.position, string.Empty, 0f, default(Vector2), UnityEngine.Random.Range(0.5f, 1.25f), 1f, new Vector3(0f, 0f, UnityEngine.Random.Range((rot - 45f), (rotMax + 45f))));
			}

			CameraController.ShakeCamera(0.2f);

			EmitLightningFromEmblem();

			yield return new WaitForSeconds(UnityEngine.Random.Range(0.08f, 0.15f));
		}

		// After loop

		yield return new WaitForSeconds(0.15f);

		CameraController.ShakeCamera(1f);
		SoundManager.PlayAudio("LightFillScreen");

		// The fill pivot is set to the item's viewport position so the white fill grows from the
		// item, and it is re-aimed each frame until AnimPlayed(0.5f) reports true.
		GameController.overlayEffects.imageTrans.pivot = Camera.main.WorldToViewportPoint(playerWinItemTrans.position);
		GameController.overlayEffects.imageTrans.anchoredPosition = new Vector3(0f, 0f);
		GameController.overlayEffects.anim.Play("HoriWhiteFill");

		yield return null;

		while (!GameController.overlayEffects.anim.AnimPlayed(1.25f)) {
			if (!GameController.overlayEffects.anim.AnimPlayed(0.5f)) {
				GameController.overlayEffects.imageTrans.pivot = Camera.main.WorldToViewportPoint(playerWinItemTrans.position);
			}

			yield return null;
		}

		GameController.overlayEffects.anim.Play("WhiteToBlack");

		yield return waitForOne;

		// Loaded after the one-second wait that follows the switch to WhiteToBlack.
		GameController.LoadLevel("PlayerRoomTutorial");

		yield return null;
	}

	/// <summary>
	/// One lightning burst from the item sprite: a camera shake of 0.25 to 0.5, 2 to 5 particles
	/// (the integer maximum is excluded) and a crackle sound.
	/// </summary>
	void EmitLightningFromEmblem () {
		CameraController.ShakeCamera(Random.Range(0.25f, 0.5f));
		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(Random.Range(2, 6), playerWinItemSpriteTrans.position, null);
		SoundManager.PlayAudio("ChaosLightningCrackle");
	}
}
