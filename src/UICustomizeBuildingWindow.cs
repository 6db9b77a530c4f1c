/*
 * Lets the player preview and choose a building's skin. OpenCustomizeBuildingWindow stores the
 * building, callback and free flag, then fills pooled elements from the building's skin options.
 * Clicking an element previews that skin. Accept or decline (the escape key counts as decline)
 * settles the choice and closes through CloseCustomizeBuildingWindow, which logs analytics and
 * runs the callback. In free mode both buttons apply a skin through GetFreeCustomization;
 * otherwise accept may buy the selected skin and decline restores the building's current skin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICustomizeBuildingWindow : UIBaseWindow
{
    public UICustomizeBuildingElement customizeBuildingTemplate;
    public Transform customizeBuildingsRoot;
    public UIAdvancedLayoutGroup advancedLayoutGroup;
    public UICustomizeBuildingHint hintElement;
    public GameObject elementsPoolContainer;

    private readonly List<UICustomizeBuildingElement> _elements = new List<UICustomizeBuildingElement>();
    private Action<PopupCallbackParameters> _callback;

    private Building _targetBuilding;
    /// <summary>
    /// _skinAtOpen keeps the skin the building had when the window opened, for the analytics check.
    /// _selectedSkin starts equal to it, so accepting without a click keeps the current skin.
    /// </summary>
    private BuildingSkinOption _skinAtOpen;
    private BuildingSkinOption _selectedSkin;
    private bool _freeCustomization;

    private UIPool<UICustomizeBuildingElement> _elementsPool;

    protected override void CreateWindow()
    {
        base.CreateWindow();

        _elementsPool = new UIPool<UICustomizeBuildingElement>(
            customizeBuildingTemplate,
            customizeBuildingsRoot,
            3,
            elementsPoolContainer
        );
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        hintElement.HideHint();
    }

    public override void CloseWindow()
    {
        _callback = null;

        base.CloseWindow();
    }

    public override void TryCloseWindowByEscapeButton()
    {
        OnDeclineButtonClick();
    }

    public void OpenCustomizeBuildingWindow(Building building,
        Action<PopupCallbackParameters> callback,
        bool freeCustomization = false)
    {
        SwitchWindow(nameId);

        _callback = callback;

        _targetBuilding = building;
        _skinAtOpen = _targetBuilding.GetCurrentBuildingSkin();
        _selectedSkin = _targetBuilding.GetCurrentBuildingSkin();
        _freeCustomization = freeCustomization;

        var skinOptions = _targetBuilding.SkinOptions;
        // Old elements go back to the pool first, so _elements indexes follow the new fill order,
        // which SelectBuildingSkin relies on.
        ClearElements();
        FillElements(skinOptions.Values);
    }

    public void OnAcceptButtonClick()
    {
        if (_freeCustomization)
        {
            _targetBuilding.GetFreeCustomization(_selectedSkin);
            CloseCustomizeBuildingWindow();
            return;
        }

        // A paid skin that is not yet owned is bought here. If the purchase fails, the preview
        // reverts and the bank popup opens. TryUpdateCustomization runs after this check in both
        // cases.
        if (!_selectedSkin.Purchased && _targetBuilding.BuyCustomiazation(_selectedSkin) == false)
        {
            _targetBuilding.UpdateGameObjectCurrentSkin(BuildingTransitionType.None); // Back to old skin
            var bankPopup = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
            bankPopup.OpenPopup(x =>
            {
            });
        }

        _targetBuilding.TryUpdateCustomization(_selectedSkin);

        CloseCustomizeBuildingWindow();
    }

    public void OnDeclineButtonClick()
    {
        if (_freeCustomization)
        {
            // Declining a free customization still applies the building's default customize skin,
            // rather than only reverting the preview.
            _targetBuilding.GetFreeCustomization(_targetBuilding.GetDefaultCustomizeSkin());
            CloseCustomizeBuildingWindow();
            return;
        }

        _targetBuilding.UpdateGameObjectCurrentSkin(BuildingTransitionType.None); // Back to old skin

        CloseCustomizeBuildingWindow();
    }

    public void SelectBuildingSkin(int index)
    {
        // The index is into _elements, which follows SkinOptions.Values order; an index outside the
        // list throws ArgumentOutOfRangeException.
        OnElementClick(_elements[index]);
    }

    private void ClearElements()
    {
        _elementsPool.DestroyAll();
        _elements.Clear();
    }

    private void FillElements(IEnumerable<BuildingSkinOption> skinOptions)
    {
        foreach (var skinOption in skinOptions)
        {
            var element = CreateNewElement();
            element.SetSkin(skinOption);
        }

        advancedLayoutGroup.RebuildLayout();
    }

    private UICustomizeBuildingElement CreateNewElement()
    {
        var newElement = _elementsPool.Get();

        // Prevent applying initial scaling for instantiated elements
        newElement.transform.SetParent(customizeBuildingsRoot, false);

        newElement.button.onClick.AddListener(() => OnElementClick(newElement));
        _elements.Add(newElement);
        return newElement;
    }

    private void OnElementClick(UICustomizeBuildingElement element)
    {
        hintElement.ShowHint(element, _freeCustomization);
        _selectedSkin = element.SkinOption;
        // The click only previews the skin on the building object; accept or decline decides what
        // is kept.
        _targetBuilding.UpdateGameObjectSkin(element.SkinOption.Name, BuildingTransitionType.None);
    }

    private void CloseCustomizeBuildingWindow()
    {
        TrackBuildingCustomized();

        // This runs before CloseWindow, which clears _callback. Accept and decline both report
        // Accepted.
        if (_callback != null)
        {
            _callback(new PopupCallbackParameters {CallbackType = PopupCallbackType.Accepted});
        }

        CloseWindow();
    }

    private void TrackBuildingCustomized()
    {
        if (!AnalyticsController.HasInstance) {
            return;
        }
        var currentSkin = _targetBuilding.GetCurrentBuildingSkin();
        // Every free customization is logged; a paid one is logged only when the building's
        // current skin no longer equals the one captured at open.
        if (_freeCustomization || (_skinAtOpen != currentSkin)) {
            AnalyticsController.Instance.TrackBuildingCustomized(_targetBuilding.buildingName, currentSkin.Name);
        }
    }
}
