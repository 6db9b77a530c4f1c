using UnityEngine;

public class UIFUEObjectCustomization : UIFUEObject
{
    public GameObject stage1Elements;
    public GameObject stage2Elements;
    
    public RectTransform stage1TextPanelPosition;
    public RectTransform stage2TextPanelPosition;

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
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
