/*
 * Puts the current chapter's location into the garden scene: it has AssetBundlesLoader load the
 * bundle "location_{LocationIndex}" (onStartLoad runs only when a download starts), then places a
 * copy of the bundle's "Location" prefab (its buildings and props) in the scene, unless that
 * location is already there. onLoaded always runs, with false when the bundle or the prefab
 * could not be had.
 */
using System;
using Assets.Scripts.Quests;
using UnityEngine;

public class LocationBundlesController
{
    public const string LOCATION_ASSET = "Location";

    private bool _isLoading;
    private GameObject _locationObject;
    private string _placedBundle;

    public void LoadAssetsToScene(Action onStartLoad, Action<bool> onLoaded)
    {
        string bundleName = GetBundleName();
        _isLoading = true;
        MonoSingleton<AssetBundlesLoader>.CreateInstance(true);
        AssetBundlesLoader.Instance.LoadBundles(new[] { bundleName }, onStartLoad, result =>
        {
            _isLoading = false;
            bool placed = PlaceLocation(bundleName);
            onLoaded(result && placed);
        });
    }

    public string GetProgressString()
    {
        return string.Format("{0}%", Mathf.RoundToInt(GetProgressValue() * 100f));
    }

    public float GetProgressValue()
    {
        if (!_isLoading || !AssetBundlesLoader.HasInstance)
        {
            return 1f;
        }
        return AssetBundlesLoader.Instance.GetLoadingProgress();
    }

    private static string GetBundleName()
    {
        Chapter chapter = QuestSystem.HasInstance ? QuestSystem.Instance.GetCurrentChapter() : null;
        return string.Format("location_{0}", chapter != null ? chapter.LocationIndex : 0);
    }

    private bool PlaceLocation(string bundleName)
    {
        // A scene load destroys the placed copy, which then compares equal to null.
        if (_locationObject != null && _placedBundle == bundleName)
        {
            return true;
        }
        if (_locationObject != null)
        {
            UnityEngine.Object.Destroy(_locationObject);
        }

        GameObject prefab = AssetBundlesLoader.Instance.GetBundleAssetByName<GameObject>(bundleName, LOCATION_ASSET, true);
        if (prefab == null)
        {
            Debug.LogErrorFormat("No location prefab in {0}", bundleName);
            return false;
        }
        _locationObject = UnityEngine.Object.Instantiate(prefab);
        _locationObject.name = bundleName;
        _placedBundle = bundleName;
        return true;
    }
}
