/*
 * Shows an icon card for an overdrive skill and removes it in timed steps. Update first waits for
 * the current animation to finish and then holds the card for durationTime. It then plays FadeOut
 * and, after that animation also finishes, destroys or deactivates the object. durationStarted and
 * fadeAnimPlayed record the step reached, and OnEnable resets them so a deactivated card can be
 * shown again.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;
using UnityEngine.UI;

//For use with overdrive skills, shows the skill or type icon when initiated and a fade animation afterwards
public class OverdriveCard : MonoBehaviour
{
    //Prefab
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab??(prefab=ChaosBundle.Get($"Assets/Prefabs/Effects/Cards/OverdriveCard.prefab"));
        }
    }

    //Settings
    public float durationTime = 1f;
    public bool destroyOnDisable = true;

    //Components
    [HideInInspector] public Animator anim;
    SpriteRenderer iconSpriteRenderer;
    SpriteRenderer iconBurstSpriteRenderer;

    //Others
    bool durationStarted = false;
    bool fadeAnimPlayed = false;
    int durationStopwatchID = -1;

    //Functions
    void Awake()
    {
        anim = GetComponent<Animator>();
        transform.Find("Sprite/FrameSprite").GetComponent<SpriteRenderer>().material.SetFloat("_PaletteIndex", 1f);
        iconSpriteRenderer = transform.Find("Sprite/IconSprite").GetComponent<SpriteRenderer>();
        iconBurstSpriteRenderer = transform.Find("Sprite/IconBurstSprite").GetComponent<SpriteRenderer>();
        durationStarted = false;
        fadeAnimPlayed = false;
    }
    void OnEnable()
    {
        durationStarted = false;
        fadeAnimPlayed = false;
        durationStopwatchID = -1;
    }
    void Update()
    {
        if (!anim.AnimPlayed())
        {
            return;
        }

        // Each pass of this check advances one step: the first starts the hold timer, the next
        // starts FadeOut, and the one after that, reached only after FadeOut has played, disables
        // the card.
        if (ChaosStopwatch.Check(durationStopwatchID))
        {
            if (!durationStarted)
            {
                durationStarted = true;
                durationStopwatchID = ChaosStopwatch.Begin(durationTime);
            }
            else
            {
                if (!fadeAnimPlayed)
                {
                    fadeAnimPlayed = true;
                    anim.Play("FadeOut");
                }
                else
                {
                    DisableCard();
                }
            }
        }
    }

    public void DisableCard()
    {
        if (destroyOnDisable)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void ForceFadeOut()
    {
        // Does nothing if the fade has already begun or the card is inactive; otherwise it stops
        // the hold timer and jumps straight to the fade step.
        if (fadeAnimPlayed||!gameObject.activeSelf){return;}

        ChaosStopwatch.Stop(durationStopwatchID);
        durationStarted = true;
        fadeAnimPlayed = true;
        anim.Play("FadeOut");
    }

    public void SetSkillIcon(string iconID)
    {
        iconSpriteRenderer.sprite = IconManager.GetSkillIcon(iconID);
        // The burst sprite mirrors the icon so both layers show the same skill.
        iconBurstSpriteRenderer.sprite = iconSpriteRenderer.sprite;
    }
}
