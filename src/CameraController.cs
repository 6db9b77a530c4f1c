/*
 * The garden camera. Move commands set where the camera goes and how fast it gets there; Update
 * lerps the camera's position toward that point. MoveCameraByTargetPosition centres the view on a
 * world point (the camera keeps its offset from what it looks at), MoveCameraToPosition moves the
 * camera itself. A command below MinCommandPriority is ignored, so a tutorial can hold the view.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public enum CommandPriority
    {
        Default,
        FUE
    }

    public float defaultLerpValue = 3f;
    /// <summary>Camera position relative to the point it looks at.</summary>
    public Vector3 targetOffset = new Vector3(0f, 20f, -20f);

    public CommandPriority MinCommandPriority { get; set; }

    private Vector3 _destination;
    private float _lerp;
    private bool _moving;

    public void MoveCameraByTargetPosition(Vector3 target, float lerp, CommandPriority priority = CommandPriority.Default)
    {
        MoveCameraToPosition(target + targetOffset, lerp, priority);
    }

    public void MoveCameraToPosition(Vector3 position, float lerp, CommandPriority priority)
    {
        if (priority < MinCommandPriority)
        {
            return;
        }
        _destination = position;
        _lerp = lerp;
        _moving = true;
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    private void Update()
    {
        if (!_moving)
        {
            return;
        }
        transform.position = Vector3.Lerp(transform.position, _destination, Mathf.Clamp01(_lerp * Time.deltaTime));
        if (Vector3.Distance(transform.position, _destination) < 0.01f)
        {
            transform.position = _destination;
            _moving = false;
        }
    }
}
