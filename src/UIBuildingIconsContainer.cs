/*
 * The garden HUD's layer for icons over buildings (a field of the GameUI window). Once a
 * customizable building's scene object is in the location (after the location loads, or when
 * the building becomes customizable), a copy of the icon template is kept over it; tapping the
 * icon opens the CustomizeBuilding window for that building.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingIconsContainer : MonoBehaviour
{
    public GameObject iconTemplate;
    public Vector3 iconOffset;

    private readonly Dictionary<string, GameObject> _icons = new Dictionary<string, GameObject>();
    private readonly Dictionary<string, BuildingGameObject> _targets = new Dictionary<string, BuildingGameObject>();

    private void Update()
    {
        foreach (Building building in GameController.Instance.Locations.GetBuildings().Values)
        {
            BuildingGameObject target = building.GetGameObject();
            BuildingGameObject current;
            if (target != null && building.IsCustomizable()
                && (!_targets.TryGetValue(building.buildingName, out current) || current != target))
            {
                AddBuildingIcon(building.buildingName, target);
            }
        }
    }

    private void AddBuildingIcon(string buildingName, BuildingGameObject target)
    {
        GameObject old;
        if (_icons.TryGetValue(buildingName, out old) && old != null)
        {
            Destroy(old);
        }

        GameObject icon = Instantiate(iconTemplate, transform, false);
        icon.name = buildingName;
        icon.SetActive(true);
        icon.GetComponent<UIMapAttachedElement>().SetTarget(target.transform, iconOffset);
        icon.GetComponent<Button>().onClick.AddListener(() => OnIconClick(buildingName));

        _icons[buildingName] = icon;
        _targets[buildingName] = target;
    }

    public void OnIconClick(string buildingName)
    {
        Building building = GameController.Instance.Locations.GetBuildingByName(buildingName);
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").OpenCustomizeBuildingWindow(building, x =>
        {
        });
    }
}
