using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the run modifiers (RunMod) bought in the hub for the current run and calls their hooks:
/// Activate when added (if activateImmediately), OnLevelWasLoaded after each scene load and
/// OnLoadComplete when the loading screen finishes, each only while the mod's use flag is set.
/// Once GameController marks the run as over (resetHubVars), every mod is deactivated and dropped
/// on the next scene load.
/// </summary>
public class RunModifier : MonoBehaviour
{
    private readonly List<RunMod> activeMods = new List<RunMod>();
    private bool subscribedToLoadingScreen;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        SubscribeToLoadingScreen();
    }

    void OnDestroy()
    {
        if (subscribedToLoadingScreen && GameController.loadingScreen != null)
        {
            GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
        }
        subscribedToLoadingScreen = false;
    }

    private void SubscribeToLoadingScreen()
    {
        if (subscribedToLoadingScreen || GameController.loadingScreen == null)
        {
            return;
        }
        GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
        subscribedToLoadingScreen = true;
    }

    public bool HasMod(string modID)
    {
        for (int i = 0; i < activeMods.Count; i++)
        {
            if (activeMods[i].modID == modID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A mod whose ID is already held is not added twice.
    /// </summary>
    public void AddMod(RunMod newMod)
    {
        if (newMod == null || HasMod(newMod.modID))
        {
            return;
        }

        activeMods.Add(newMod);
        if (newMod.activateImmediately)
        {
            newMod.Activate();
        }
    }

    public void ClearMods()
    {
        // Copied first, so a mod's Deactivate cannot change the list being walked.
        RunMod[] mods = activeMods.ToArray();
        activeMods.Clear();
        foreach (RunMod mod in mods)
        {
            mod.Deactivate();
        }
    }

    void OnLevelWasLoaded(int level)
    {
        SubscribeToLoadingScreen();

        if (GameController.resetHubVars)
        {
            ClearMods();
            return;
        }

        foreach (RunMod mod in activeMods.ToArray())
        {
            if (mod.useOnLevelWasLoaded)
            {
                mod.OnLevelWasLoaded();
            }
        }
    }

    private void OnLoadComplete()
    {
        foreach (RunMod mod in activeMods.ToArray())
        {
            if (mod.useOnLoadComplete)
            {
                mod.OnLoadComplete();
            }
        }
    }
}
