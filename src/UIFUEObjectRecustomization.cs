/*
 * Frames a fixed world spot for the recustomization tutorial: opening it moves the camera there
 * with FUE priority, raises the camera's minimum command priority and pins benchAttach to
 * worldPosition. Update closes the overlay and restores default priority.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIFUEObjectRecustomization : UIFUEObject
{
    public UIMapAttachedElement benchAttach;
    
    public Vector3 cameraTarget;
    public Vector3 worldPosition;

    private GraphicRaycaster _graphicRaycaster;
    private UICustomizeBuildingWindow _customizeBuildingWindow;
    private CameraController _cameraController;
    /// <summary>
    /// Reused for every raycast, so checking a click allocates no new list.
    /// </summary>
    private List<RaycastResult> _cachedList = new List<RaycastResult>();

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        
        _cameraController = FindObjectOfType<CameraController>();
        _cameraController.MoveCameraByTargetPosition(cameraTarget, _cameraController.defaultLerpValue, CameraController.CommandPriority.FUE);
        _cameraController.MinCommandPriority = CameraController.CommandPriority.FUE;
        
        benchAttach.enabled = true;
        benchAttach.SetTarget(null, worldPosition);
        
        _graphicRaycaster = FindObjectOfType<GraphicRaycaster>();
        _customizeBuildingWindow = UIMainController.Instance.GetWindow<UICustomizeBuildingWindow>("CustomizeBuilding");
        
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").UpdateFUEElements();
    }

    private void Update()
    {
        // && binds tighter than ||, so this closes on a left click that hits UI, or whenever the
        // customize window is not completely closed; it relies on OnOpen having set that window.
        if (Input.GetMouseButtonDown(0) && CheckUIRaycast(Input.mousePosition) || !_customizeBuildingWindow.IsWindowCompletelyClosed())
        {
            // Disabling the component stops further Update calls, so closing and the priority
            // reset happen once.
            enabled = false;
            _fueWindow.CloseWindow();
            
            _cameraController.MinCommandPriority = CameraController.CommandPriority.Default;
        }
    }
    
    /// <summary>
    /// Raycasts against the first GraphicRaycaster found; with no raycaster there is never a hit.
    /// </summary>
    private bool CheckUIRaycast(Vector2 screenPoint)
    {
        if (_graphicRaycaster == null) return false;
        PointerEventData pointerData = new PointerEventData(null) {position = screenPoint};
        _cachedList.Clear();
        _graphicRaycaster.Raycast(pointerData, _cachedList);
        return _cachedList.Any();
    }
}
