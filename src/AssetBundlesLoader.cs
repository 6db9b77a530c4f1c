/*
 * Downloads and keeps the game's asset bundles (a scene singleton kept across scenes). The bundle
 * list registers each bundle's parameters (AddBundleParams); LoadBundles downloads the named ones
 * over HTTP from their URLs, keeping each file under persistentDataPath/bundles/ so that the same
 * version is read from disk next time (until GeneralSettings.cacheExpirationDelay seconds, when
 * set, have passed), and opens them with AssetBundle.LoadFromMemory. The asset getters answer
 * from a loaded bundle and otherwise, when asked to, from Resources: a bundle is laid out like the
 * Resources folder, so the same path finds the asset in either.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AssetBundlesLoader : MonoSingleton<AssetBundlesLoader>
{
    private const string SETTINGS_BUNDLE = "settings";
    private const string CACHE_FOLDER = "bundles";

    private readonly Dictionary<string, BundleParams> _bundleParams = new Dictionary<string, BundleParams>();
    private readonly Dictionary<string, AssetBundle> _loadedBundles = new Dictionary<string, AssetBundle>();
    private readonly Dictionary<string, int> _loadedVersions = new Dictionary<string, int>();

    private int _bundlesToLoad;
    private int _bundlesDone;
    private WWW _currentDownload;

    protected override void Init()
    {
        base.Init();
        DontDestroyOnLoad(gameObject);
    }

    public void AddBundleParams(BundleParams bundleParams)
    {
        _bundleParams[bundleParams.name] = bundleParams;
    }

    public bool IsAssetBundleLoaded(string bundleName)
    {
        return _loadedBundles.ContainsKey(bundleName);
    }

    /// <summary>
    /// Loads every named bundle that is registered and not loaded in its listed version; names
    /// missing from the bundle list are skipped. onStartLoad runs only when something has to be
    /// loaded; onLoaded gets false if any of them failed.
    /// </summary>
    public void LoadBundles(IEnumerable<string> bundleNames, Action onStartLoad, Action<bool> onLoaded)
    {
        var toLoad = new List<BundleParams>();
        foreach (string bundleName in bundleNames)
        {
            BundleParams bundleParams;
            int loadedVersion;
            if (!_bundleParams.TryGetValue(bundleName, out bundleParams))
            {
                continue;
            }
            if (_loadedVersions.TryGetValue(bundleName, out loadedVersion) && loadedVersion == bundleParams.fullVersion)
            {
                continue;
            }
            toLoad.Add(bundleParams);
        }

        if (toLoad.Count == 0)
        {
            if (onLoaded != null)
            {
                onLoaded(true);
            }
            return;
        }

        if (onStartLoad != null)
        {
            onStartLoad();
        }
        StartCoroutine(LoadBundlesCoroutine(toLoad, onLoaded));
    }

    /// <summary>
    /// 0..1 over the bundles being loaded now; 1 when nothing is loading.
    /// </summary>
    public float GetLoadingProgress()
    {
        if (_bundlesToLoad == 0)
        {
            return 1f;
        }
        float current = _currentDownload != null ? _currentDownload.progress : 0f;
        return Mathf.Clamp01((_bundlesDone + current) / _bundlesToLoad);
    }

    /// <summary>
    /// An asset by its path in the bundle (such as "Assets/Resources/GameSettings.asset"); from
    /// Resources the part after the last "Resources/" is used, without extension.
    /// </summary>
    public T GetBundleAsset<T>(string bundleName, string assetPath, bool resourcesFallback) where T : UnityEngine.Object
    {
        T asset = LoadFromBundle<T>(bundleName, assetPath);
        if (asset == null && resourcesFallback)
        {
            string path = assetPath;
            int resources = path.LastIndexOf("Resources/", StringComparison.Ordinal);
            if (resources >= 0)
            {
                path = path.Substring(resources + "Resources/".Length);
            }
            asset = Resources.Load<T>(WithoutExtension(path));
        }
        return asset;
    }

    /// <summary>
    /// An asset by its name; from Resources it is looked for in a folder named after the bundle,
    /// then at the top.
    /// </summary>
    public T GetBundleAssetByName<T>(string bundleName, string assetName, bool resourcesFallback) where T : UnityEngine.Object
    {
        T asset = LoadFromBundle<T>(bundleName, assetName);
        if (asset == null && resourcesFallback)
        {
            asset = Resources.Load<T>(bundleName + "/" + assetName) ?? Resources.Load<T>(assetName);
        }
        return asset;
    }

    /// <summary>
    /// An asset file of a folder, such as Pets/cat.png; from Resources without the extension.
    /// </summary>
    public T GetResourceAsset<T>(string bundleName, string folder, string assetName, string extension, bool resourcesFallback) where T : UnityEngine.Object
    {
        string path = string.IsNullOrEmpty(folder) ? assetName : folder + "/" + assetName;
        T asset = LoadFromBundle<T>(bundleName, string.IsNullOrEmpty(extension) ? path : path + "." + extension);
        if (asset == null && resourcesFallback)
        {
            asset = Resources.Load<T>(path);
        }
        return asset;
    }

    /// <summary>
    /// A settings XML file: folder/name (name alone when folder is null) from the "settings"
    /// bundle, otherwise from Resources; null when it is in neither.
    /// </summary>
    public TextAsset GetSettingsXMLAsset(string folder, string name)
    {
        string path = string.IsNullOrEmpty(folder) ? name : folder + "/" + name;
        return LoadFromBundle<TextAsset>(SETTINGS_BUNDLE, path) ?? Resources.Load<TextAsset>(path);
    }

    private T LoadFromBundle<T>(string bundleName, string assetName) where T : UnityEngine.Object
    {
        AssetBundle bundle;
        if (string.IsNullOrEmpty(assetName) || !_loadedBundles.TryGetValue(bundleName, out bundle) || bundle == null)
        {
            return null;
        }
        return bundle.Contains(assetName) ? bundle.LoadAsset<T>(assetName) : null;
    }

    private IEnumerator LoadBundlesCoroutine(List<BundleParams> toLoad, Action<bool> onLoaded)
    {
        _bundlesToLoad += toLoad.Count;
        bool allLoaded = true;
        foreach (BundleParams bundleParams in toLoad)
        {
            byte[] bytes = ReadCachedBundle(bundleParams);
            if (bytes == null)
            {
                WWW www = new WWW(bundleParams.fileName);
                _currentDownload = www;
                yield return www;
                _currentDownload = null;
                if (string.IsNullOrEmpty(www.error))
                {
                    bytes = www.bytes;
                    WriteCachedBundle(bundleParams, bytes);
                }
                else
                {
                    Debug.LogErrorFormat("Bundle {0} not downloaded: {1}", bundleParams.name, www.error);
                }
            }

            AssetBundle bundle = bytes != null ? AssetBundle.LoadFromMemory(bytes) : null;
            if (bundle != null)
            {
                AssetBundle old;
                if (_loadedBundles.TryGetValue(bundleParams.name, out old) && old != null)
                {
                    old.Unload(false);
                }
                bundle.name = bundleParams.name;
                _loadedBundles[bundleParams.name] = bundle;
                _loadedVersions[bundleParams.name] = bundleParams.fullVersion;
                Debug.LogFormat("Bundle {0} v{1} loaded", bundleParams.name, bundleParams.version);
            }
            else
            {
                allLoaded = false;
            }
            _bundlesDone++;
        }

        if (_bundlesDone >= _bundlesToLoad)
        {
            _bundlesDone = 0;
            _bundlesToLoad = 0;
        }
        if (onLoaded != null)
        {
            onLoaded(allLoaded);
        }
    }

    private static string GetCachePath(BundleParams bundleParams)
    {
        return Path.Combine(Application.persistentDataPath, CACHE_FOLDER, bundleParams.name + "_" + bundleParams.fullVersion + ".bundle");
    }

    private static byte[] ReadCachedBundle(BundleParams bundleParams)
    {
        string path = GetCachePath(bundleParams);
        if (!File.Exists(path))
        {
            return null;
        }
        int expiration = ResourceManager.GetGeneralSettings().cacheExpirationDelay;
        if (expiration > 0 && (DateTime.UtcNow - File.GetLastWriteTimeUtc(path)).TotalSeconds > expiration)
        {
            return null;
        }
        return File.ReadAllBytes(path);
    }

    private static void WriteCachedBundle(BundleParams bundleParams, byte[] bytes)
    {
        string path = GetCachePath(bundleParams);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    private static string WithoutExtension(string path)
    {
        int dot = path.LastIndexOf('.');
        return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
    }
}
