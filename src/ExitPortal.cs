/*
 * Runs a level exit. Prepare and Deactivate toggle its shine animation, mini arcana and sound, and
 * Close starts a teleport effect that Update follows frame by frame. Once the effect passes
 * tpEffectHideTime, all active players are hidden. Once it reaches 1 or stops playing,
 * LoadNextLevel either opens the end-game summary or hands off to the child NextLevelLoader.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExitPortal : MonoBehaviour
{

	public static float tpEffectHideTime = 0.1f;
	[HideInInspector]
	public Animator anim;
	[HideInInspector]
	public NextLevelLoader nextLevelLoader;

	Animator arcanaAnim;
	AnimEffect tpAnimEffect;
	bool tpStarted;
	bool tpStartedSkippedFrame;
	bool playersHidden;
	public bool queueEndGameSummary;

	public bool disableMiniArcana;
	public bool hideArcanaOnSpawn;

	public void Awake()
	{
		anim = GetComponent<Animator>();

		if (!disableMiniArcana)
		{
			GameObject arcana = Instantiate(ChaosBundle.Get("Assets/Prefabs/Items/ArcanaMini.prefab"), Vector3.zero, Quaternion.identity, transform);
			arcana.transform.localPosition = new Vector3(0, 1.0625f, 0);
			arcanaAnim = arcana.GetComponent<Animator>();
			
			if (hideArcanaOnSpawn) arcanaAnim.Play("Hidden");
		}
	}

	public void Start()
	{
		nextLevelLoader = transform.Find("NextLevelTrigger").GetComponent<NextLevelLoader>();
		// Boss rush forces the summary off; otherwise the Inspector value stands.
		nextLevelLoader.showLevelSummary &= !Level.isBossRushMode;

		Globals.AddItemRepeller(nextLevelLoader.gameObject, 2);
	}

	public void Update()
	{
		// The first frame after Close is skipped, so the effect's time and playing flag are read
		// from the next frame on.
		if (tpStarted && !tpStartedSkippedFrame)
		{
			tpStartedSkippedFrame = true;
			return;
		}

		if (tpStarted)
		{
			float animTime = tpAnimEffect.GetAnimTime();
			if (!playersHidden && (animTime >= tpEffectHideTime || !tpAnimEffect.playing))
			{
				foreach (Player player in GameController.activePlayers)
				{
					if (player != null)
					{
						player.Hide();
					}
				}
				playersHidden = true;
			}
			else if (animTime >= 1f || !tpAnimEffect.playing)
			{
				tpStarted = false;
				LoadNextLevel();
			}
		}
	}

	public virtual void Close()
	{
		tpStarted = true;

		GameController.PauseAllPlayers(true);
		GameController.allies.Clear();

		DustEmitter poolItem = PoolManager.GetPoolItem<DustEmitter>();
		int burstCount = 200;
		Vector3? emitPos = transform.position;
		poolItem.EmitCircle(burstCount, 1f, -1f, -1f, emitPos);

		anim.Play("Teleport");
		tpAnimEffect = PoolManager.GetPoolItem<AnimEffect>("TeleportEffect");
		tpAnimEffect.Play(transform.position);
	}

	public void LoadNextLevel()
	{
		if (queueEndGameSummary)
		{
			GameUI.deathSummary.Activate(-1);
		}
		else
		{
			nextLevelLoader.LoadNextLevel();
		}
	}

	AudioSource prepareAudio;

	public void Prepare()
	{
		anim.Play("Prepare");
		if (!disableMiniArcana) arcanaAnim.Play("Spin");

		prepareAudio = SoundManager.PlayIfNotPlaying("PortalShine", prepareAudio, transform);
	}

	public void Deactivate()
	{
		// Ignored once the teleport has begun, so the Teleport animation keeps playing.
		if (!tpStarted)
		{
			anim.Play("Deactivate");
			if (!disableMiniArcana) arcanaAnim.Play("Idle");

			if (prepareAudio != null)
			{
				prepareAudio.Stop();
				prepareAudio = null;
			}
		}
	}
}
