/*
 * Base class for the spell book pages. Each page adds its transitionID to the parent SpellBookUI's
 * pendingTransitions while a timed toggle runs, and throttles menu navigation with two timers.
 */
using System.Collections.Generic;
using UnityEngine;

public class SBPlayerUI : PlayerUIBase
{
    private SpellBookUI sbRef;
    /// <summary>
    /// Armed by the first move after neutral input, giving the longer initial repeat delay.
    /// </summary>
    public ChaosQuickStopwatch navTimer; // 0.25f
    /// <summary>
    /// Armed by each further move while input stays held, so held repeats come faster.
    /// </summary>
    public ChaosQuickStopwatch autoNavTimer; // 0.125f
    protected string transitionID = "spellBookTransition";
    public bool navDelayReset = true;

    public override void Awake()
    {
        base.Awake();

        navTimer = new ChaosQuickStopwatch(0.25f);
        autoNavTimer = new ChaosQuickStopwatch(0.125f);
    }

    public override void Start()
    {
        base.Start();

        sbRef = transform.parent.GetComponent<SpellBookUI>();
    }

    public override void PreToggleOverTime()
    {
        base.PreToggleOverTime();

        // sbRef is only assigned in Start, so a timed toggle needs Start to have run first.
        sbRef.pendingTransitions.Add(transitionID);
    }

    public override void PostToggleOverTime()
    {
        base.PostToggleOverTime();

        sbRef.pendingTransitions.Remove(transitionID);
    }

    public virtual bool PreHandleSelection(InputDirection inputDir)
    {
        bool selectionAllowed = true;

        if(inputDir == InputDirection.None)
        {
            // Releasing the input restores the long first delay for the next press.
            navDelayReset = true;
            navTimer.IsRunning = false;
            autoNavTimer.IsRunning = false;
            return false;
        }

        if(navTimer.IsRunning || autoNavTimer.IsRunning)
        {
            return false;
        }

        return selectionAllowed;
    }

    public virtual void PostHandleSelection()
    {
        SoundManager.PlayAudio("MenuMove");

        if (navDelayReset)
        {
            navDelayReset = false;
            navTimer.IsRunning = true;
        }
        else
        {
            autoNavTimer.IsRunning = true;
        }
    }
}
