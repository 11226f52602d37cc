/*
 * An interactable circle that starts a mini-boss encounter. A living player inside its trigger
 * gets an Interact prompt and the Standby animation. Update lets that player go if they die or
 * move over 2 units away. Pressing Interact breaks the current altar, activates the room's
 * ExitRoomEventHandler, hides the circle and bursts its aura particles. After activation, Update
 * and both trigger callbacks return at once. The latest started instance is held in a static
 * field.
 */
using System;
using UnityEngine;

public class MiniBossActivationCircle : MonoBehaviour
{
    private Player player;
    private Animator anim;
    private bool miniBossActivated;
    private ParticleSystem fgAuraEmitter;
    private ParticleSystem bgAuraEmitter;
    private ExitRoomEventHandler exitRoomEventHandler;
    private SpriteRenderer[] skullRenderers;
    private static Color disabledColor;

    public static MiniBossActivationCircle currentMiniBossActivationCircle = null;

    private float overheadPromptHeight = 2.5f;

    public OverheadPrompt CurrentOverheadPrompt
    {
        // Reading takes a prompt from the pool only when none is held. Assigning null hides and
        // drops it; assigning anything else does nothing.
        get => overHeadPrompt ?? (overHeadPrompt = PoolManager.GetPoolItem<OverheadPrompt>());
        set
        {
            if (value == null && overHeadPrompt != null)
            {
                overHeadPrompt.HidePrompt(string.Empty);
                overHeadPrompt = null;
            }
        }
    }
    private OverheadPrompt overHeadPrompt;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        fgAuraEmitter = transform.Find("AuraEmitterFG").GetComponent<ParticleSystem>();
        bgAuraEmitter = transform.Find("AuraEmitterBG").GetComponent<ParticleSystem>();

		Transform skulls = base.transform.Find("Skulls");
		// One renderer per skull, found as Skull0 up to Skull(maxSkulls-1) under the Skulls child.
		skullRenderers = new SpriteRenderer[EnemyCounterBar.maxSkulls];
		for (int i = 0; i < EnemyCounterBar.maxSkulls; i++)
		{
			skullRenderers[i] = skulls.Find("Skull" + i.ToString()).GetComponent<SpriteRenderer>();
		}
		LevelGenerator.levelGeneratedEventHandlers += new LevelGenerator.LevelGeneratedEventHandler(OnLevelGenerated);

		// The shared dim tint is set by the first instance to wake, as black at a quarter opacity.
		if (disabledColor == default(Color))
		{
			disabledColor = new Color(0f, 0f, 0f, 0.25f);
		}
	}

	private void Start()
	{
		currentMiniBossActivationCircle = this;
	}

	public void SetSkullStates(bool[] skullStates = null, bool enableAll = false, bool disableAll = false)
    {
        if (skullStates == null && !enableAll && !disableAll)
            return;

		for (int i = 0; i < EnemyCounterBar.maxSkulls; i++)
		{
			// enableAll overrides the rest and paints black. Otherwise the array decides each
			// index, and disableAll with no array dims every skull. A given array needs at least
			// maxSkulls entries.
			if (enableAll || (skullStates != null && skullStates[i]))
				skullRenderers[i].color = Color.black;
			else if (disableAll || !skullStates[i])
				skullRenderers[i].color = disabledColor;
		}
    }

    private void GetExitRoomEventHandler()
    {
		Room componentInParent = GetComponentInParent<Room>();
		Transform transform = null;
		if (componentInParent != null)
		{
			// Expected at Enemies/ExitRoomEventHandler under the enclosing Room; if either is
			// missing, the field keeps its previous value.
			transform = componentInParent.transform.Find("Enemies/ExitRoomEventHandler");
		}
		if (transform != null)
		{
			exitRoomEventHandler = transform.GetComponent<ExitRoomEventHandler>();
		}
	}

	public virtual void Update()
    { 
        if (player == null || miniBossActivated)
            return;

        // For example, a player 2.5 units away loses the prompt, and the circle returns to
        // Disabled.
        if (player.IsDead || Vector2.Distance(player.transform.position, transform.position) > 2f)
        {
            player = null;
            CurrentOverheadPrompt = null;
            anim.Play("Disabled", -1, 0f);
            return;
        }

        if (player.inputDevice.GetButtonDown("Interact"))
        {
            Activate();
        }
    }

    private void Activate()
    {
        CurrentOverheadPrompt = null;
        miniBossActivated = true;
        CameraController.ShakeCamera(1f, false);

        if (MiniBossAltar.currentMiniBossAltar != null)
            MiniBossAltar.currentMiniBossAltar.Break();

        // Looks the handler up again when the level-generated lookup found none.
        if (exitRoomEventHandler == null)
            GetExitRoomEventHandler();
        if (exitRoomEventHandler != null)
            exitRoomEventHandler.Activate();

        anim.Play("Hide", -1, 0f);
        fgAuraEmitter.Emit(15);
        bgAuraEmitter.Emit(15);
    }

    private void OnLevelGenerated()
    {
        GetExitRoomEventHandler();
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if (miniBossActivated)
            return;

        if (player == null)
        {
            // Only one player is held at a time. The prompt and Standby appear only if that
            // player's state name lacks Dead.
            player = Player.CheckForPlayer(col);
            if (player != null && !player.fsm.currentStateName.Contains("Dead"))
            {
                CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight, 0f);
                CurrentOverheadPrompt.DisplayPrompt("Interact", false, false);
                anim.Play("Standby", -1, 0f);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (miniBossActivated)
            return;

        if (player != null && !player.fsm.currentStateName.Contains("Dead"))
        {
            CurrentOverheadPrompt = null;
            player = null;
            anim.Play("Disabled", -1, 0f);
        }
    }

    private void OnDestroy()
    {
        // A new delegate for the same instance method matches the one added in Awake, so this
        // removes it.
        LevelGenerator.levelGeneratedEventHandlers -= new LevelGenerator.LevelGeneratedEventHandler(OnLevelGenerated);

    }
}
