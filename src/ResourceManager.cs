/*
 * Loads settings, text data, prefabs and location assets. When the "settings" bundle is loaded,
 * settings-type assets come from it at fixed asset paths; otherwise they come from Resources by
 * name. Resources loads go through a static cache keyed by type and path. Location assets are
 * looked up first in the shared location bundle and then in the bundle for the current chapter's
 * location.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class ResourceManager
{
    /// <summary>
    /// The key is the type name followed by the resource path; only assets that loaded are stored.
    /// </summary>
    private static Dictionary<string, UnityEngine.Object> _cache = new Dictionary<string, UnityEngine.Object>();

    public static GeneralSettings GetGeneralSettings()
    {
        return GetResource<GeneralSettings>("GeneralSettings");
    }

    public static GameSettings GetGameSettings()
    {
        // The bundle is preferred once loaded, so downloaded settings override the built-in ones.
        if (MonoSingleton<AssetBundlesLoader>.HasInstance && MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded("settings"))
        {
            return MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAsset<GameSettings>
            (
                "settings",
                "Assets/Resources/GameSettings.asset",
                true
            );
        }
        else
        {
            return GetResource<GameSettings>("GameSettings");
        }
    }

    public static TextAsset GetProductData()
    {
        if (MonoSingleton<AssetBundlesLoader>.HasInstance && MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded("settings"))
        {
            return MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAsset<TextAsset>
            (
                "settings",
                "Assets/Resources/StoreProductsData.txt",
                true
            );
        }
        else
        {
            return GetResource<TextAsset>("StoreProductsData");
        }
    }

    public static TextAsset GetSpecialOffersData()
    {
        if (MonoSingleton<AssetBundlesLoader>.HasInstance && MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded("settings"))
        {
            return MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAsset<TextAsset>
            (
                "settings",
                "Assets/Resources/SpecialOffers.txt",
                true
            );
        }
        else
        {
            return GetResource<TextAsset>("SpecialOffers");
        }
    }

    public static AnalyticsSettings GetAnalyticsSettings()
    {
        return GetResource<AnalyticsSettings>("AnalyticsSettings");
    }

    public static AdsSettings GetAdsSettings()
    {
        return GetResource<AdsSettings>("AdsSettings");
    }

    /// <summary>
    /// From the bundle, the name maps to an XML file under Assets/Localization/Resources; from
    /// Resources, the name is used as given.
    /// </summary>
    public static TextAsset GetLanguageFile(string path)
    {
        if (MonoSingleton<AssetBundlesLoader>.HasInstance && MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded("settings"))
        {
            string assetPath = string.Format("Assets/Localization/Resources/{0}.xml", path);
            return MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAsset<TextAsset>
            (
                "settings",
                assetPath,
                true
            );
        }
        else
        {
            return GetResource<TextAsset>(path);
        }
    }

    public static GameObject GetNavigationPoints()
    {
        string path = "Navigations/Waypoints";

        if (MonoSingleton<AssetBundlesLoader>.HasInstance && MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded("settings"))
        {
            string assetPath = string.Format("Assets/Resources/{0}.prefab", path);
            return MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAsset<GameObject>
            (
                "settings",
                assetPath,
                true
            );
        }
        else
        {
            return GetResource<GameObject>(path);
        }
    }

    /// <summary>
    /// Needs an AssetBundlesLoader instance. It tries "location_all" first; if the asset is not
    /// there and a QuestSystem exists, it tries the current chapter's bundle, e.g. location index 3
    /// gives "location_3".
    /// </summary>
    public static T GetLocationAsset<T>(string assetName) where T : UnityEngine.Object
    {
        T locationAsset = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<T>("location_all", assetName, true);

        if (locationAsset == null && MonoSingleton<Assets.Scripts.Quests.QuestSystem>.HasInstance)
        {
            Assets.Scripts.Quests.Chapter currentChapter = MonoSingleton<Assets.Scripts.Quests.QuestSystem>.Instance.GetCurrentChapter();
            int currentLocationIndex = currentChapter.LocationIndex;
            string bundleName = string.Format("location_{0}", currentLocationIndex);
            locationAsset = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<T>(bundleName, assetName, true);
        }

        return locationAsset;
    }

    public static T GetResource<T>(string path, string prefabName = "") where T : UnityEngine.Object
    {
        string resPath = path;
        // A non-empty prefabName is appended as a sub-path, e.g. "UI" and "Button" give
        // "UI/Button".
        if (prefabName != string.Empty && prefabName.Length > 0)
        {
            resPath = resPath + "/" + prefabName;
        }

        // Typing the key keeps different asset types at one path apart, e.g. GameObject at
        // "UI/Button" gives "UnityEngine.GameObjectUI/Button".
        string cacheKey = typeof(T).ToString() + resPath;

        if (!_cache.ContainsKey(cacheKey))
        {
            T unityObject = Resources.Load<T>(resPath);

            if (unityObject != null)
            {
                _cache.Add(cacheKey, unityObject);
            }
            else
            {
                // Failed loads are not cached, so later calls try Resources again.
                return null;
            }
        }

        return _cache[cacheKey] as T;
    }

    public static void ClearCache()
    {
        // References are dropped first so that UnloadUnusedAssets can free the assets the cache
        // was holding.
        _cache.Clear();
        Resources.UnloadUnusedAssets();
    }
}
