/*
 * A per-player overlay that follows the player's hurt box every frame and shows pings, respawn
 * prompts, a cast bar and a shield bar. Awake only looks up child objects by name and hides the
 * shield bar. Start needs parentPlayer to be set. It fetches the Player and its Health and creates
 * a cast bar if none was assigned. It also picks the respawn icon for keyboard or gamepad input.
 * Update moves the HUD and refreshes the shield bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHUD : MonoBehaviour
{
	public GameObject parentPlayer;
	private Player playerScript;
	private Health playerHealth;

	public CastBar castBar;
	private Image cooldownPingImage;
	private Image miscPingImage;
	private Animator cdPingAnimator;
	private Animator miscPingAnimator;

	private GameObject respawnImage;
	private GameObject respawnText;

	private Image playerShieldBar;
	private Image playerShieldBarBG;

	private void Awake()
	{
		Transform cooldownPing = transform.Find("CooldownPing");
		Transform miscPing = transform.Find("MiscPing");

		cooldownPingImage = cooldownPing.Find("Cooldown").GetComponent<Image>();
		miscPingImage = miscPing.Find("Misc").GetComponent<Image>();
		cdPingAnimator = cooldownPing.GetComponent<Animator>();
		miscPingAnimator = miscPing.GetComponent<Animator>();

		respawnImage = transform.Find("PlayerDeathMenu/RespawnImage").gameObject;
		respawnText = transform.Find("PlayerDeathMenu/RespawnText").gameObject;

		playerShieldBar = transform.Find("PlayerShieldBar").GetComponent<Image>();
		playerShieldBarBG = transform.Find("PlayerShieldBarBG").GetComponent<Image>();

		playerShieldBar.enabled = false;
		playerShieldBarBG.enabled = false;
	}

	private void Start()
	{
		playerScript = parentPlayer.GetComponent<Player>();
		playerHealth = playerScript.health;

		if (castBar == null)
		{
			// The new bar is created under the HUD's parent, as a sibling, and is then given the
			// player's transform to follow.
			castBar = CastBar.Prefab.ChaosInst<CastBar>(transform.parent, transform.position);
			castBar.parentTrans = parentPlayer.transform;
			castBar.SetBarDimensions(0.44f, 0.56f, 0.7f, 0.71f);
			castBar.GetComponent<Canvas>().overrideSorting = true;
		}

		respawnImage.GetComponent<Image>().sprite = playerScript.IsKeyboardInput ? GameUI.KeyboardKeyIcons["Space"] : GameUI.UIButtonIcons["GamepadButtonGreen"];
	}

	private void Update()
	{
		transform.position = playerScript.hurtBoxTransform.position;
		HandleShieldBar();
	}

	public void MiscPing(string itemID)
	{
		miscPingImage.sprite = IconManager.GetItemIcon(itemID);
		// Layer -1 and normalized time 0 restart the animation from its start even if it is
		// already playing.
		miscPingAnimator.Play("MiscPing", -1, 0);
	}

	public void CooldownPing(string skillID)
	{
		cooldownPingImage.sprite = IconManager.GetSkillIcon(skillID);
		cdPingAnimator.Play("CooldownReady", -1, 0);
	}

	public void ToggleBars(bool enable = true)
	{
		if (castBar != null)
		{
			castBar.gameObject.SetActive(enable);
		}
	}

	public void ToggleRespawnOptions(bool showOption = true)
	{
		respawnImage.SetActive(showOption);
		respawnText.SetActive(showOption);
	}

	private void HandleShieldBar()
	{
		// A shield of zero or less hides both images. Otherwise fillAmount takes ShieldPercentage,
		// which Image clamps to the range 0 to 1.
		if (playerHealth.CurrentShieldValue <= 0)
		{
			playerShieldBar.enabled = false;
			playerShieldBarBG.enabled = false;
		}
		else
		{
			playerShieldBar.enabled = true;
			playerShieldBarBG.enabled = true;

			playerShieldBar.fillAmount = playerHealth.ShieldPercentage;
		}
	}
}
