/*
 * Holds the town's building data, read from the "buildings" settings XML when the controller is
 * built. It ties each data entry to the scene object with the same building name. Loading location
 * bundles pauses the action queue, shows a loading screen through the bundles controller's
 * callbacks, and on finishing links the buildings, hides the screen and unpauses. Progress steps
 * on a building are saved at once.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;

public class LocationController
{
    private LocationBundlesController _bundlesController;

    /// <summary>
    /// Keyed by the building's name attribute from the XML, which also matches
    /// BuildingGameObject.buildingName.
    /// </summary>
    private Dictionary<string, Building> _buildings = new Dictionary<string, Building>();

    public const string CONFIG_PATH = "buildings";

    public LocationController()
    {
        // The config is read before the bundles controller exists, so reading the config does not
        // depend on it.
        Initialize();

        _bundlesController = new LocationBundlesController();
    }

    public Dictionary<string, Building> GetBuildings()
    {
        return _buildings;
    }

    public Building GetBuildingByName(string nameId)
    {
        if (_buildings.ContainsKey(nameId))
            return _buildings[nameId];

        return null;
    }

    /// <summary>
    /// An unknown building name is skipped, but progress is still saved.
    /// </summary>
    public void ProgressBuilding(string buildingName, string skinName)
    {
        Building currentBuilding = GetBuildingByName(buildingName);

        if (currentBuilding != null)
            currentBuilding.StepProgress(skinName);

        MonoSingleton<StorageController>.Instance.SaveAll(false);
    }

    /// <summary>
    /// Calling this again re-reads the XML into the existing Building objects instead of replacing
    /// them.
    /// </summary>
    public void Initialize()
    {
        ReadConfig(CONFIG_PATH);
    }

    public void LinkBuildings()
    {
        // Scene objects whose name has no data entry are skipped; data entries with no scene
        // object keep whatever object they had.
        BuildingGameObject[] buildingGameObjects = UnityEngine.Object.FindObjectsOfType<BuildingGameObject>();

        foreach (BuildingGameObject bgo in buildingGameObjects)
        {
            if (!_buildings.ContainsKey(bgo.buildingName))
                continue;

            Building buildingData = _buildings[bgo.buildingName];

            buildingData.SetGameObject(bgo);
        }
    }

    public void LoadLocationAssets()
    {
        UnityEngine.Debug.LogWarning("Start load location bundles");
        // The pause holds until OnAssetsLoad runs, whatever result the load reports.
        ActionManager.Instance.Pause(true);
        _bundlesController.LoadAssetsToScene(OnAssetsStartLoad, OnAssetsLoad);
    }

    public string GetLoadingProgressString()
    {
        return _bundlesController.GetProgressString();
    }

    public float GetLoadingProgressValue()
    {
        return _bundlesController.GetProgressValue();
    }

    private void UpdateBuildingByProgress()
    {
    }

    private void OnAssetsStartLoad()
    {
        ShowLoadingScreen();
    }

    private void OnAssetsLoad(bool value)
    {
        UnityEngine.Debug.LogWarningFormat("Location bundles loaded (result: {0})", value);

        // Buildings are linked only after the bundles are in the scene, because their
        // BuildingGameObject instances come with them.
        LinkBuildings();
        HideLoadingScreen();
        ActionManager.Instance.Pause(false);
    }

    private void ShowLoadingScreen()
    {
        UnityEngine.Debug.LogWarning("Location bundles - show loading screen");

        UISceneLoadingScreen loadingScreen = UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen");

        // When the scene loading screen is already showing it is reused; otherwise the separate
        // bundles screen is opened.
        if (!loadingScreen.IsWindowVisible())
        {
            UIBaseWindow bundlesLoadingScreen = UIMainController.Instance.GetWindow("BundlesLoadingScreen");
            bundlesLoadingScreen.OpenWindow();
        }

        // The scene loading screen's mode is switched in both cases.
        loadingScreen.ChangeLoadingMode(UISceneLoadingScreen.LoadingMode.Locations);
    }

    private void HideLoadingScreen()
    {
        UISceneLoadingScreen loadingScreen = UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen");

        // Closes whichever screen is visible at this moment and then puts the mode back to
        // Default.
        if (!loadingScreen.IsWindowVisible())
        {
            UIBaseWindow bundlesLoadingScreen = UIMainController.Instance.GetWindow("BundlesLoadingScreen");
            bundlesLoadingScreen.CloseWindow();
        }
        else
        {
            UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen").CloseWindow();
        }

        loadingScreen.ChangeLoadingMode(UISceneLoadingScreen.LoadingMode.Default);
    }

    public bool ReadConfig(string path)
    {
        TextAsset textAsset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(null, CONFIG_PATH);

        if (!textAsset)
        {
            UnityEngine.Debug.Log("Problem loading Location XML");
            return false;
        }

        MemoryStream stream = new MemoryStream(textAsset.bytes);
        XmlReader reader = XmlReader.Create(stream);

        reader.MoveToContent();

        // Each building element is read through its own subtree reader, so ReadXml sees only that
        // building.
        while (reader.ReadToFollowing("building"))
        {
            if (reader.NodeType != XmlNodeType.Element)
                continue;

            string nameId = reader.GetAttribute("name");

            // A name seen twice reuses the first Building, and the second element is read into it
            // as well.
            if (!_buildings.ContainsKey(nameId))
                _buildings.Add(nameId, new Building { buildingName = nameId});

            _buildings[nameId].ReadXml(reader.ReadSubtree());
        }

        // Returns false only when the settings asset is missing.
        return true;
    }
}
