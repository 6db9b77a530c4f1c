/*
 * Loads the bundles the game needs before the garden: it asks the server for the bundle list,
 * stores it through StorageController.ProcessBundleList (which registers every bundle with
 * AssetBundlesLoader), or, when the server does not answer, registers the list stored by an
 * earlier run (ReadBundlesJson). It then loads the initial bundles of that list. onStartLoad runs
 * when a download starts; onLoaded gets false when there is no list at all or a bundle failed.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.Server;
using UnityEngine;

public class InitialBundlesLoader
{
    /// <summary>
    /// The bundles every scene needs; the per-location bundles are loaded later by the locations.
    /// </summary>
    private static readonly string[] InitialBundles = { "settings", "commonresources", "uibundle", "location_all" };

    private bool _isLoading;

    public void LoadInitialBundles(Action onStartLoad, Action<bool> onLoaded)
    {
        _isLoading = true;
        MonoSingleton<AssetBundlesLoader>.CreateInstance(true);
        StorageController storage = MonoSingleton<StorageController>.CreateInstance(true);

        Server.Instance.GetBundlesList(bytes =>
        {
            bool listRead = bytes != null && storage.ProcessBundleList(bytes);
            if (!listRead)
            {
                Debug.LogWarning("Bundle list not received, reading the stored one");
                listRead = storage.ReadBundlesJson();
            }
            if (!listRead)
            {
                _isLoading = false;
                onLoaded(false);
                return;
            }

            AssetBundlesLoader.Instance.LoadBundles(InitialBundles, onStartLoad, result =>
            {
                _isLoading = false;
                onLoaded(result);
            });
        });
    }

    public float GetProgressValue()
    {
        if (!_isLoading)
        {
            return 1f;
        }
        return AssetBundlesLoader.HasInstance ? AssetBundlesLoader.Instance.GetLoadingProgress() : 0f;
    }
}
