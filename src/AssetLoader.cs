/*
 * Downloads two Unity asset bundles, keyed "Ded" and "Static", and spawns the character and static
 * environment from them. When default bundles are chosen, it spawns them from the serialized
 * prefabs instead. InitLoad starts the DownloadBundles coroutine. That coroutine remembers its
 * arguments for a retry or fallback, fetches the bundles one after another while a side coroutine
 * drives the loading bar, and calls the callback once both are stored. A failure unloads what was
 * fetched and offers a retry or the defaults. InstantiateAssetBundles and InstantiateSchoolDed
 * must run only after that callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.Networking;

public class AssetLoader : MonoBehaviour
{
    public bool testAssets = false;
    public GameObject DedSoroban;
    public GameObject SchoolSign;
    public GameObject StaticEnvironment;
    public GameObject Trees;
    public GameObject Lights;

    public AnimationClip[] animationClips;

    /// <summary>
    /// Filled by DownloadBundles; a non-empty dictionary makes InitLoad skip downloading and call
    /// back at once.
    /// </summary>
    public Dictionary<string, AssetBundle> Bundles { get; private set; }

    private bool TestAssets
    {
        get => false;
        set => testAssets = value;
    }

    public bool useDefaultBundles = false;
    private bool startLoading = false;
    public bool isForceClearCache = false;
    public bool loadGameAfterBundle = false;

    Action lastCallback;
    Uri[] lastUri;
    uint[] lastVersion;

    public const string DedSorobanObjectName = "DedSoroban";
    private const string SchoolSignObjectName = "SchoolSign";
    private const string StaticEnvironmentObjectName = "StaticEnvironment";
    private const string TreesObjectName = "Trees";
    private const string LightsObjectName = "Lights";

    [NonSerialized] public bool isBundeLoading;
    /// <summary>
    /// The loading bar is split into this many equal slices, and each bundle fills one, so with 3
    /// parts both downloads together reach about two thirds.
    /// </summary>
    public float loadingParts => Singleton<Session>.I.LoadGamingScene ? 3 : 2;

    public void InitLoad(Action callback, Uri[] uri, uint[] version)
    {
        loadGameAfterBundle = false;
        if (Bundles != null && Bundles.Count > 0)
        {
            callback();
            return;
        }

        Bundles = new Dictionary<string, AssetBundle>();

        isBundeLoading = true;
        StartCoroutine(DownloadBundles(callback, uri, version));
    }

    /// <summary>
    /// Unloads every loaded bundle together with objects loaded from them, then empties Unity's
    /// bundle cache so the next download fetches fresh data. ClearCache returns false when the
    /// cache is in use, which only logs a warning.
    /// </summary>
    public void ForceClearCache()
    {
        Bundles?.Clear();
        useDefaultBundles = false;
        startLoading = false;
        isForceClearCache = true;
        Singleton<Session>.I.bundlesLoaded = false;
        AssetBundle.UnloadAllAssetBundles(true);
        if (!Caching.ClearCache())
            Utils.LogHelper.ReportWarning("Unable to clear asset bundles cache");
    }

    /// <summary>
    /// Without default bundles, Bundles must already hold "Ded" and "Static" or the lookups throw.
    /// args[0] places the character, which is skipped when args is empty. The other objects go at
    /// the origin. The callback runs even if some prefab is missing.
    /// </summary>
    public void InstantiateAssetBundles(Action instantiateCallback, params KeyValuePair<Vector3, Quaternion>[] args)
    {
        var dedSorobanPrefab = useDefaultBundles ? DedSoroban : Bundles["Ded"].LoadAsset<GameObject>(DedSorobanObjectName);
        if (dedSorobanPrefab != null && args.Length > 0)
        {
            var dedSorobanInstance = Instantiate(dedSorobanPrefab, args[0].Key, args[0].Value);
            dedSorobanInstance.name = DedSorobanObjectName;
        }

        var staticEnvironmentPrefab = useDefaultBundles ? StaticEnvironment : Bundles["Static"].LoadAsset<GameObject>(StaticEnvironmentObjectName);
        if (staticEnvironmentPrefab != null)
        {
            var staticEnvironmentInstance = Instantiate(staticEnvironmentPrefab, Vector3.zero, Quaternion.identity);
            staticEnvironmentInstance.name = StaticEnvironmentObjectName;
        }

        var treesPrefab = useDefaultBundles ? Trees : Bundles["Static"].LoadAsset<GameObject>(TreesObjectName);
        if (treesPrefab != null)
        {
            var treesInstance = Instantiate(treesPrefab, Vector3.zero, Quaternion.identity);
            treesInstance.name = TreesObjectName;
        }

        var lightsPrefab = useDefaultBundles ? Lights : Bundles["Static"].LoadAsset<GameObject>(LightsObjectName);
        if (lightsPrefab != null)
        {
            var lightsInstance = Instantiate(lightsPrefab, Vector3.zero, Quaternion.identity);
            lightsInstance.name = LightsObjectName;
        }

        instantiateCallback();
    }

    /// <summary>
    /// Unlike InstantiateAssetBundles, the callback fires only when a prefab was found and spawned.
    /// </summary>
    public void InstantiateSchoolDed(Action callback, Vector3 dedPosition, Quaternion dedRotation)
    {
        var dedSorobanPrefab = useDefaultBundles ? DedSoroban : Bundles["Ded"].LoadAsset<GameObject>(DedSorobanObjectName);
        if (dedSorobanPrefab != null)
        {
            var dedSorobanInstance = Instantiate(dedSorobanPrefab, dedPosition, dedRotation);
            dedSorobanInstance.name = DedSorobanObjectName;
            callback?.Invoke();
        }
    }

    private void ShowBundleError(string text)
    {
        // The download has ended, so a later InitLoad starts it again from the first bundle.
        startLoading = false;
        // Unload(true) also destroys assets loaded from each bundle, so a partial download leaves
        // nothing loaded before the dictionary is cleared.
        foreach (var bundle in Bundles.Values)
            bundle.Unload(true);
        Bundles.Clear();
        UIPrimeController.GoLoadingPanel(false);
        // Outside the gaming scene no popup is shown once the loading panel is hidden.
        if (!Singleton<Session>.I.LoadGamingScene)
            return;

        Singleton<PopupController>.I.Show(text, 5, PopupType.Buttons,
            null, new[] {AppManager.GetLangString("RetryText"), AppManager.GetLangString("Default")},
            new Action[] {() =>
                {
                    Singleton<PopupController>.I.SkipMessage();
                    // Retry is scheduled 0.1 s later by method name instead of running inside the
                    // popup's button handler.
                    Invoke(nameof(ReloadBundleLoading), 0.1f);
                    return;
                },
                () =>
                {
                    Singleton<PopupController>.I.SkipMessage();
                    UseDefaultBundles();
                    return;
                }
            });
    }

    /// <summary>
    /// Continues with the callback stored by the last DownloadBundles call, so that call must have
    /// happened first.
    /// </summary>
    private void UseDefaultBundles()
    {
        useDefaultBundles = true;
        lastCallback();
    }

    public void ReloadBundleLoading()
    {
        // The flag is reset first (a failed download has reset it too), so DownloadBundles passes
        // its startLoading guard.
        startLoading = false;
        ForceClearCache();
        StartCoroutine(DownloadBundles(lastCallback, lastUri, lastVersion));
        UIPrimeController.GoLoadingPanel(true);
    }

    IEnumerator DownloadBundles(Action callback, Uri[] uri, uint[] version)
    {
        // Stored before any early exit so ReloadBundleLoading and UseDefaultBundles can reuse them
        // even when this run stops early.
        lastCallback = callback;
        lastUri = uri;
        lastVersion = version;

        if (uri == null)
            yield break;

        // Blocks a second concurrent download; a failed download and clearing the cache (also on a
        // reload) reset this flag.
        if (startLoading)
            yield break;

        startLoading = true;

        // On the macOS player, or when any URI is null, nothing is downloaded and the built-in
        // prefabs are used at once.
        if (Application.platform == RuntimePlatform.OSXPlayer || uri.Any(uri1 => uri1 == null))
        {
            UseDefaultBundles();
            Debug.Log("USING DEFAULT BUNDLES");
            yield break;
        }

        // Index 0 is the character bundle and index 1 the static one, so uri and version need at
        // least two entries each; the version number lets Unity's cache keep or replace a stored
        // copy.
        var request = UnityWebRequestAssetBundle.GetAssetBundle(uri[0], version[0]);
        // Progress runs on the UI controller and stops by itself once the request is done.
        Singleton<UIPrimeController>.I.StartCoroutine(Progress(request));
        yield return request.SendWebRequest();
        while (!request.isDone)
        {
        }

        Utils.LogHelper.ProcessResponse(request, true);
        if (request.isNetworkError || request.isHttpError || request.error != null)
        {
            ShowBundleError(request.error + " at URI=" + request.url);
            Utils.LogHelper.ReportWarning(request.error);
            yield break;
        }

        var dedBundle = DownloadHandlerAssetBundle.GetContent(request);

        if (dedBundle == null)
        {
            ShowBundleError("Failed to unpack AssetBundle!");
            Utils.LogHelper.ReportWarning("Failed to unpack AssetBundle!");
            yield break;
        }

        Bundles.Add("Ded", dedBundle);

        request = UnityWebRequestAssetBundle.GetAssetBundle(uri[1], version[1]);
        // The second download starts its slice where the first ended; with 2 parts, half done here
        // shows 0.5 / 2 + 0.5 = 0.75.
        Singleton<UIPrimeController>.I.StartCoroutine(Progress(request, 1f / loadingParts));
        yield return request.SendWebRequest();
        while (!request.isDone)
        {
        }
        Utils.LogHelper.ProcessResponse(request, true);
        if (request.isNetworkError || request.isHttpError || request.error != null)
        {
            ShowBundleError(request.error + " at URI=" + request.url);
            Utils.LogHelper.ReportWarning(request.error);
            yield break;
        }

        var staticBundle = DownloadHandlerAssetBundle.GetContent(request);
        if (staticBundle == null)
        {
            ShowBundleError("Failed to unpack AssetBundle!");
            Utils.LogHelper.ReportWarning("Failed to unpack AssetBundle!");
            yield break;
        }

        Bundles.Add("Static", staticBundle);

        yield return new WaitForEndOfFrame();
        callback();
    }

    /// <summary>
    /// Maps one request's 0 to 1 progress into its slice of the loading bar, refreshing once per
    /// frame.
    /// </summary>
    IEnumerator Progress(UnityWebRequest request, float startProgress = 0)
    {
        while (!request.isDone)
        {
            var p = request.downloadProgress / loadingParts + startProgress;
            Singleton<UIPrimeController>.I.loadingPanel.Refresh(p);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// With testAssets set in the inspector, the serialized prefabs are used instead of downloaded
    /// bundles.
    /// </summary>
    private void Start()
    {
        if (testAssets)
        {
            useDefaultBundles = true;
        }
    }
}
