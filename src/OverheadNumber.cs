using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class OverheadNumber : MonoBehaviour
{
    //Static settings
    public static Color defaultBorderColor = new Color(0f, 0f, 0f, 0.5f); //Half-transparent black
    public static float globalScaleMultiplier = 1f;

    //Components
    public Image damageDownIcon;
    public Image damageUpIcon;
    Text numberText;
    Outline numberBorder;
    Image critSplash;
    Image healCritSplash;
    Animator anim;
    Canvas canvas;
    //Settings
    const float flyDist = 1f;       //Max movement away from initial position

    //New
    Vector3 activationPosition = Vector3.zero;
    Vector3 finalPosition = Vector3.zero;
    Vector3 xOffset = Vector3.zero;
    float dynamicScale = 1;         //Saved scale value of the number text and critical splash

    //Tracking
    bool isRunning;                 //True if the number is animating
    float flyTimePercentage;        //How long its been flying from 0-100% complete
    ChaosQuickStopwatch flyStopwatch = new ChaosQuickStopwatch(0.5f);
    Transform activeTransform;//Read only transform of the object being followed

    //Functions
    void Awake()
    {
        anim = GetComponent<Animator>();
        numberText = transform.Find("Canvas/Damage").GetComponent<Text>();
        TextManager.AddUIRef("",numberText);
        numberBorder = transform.Find("Canvas/Damage").GetComponent<Outline>();
        numberBorder.effectColor = defaultBorderColor;
        critSplash = transform.Find("Canvas/CritSplash").GetComponent<Image>();
        critSplash.enabled = false;
        healCritSplash = transform.Find("Canvas/HealCritSplash").GetComponent<Image>();
        healCritSplash.enabled = false;
        activeTransform = null;
        anim.enabled = false;
        canvas = transform.Find("Canvas").GetComponent<Canvas>();
    }

    public void Activate(string displayText, Vector2 originVector, Color fillColor, Color borderColor, Vector3 parentPosition, Transform parentTransform=null, bool activeXval = true, float textScaleVal=1, bool isCrit=false, OverheadNumberIcon icon = OverheadNumberIcon.None, CritType critType=CritType.Default)
    {
        //Hide any icons
        damageUpIcon.enabled = false;
        damageDownIcon.enabled = false;

        //Update any icons that are enabled
        switch (icon)
        {
            case OverheadNumberIcon.DamageDown:
                // Places the icon left of the text, further left for longer strings, e.g. 3
                // characters gives -0.625 - 0.705 = -1.33.
                damageDownIcon.rectTransform.anchoredPosition = new Vector2(-0.625f - (displayText.Length * 0.235f), 0);
                damageDownIcon.enabled = true;
                break;
            case OverheadNumberIcon.DamageUp:
                damageUpIcon.rectTransform.anchoredPosition = new Vector2(-0.625f - (displayText.Length * 0.235f), 0);
                damageUpIcon.enabled = true;
                break;
            default:
                break;
        }

        activeTransform = parentTransform;
        // A followed transform overrides the given position, but only at activation; the number
        // does not keep tracking it.
        activationPosition = parentTransform==null?parentPosition:parentTransform.position;

        //Determine target position relative to parent transform x-position
        xOffset = activeXval ? ((originVector.x - activationPosition.x) < 0)?Vector3.right:Vector3.left * flyDist : Vector3.zero;
        finalPosition = activationPosition + xOffset;
        transform.position = activationPosition;

        //Scale the Canvas and splash "dynamically" based off given scale value
        dynamicScale = Mathf.Clamp(textScaleVal, 1, 1.5f);
        numberText.transform.localScale =Vector3.one * dynamicScale * globalScaleMultiplier;
        // The crit splash ignores globalScaleMultiplier and is always 1.1875 times the clamped
        // scale.
        critSplash.transform.localScale = Vector3.one * dynamicScale*1.1875f;

        //Set text and border colors
        numberText.text = displayText;
        numberText.color = fillColor;
        numberBorder.effectColor = borderColor;

        //Always hide the crit splash first
        healCritSplash.enabled = false;
        critSplash.enabled = false;
        //Show the crit splash
        if (isCrit)
        {
            switch (critType)
            {
                case CritType.Default:
                default:
                    healCritSplash.enabled = false;
                    critSplash.enabled = true;
                    break;
                case CritType.Heal:
                    healCritSplash.enabled = true;
                    critSplash.enabled = false;
                    break;
            }
        }

        //Activate the animation and cancel any wait time
        anim.enabled = true;
        // Restarts from frame 0 so a reused pooled number replays the animation from the
        // beginning.
        anim.Play("OverheadText", -1, 0);

        //Activate the object and start traveling
        canvas.enabled = true;
        flyTimePercentage = 0;
        flyStopwatch.IsRunning = true;
        isRunning = true;
        // Each activation starts a new coroutine; an older one on a reused number keeps running,
        // since it only stops when isRunning goes false.
        StartCoroutine(LerpPosition());
    }

    public void Deactivate()
    {
        anim.enabled = false;
        canvas.enabled=false;
        flyStopwatch.IsRunning = false;
        isRunning = false;
    }

    /// <summary>
    /// Moves the number from the activation point to the offset point over the stopwatch duration,
    /// then stops.
    /// </summary>
    IEnumerator LerpPosition()
    {
        //Runs until the coroutine ends or the number is deactivated
        while (isRunning)
        {
            //Calculate time percentage that it takes to travel
            flyTimePercentage = flyStopwatch.TimePercentage;

            //Update position here
            transform.position = Vector3.Lerp(activationPosition, finalPosition, flyTimePercentage);

            //If reach 100%, then stop
            if (flyTimePercentage >= 1)
            {
                isRunning = false;
            }
            yield return null;
        }
    }
}
