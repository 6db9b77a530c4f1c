using UnityEngine;

public class UIFUEObjectCustomization : UIFUEObject
{
    public GameObject stage1Elements;
    public GameObject stage2Elements;
    
    public RectTransform stage1TextPanelPosition;
    public RectTransform stage2TextPanelPosition;
    public string buildingName;

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        // The skins are picked in the CustomizeBuilding window, open for the building as a free
        // customization while this overlay shows; closing the window ends the tutorial.
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").OpenCustomizeBuildingWindow(
            GameController.Instance.Locations.GetBuildingByName(buildingName), x => _fueWindow.CloseWindow(), true);
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").UpdateFUEElements();
    }

    public void OnCustomizeButtonClick(int index)
    {
        SwitchStage(1);

        UICustomizeBuildingWindow customizeBuildingWindow =
            UIMainController.Instance.GetWindow<UICustomizeBuildingWindow>("CustomizeBuilding");
        customizeBuildingWindow.SelectBuildingSkin(index);
    }
}
