/*
 * A marker sprite that follows a player, or a locked position, and turns to face the player's
 * input direction. Update, LateUpdate and Activate each do nothing until Initialize has run.
 * SetColors gives a brighter, glowing look in co-op and a faint white outline otherwise. Activate
 * reapplies it from the colour saved in Initialize. Rotation is skipped while the player's state
 * name contains Pause, Dead or Fall, or while the pause menu is paused.
 */
using UnityEngine;

public class PlayerMarker : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;
	public SpriteRenderer outlineRenderer;

	public Sprite glowSprite;
	public Sprite outlineSprite;

	private Transform playerTransform;
	private Player player;

	private bool initialized = false;
	[HideInInspector] public bool isActive = false;
	private bool lockAtPosition = false;
	private Vector3 lockPosition;

	private static Color singlePlayerColor = new Color(1, 1, 1, 0.0784f);

	private static Color singleOutlineColor = new Color(1, 1, 1, 0.11764f);

	private static Color coopOutlineColor = new Color(1, 1, 1, 0.17f);

	private Color coopColor = new Color(1, 1, 1, 0.75f);

	private Color ogCoopColor = new Color(1, 1, 1, 0.75f);

	public static GameObject _playerMarkerPrefab;
	public static GameObject PlayerMarkerPrefab
	{
		get
		{
			if (_playerMarkerPrefab == null)
			{
				_playerMarkerPrefab = ChaosBundle.Get("Assets/Prefabs/Player/PlayerMarker.prefab");
			}

			return _playerMarkerPrefab;
		}
		// The setter discards the value, so the prefab comes from the public field or the bundle.
		set { }
	}

	public void Awake()
	{
		initialized = false;
	}

	public void Initialize(Player newPlayer, Color pColor)
	{
		playerTransform = newPlayer.transform;
		player = newPlayer;
		ogCoopColor = pColor;
		SetColors(pColor);

		initialized = true;
	}

	public void SetColors(Color pColor)
	{
		if (spriteRenderer == null || outlineRenderer == null)
		{
			return;
		}

		if (GameController.coopOn)
		{
			float h, s, v;
			Color.RGBToHSV(pColor, out h, out s, out v);

			// Hue is kept while saturation rises by 0.12 and value by 0.1. For example, 0.5 and
			// 0.8 become 0.62 and 0.9, and the input alpha is restored on the next line.
			coopColor = Color.HSVToRGB(h, s + 0.12f, v + 0.1f);
			coopColor = new Color(coopColor.r, coopColor.g, coopColor.b, pColor.a);
			spriteRenderer.color = coopColor;
			outlineRenderer.color = coopOutlineColor;
			outlineRenderer.sprite = glowSprite;
		}
		else
		{
			spriteRenderer.color = singlePlayerColor;
			outlineRenderer.sprite = outlineSprite;
			outlineRenderer.color = singleOutlineColor;
		}
	}

	public void Activate()
	{
		if (initialized)
		{
			isActive = true;

			SetColors(ogCoopColor);

			if (spriteRenderer != null)
			{
				spriteRenderer.enabled = true;
			}

			if (outlineRenderer != null)
			{
				outlineRenderer.enabled = true;
			}
		}
	}

	public void Disable()
	{
		isActive = false;

		spriteRenderer.enabled = false;
		outlineRenderer.enabled = false;
	}

	public void SetLockPosition(Vector3 lockPos, bool activate = true)
	{
		lockPosition = lockPos;
		lockAtPosition = true;

		if (activate)
		{
			Activate();
		}
	}

	/// <summary>
	/// Clears the lock so LateUpdate goes back to following the player. Passing true also hides the
	/// marker.
	/// </summary>
	public void ReleasePositionLock(bool disable = false)
	{
		lockAtPosition = false;

		if (disable)
		{
			Disable();
		}
	}

	public void Update()
	{
		if (!initialized || player == null 
		|| player.currentStateName.Contains("Pause") || player.currentStateName.Contains("Dead")
		|| player.currentStateName.Contains("Fall") || GameUI.pauseMenu.paused)
		{
			return;
		}

		transform.localEulerAngles = Globals.GetRotationVector(player.GetInputVector(false, true, true));
	}

	/// <summary>
	/// Placement happens in LateUpdate, after every Update of the frame has run.
	/// </summary>
	public void LateUpdate()
	{
		if (!initialized || player == null)
		{
			return;
		}

		if (lockAtPosition)
		{
			transform.position = lockPosition;
		}
		else
		{
			transform.position = playerTransform.position;
		}
	}
}
