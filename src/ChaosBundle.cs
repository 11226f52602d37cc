/*
 * Loads Unity AssetBundles from StreamingAssets and hands out assets from them. LoadBundle loads
 * the core and sfx bundles once, synchronously. Background music lives in a separate bundle slot
 * that LoadBGM replaces asynchronously, one load at a time. The generic Get methods read only from
 * the core bundle, GetSFX from sfx and GetBGM from the current music bundle, so LoadBundle must
 * run before any of them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

public static class ChaosBundle
{
    public static string BundlePath
    {
        get
        {
            // Built lazily and cached. The public _bundlePath can be set earlier to point
            // somewhere else.
            if (_bundlePath == null)
            {
                _bundlePath = Application.streamingAssetsPath + "/";
            }

            return _bundlePath;
        }
    }

    public static string _bundlePath;
    
    public enum BundleType { Core, Sfx, Bgm }

    /// <summary>
    /// Bgm holds null until a music bundle finishes loading.
    /// </summary>
    public static Dictionary<BundleType, AssetBundle> bundleDict = new Dictionary<BundleType, AssetBundle>();
    static AssetBundle coreBundle;

    /// <summary>
    /// Guards LoadBundle so that repeat calls do not load the bundles again.
    /// </summary>
    public static bool bundleLoaded = false;
    public static bool bgmLoadInProgress = false;

    public static string lastBGM = string.Empty;

    public static void LoadBundle()
    {
        if (bundleLoaded) return;

        // AssetBundle.LoadFromFile returns null if the file cannot be loaded, and Get would then
        // throw on coreBundle.
        bundleDict[BundleType.Core] = AssetBundle.LoadFromFile(BundlePath + "core");
        coreBundle = bundleDict[BundleType.Core];

        bundleDict[BundleType.Sfx] = AssetBundle.LoadFromFile(BundlePath + "sfx");
        // Creating the Bgm key now lets LoadBGM and GetBGM index it without a
        // KeyNotFoundException.
        bundleDict[BundleType.Bgm] = null;

        // Loads every asset of each non-null bundle up front. The Bgm slot is null at this point.
        foreach (AssetBundle bundle in bundleDict.Values)
        {
            if (bundle != null) bundle.LoadAllAssets();
        }

        bundleLoaded = true;
    }

    public static IEnumerator LoadBGMAsync(string givenName)
    {
        while (bgmLoadInProgress) yield return null;

        // The wait above makes each load finish before the next starts, because every loader waits
        // while the flag is set.
        bgmLoadInProgress = true;

        AssetBundleCreateRequest abcr = AssetBundle.LoadFromFileAsync(BundlePath + givenName);
        abcr.allowSceneActivation = true;

        yield return abcr;

        while (!abcr.isDone) yield return null;

        // The slot is replaced only after the request completes, so GetBGM returns null until
        // then.
        bundleDict[BundleType.Bgm] = abcr.assetBundle;

        yield return null;

        bgmLoadInProgress = false;
    }
    
    public static T GetWithComponent<T>(string assetPath) where T : Component
    {
        return ChaosBundle.Get(assetPath).GetComponent<T>();
    }

    /// <summary>
    /// Always reads from the core bundle, whatever the asset type.
    /// </summary>
    public static T Get<T>(string assetPath) where T : UnityEngine.Object
    {
        return coreBundle.LoadAsset<T>(assetPath);
    }

    public static T[] GetWithSubAssets<T>(string assetPath) where T : UnityEngine.Object
    {
        return coreBundle.LoadAssetWithSubAssets<T>(assetPath);
    }

    /// <summary>
    /// GetWithComponent builds on this and throws if the asset is missing, because GetComponent is
    /// then called on null.
    /// </summary>
    public static GameObject Get(string assetPath)
    {
        return Get<GameObject>(assetPath);
    }

    public static void LoadBGM(string givenName)
    {
        // Asking again for the current track or for an empty name does nothing.
        if (lastBGM == givenName || givenName == string.Empty) return;

        lastBGM = givenName;

        // Unload(false) frees the old bundle but keeps any clips already taken from it.
        if (bundleDict[BundleType.Bgm] != null) bundleDict[BundleType.Bgm].Unload(false);

        // Without a GameController instance, lastBGM still changes but nothing loads, and a later
        // call with the same name returns early.
        if (GameController.Instance != null) GameController.Instance.StartCoroutine(LoadBGMAsync(lastBGM));
    }

    public static AudioClip GetBGM(string assetPath)
    {
        // Null when no music bundle is loaded.
        return bundleDict[BundleType.Bgm] == null ? null : bundleDict[BundleType.Bgm].LoadAsset<AudioClip>(assetPath);
    }

    public static AudioClip GetSFX(string assetPath)
    {
        // Reads the sfx entry directly, so LoadBundle must have run first or the dictionary lookup
        // throws.
        return bundleDict[BundleType.Sfx].LoadAsset<AudioClip>(assetPath);
    }
}
