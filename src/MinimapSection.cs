/*
 * Controls the visibility of one minimap block. A hidden block becomes visible when a collider
 * named "AllyMinimapRevealer" enters its trigger or when Reveal is called, and Hide undoes this.
 * Each change keeps Minimap.revealedSectionCount in step and notifies minimapRevealEventHandlers.
 * Live sections stay in a static list from Start until OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinimapSection : MonoBehaviour
{
    private MeshRenderer meshRenderer;
    private BoxCollider2D minimapCol;
    private bool revealedByPlayer;

    public delegate void MinimapRevealEvent(bool actual);
    public static MinimapRevealEvent minimapRevealEventHandlers;

    public static List<MinimapSection> MinimapSections
    {
        get
        {
            if(_minimapSections == null) { _minimapSections = new List<MinimapSection>(); } // failsafe
            return _minimapSections;
        }
    }
    private static List<MinimapSection> _minimapSections;

    private void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        minimapCol = GetComponent<BoxCollider2D>();
        MinimapSections.Add(this);
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.name == "AllyMinimapRevealer")
        {
            Reveal(true);
        }
    }

    public void Reveal(bool collidedWithPlayer = false)
    {
        // The counter and event change only when the renderer actually flips, so repeated calls do
        // not double count; the argument is passed on to listeners.
        if (meshRenderer != null && meshRenderer.enabled == false)
        {
            meshRenderer.enabled = true;
            Minimap.revealedSectionCount++;
            if(minimapRevealEventHandlers != null) { minimapRevealEventHandlers(collidedWithPlayer); }
        }

        // becomes player revealed, which has infinite reveal
        if (!revealedByPlayer && collidedWithPlayer)
        {
            revealedByPlayer = collidedWithPlayer;
            // The trigger is switched off so a player-revealed block is not triggered again.
            minimapCol.enabled = false;
        }

        // Reveal a colored version if it's not revealed permemantly by the player
        if (!collidedWithPlayer && !revealedByPlayer)
        {
            // Accessing material gives this renderer its own material instance; other reveals tint
            // the block, while player reveals draw it white.
            meshRenderer.material.color = new Color(0.5f, 0.55f, 0.8f);
        }
        else { meshRenderer.material.color = Color.white; }
    }

    public void Hide(bool excludePlayerReveals = false)
    {
        // revealedByPlayer is never cleared, so a player-revealed block hidden here is drawn white
        // on its next Reveal.
        if (excludePlayerReveals && revealedByPlayer) { return; }

        if (meshRenderer != null && meshRenderer.enabled == true)
        {
            meshRenderer.enabled = false;
            // The collider is re-enabled so the player can reveal the block again.
            minimapCol.enabled = true;
            Minimap.revealedSectionCount--;
            if (minimapRevealEventHandlers != null) { minimapRevealEventHandlers(false); }
        }
    }

    private void OnDestroy()
    {
        MinimapSections.Remove(this);
    }
}
