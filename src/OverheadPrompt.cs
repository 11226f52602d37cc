using UnityEngine;

/// <summary>
/// The button icon that floats over a player or an interactable, telling which input to press.
/// Initialize binds it to a target, the input scheme whose icons it shows and a height above the
/// target; DisplayPrompt shows a button's icon and HidePrompt hides it. PlayShakeAnalog shows the
/// "shake the stick" prompt (frozen players). Pooled prompts (PoolManager) are shared
/// by NPCs, stores and pickups; a player keeps its own.
/// </summary>
public class OverheadPrompt : MonoBehaviour
{
    public const string prefabPath = "Assets/Prefabs/UI/OverheadPrompt.prefab";
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get(prefabPath)); }
    }

    public const string shakeAnalogName = "ShakeAnalog";

    private Transform targetTrans;
    private ChaosInputDevice.InputScheme inputScheme;
    private float height;
    private float xOffset;

    private SpriteRenderer buttonIcon;
    private GameObject actionButtonObj;
    private GameObject shakeAnalogObj;
    private bool refsFound;

    private string currentPrompt = string.Empty;
    private bool pulse;
    private float pulseTimer;
    private Vector3 iconScale = Vector3.one;

    /// <summary>
    /// The name of the prompt that is showing, or empty when hidden.
    /// </summary>
    public string CurrentPrompt { get { return currentPrompt; } }

    void Awake()
    {
        FindRefs();
        HideAll();
    }

    private void FindRefs()
    {
        if (refsFound)
        {
            return;
        }
        refsFound = true;

        Transform child = transform.Find("ButtonIcon");
        buttonIcon = child != null ? child.GetComponent<SpriteRenderer>() : GetComponentInChildren<SpriteRenderer>(true);
        if (buttonIcon != null)
        {
            iconScale = buttonIcon.transform.localScale;
        }
        child = transform.Find("ActionButton");
        actionButtonObj = child != null ? child.gameObject : null;
        child = transform.Find(shakeAnalogName);
        shakeAnalogObj = child != null ? child.gameObject : null;
    }

    public void Initialize(Transform givenTarget, ChaosInputDevice.InputScheme givenScheme, float givenHeight, float givenXOffset = 0f)
    {
        targetTrans = givenTarget;
        inputScheme = givenScheme;
        height = givenHeight;
        xOffset = givenXOffset;
        FollowTarget();
    }

    /// <summary>
    /// Shows the icon of buttonName ("Interact", "Confirm", "Slot0"...) in the bound scheme.
    /// showActionButton adds the frame that marks the button as the action to press now; pulse
    /// makes the icon throb. Called every frame by some callers, so it only redraws.
    /// </summary>
    public void DisplayPrompt(string buttonName, bool showActionButton = false, bool pulse = false)
    {
        FindRefs();
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        currentPrompt = buttonName;
        this.pulse = pulse;

        if (shakeAnalogObj != null)
        {
            shakeAnalogObj.SetActive(false);
        }
        if (buttonIcon != null)
        {
            buttonIcon.sprite = GameUI.GetInputSprite(inputScheme, buttonName);
            buttonIcon.enabled = true;
            buttonIcon.transform.localScale = iconScale;
        }
        if (actionButtonObj != null)
        {
            actionButtonObj.SetActive(showActionButton);
        }
        FollowTarget();
    }

    /// <summary>
    /// With a name, hides only when that prompt is the one showing; empty hides any prompt.
    /// </summary>
    public void HidePrompt(string promptName = "")
    {
        if (!string.IsNullOrEmpty(promptName) && promptName != currentPrompt)
        {
            return;
        }
        HideAll();
    }

    /// <summary>
    /// Shows the shake-the-stick prompt, its shake animation played at animSpeed, until the
    /// caller hides it with HidePrompt("ShakeAnalog").
    /// </summary>
    public void PlayShakeAnalog(float animSpeed)
    {
        FindRefs();
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        currentPrompt = shakeAnalogName;
        pulse = false;
        if (buttonIcon != null)
        {
            buttonIcon.enabled = false;
        }
        if (actionButtonObj != null)
        {
            actionButtonObj.SetActive(false);
        }
        if (shakeAnalogObj != null)
        {
            shakeAnalogObj.SetActive(true);
            Animator shakeAnim = shakeAnalogObj.GetComponent<Animator>();
            if (shakeAnim != null)
            {
                shakeAnim.speed = animSpeed;
                shakeAnim.Play(shakeAnalogName, -1, 0f);
            }
        }
        FollowTarget();
    }

    private void HideAll()
    {
        FindRefs();
        currentPrompt = string.Empty;
        pulse = false;
        if (buttonIcon != null)
        {
            buttonIcon.enabled = false;
            buttonIcon.transform.localScale = iconScale;
        }
        if (actionButtonObj != null)
        {
            actionButtonObj.SetActive(false);
        }
        if (shakeAnalogObj != null)
        {
            shakeAnalogObj.SetActive(false);
        }
    }

    private void FollowTarget()
    {
        if (targetTrans == null)
        {
            return;
        }
        Vector3 targetPos = targetTrans.position;
        transform.position = new Vector3(targetPos.x + xOffset, targetPos.y + height, transform.position.z);
    }

    void LateUpdate()
    {
        if (currentPrompt == string.Empty)
        {
            return;
        }
        // A prompt whose target is gone hides itself.
        if (targetTrans == null)
        {
            HideAll();
            return;
        }
        FollowTarget();

        if (pulse && buttonIcon != null && currentPrompt != shakeAnalogName)
        {
            pulseTimer += Time.deltaTime;
            float scale = 1f + 0.1f * Mathf.Sin(pulseTimer * Mathf.PI * 2f);
            buttonIcon.transform.localScale = iconScale * scale;
        }
    }
}
