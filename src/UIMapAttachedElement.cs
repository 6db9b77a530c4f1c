/*
 * Keeps an interface element over a point of the garden map: each frame it puts the element at the
 * screen position of the target's position plus worldPosition, or of worldPosition alone when
 * there is no target.
 */
using UnityEngine;

public class UIMapAttachedElement : MonoBehaviour
{
    private Transform _target;
    private Vector3 _worldPosition;

    public void SetTarget(Transform target, Vector3 worldPosition)
    {
        _target = target;
        _worldPosition = worldPosition;
        UpdatePosition();
    }

    private void LateUpdate()
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return;
        }
        Vector3 point = _target != null ? _target.position + _worldPosition : _worldPosition;
        Vector3 screen = camera.WorldToScreenPoint(point);
        screen.z = 0f;
        transform.position = screen;
    }
}
