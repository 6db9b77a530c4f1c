/*
 * Walks an object along a list of waypoints. MoveToTarget records the speed, the final facing and
 * whether to remove the character on arrival, then queues a path request with WaypointPathfinder,
 * which delivers the route through SetList. Update steps toward the first waypoint and lerps the
 * rotation toward it, dropping waypoints as they are reached. When the list runs out it stops,
 * then either turns to the final facing or removes the character.
 */
using System.Collections.Generic;
using CharacterSystem;
using UnityEngine;

public class MovementController : MonoBehaviour
{
    public float moveSpeed = 5;
    public float rotateSpeed = 5;
    /// <summary>
    /// Multiplier on ROTATION_SPEED: 2 while the next waypoint is more than one unit away, 1 when
    /// close.
    /// </summary>
    private float _deltarotationSpeed = 1;
    public List<Vector3> Path = new List<Vector3>();
    private float delta = .005f; //Умова зупинки повороту
    public bool IsMoving;
    public Transform _transform;
    private int _agentDirection;
    private float _currentSpeed;
    bool _isRotate;
    Quaternion _newRotation;
    private const float ROTATION_SPEED = 4f;
    private bool _deleteAfter;
    int layerMask = 1 << 10;//10 layer agent
    public bool IsDeleteAfterMove
    {
        get { return _deleteAfter; }
    }

    public void Awake()
    {
        _transform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (_isRotate)
        {
            // With the multiplier at 1 and 60 frames per second, each frame closes about 4/60 of
            // the remaining angle, so the turn slows as it nears the target.
            _transform.rotation = Quaternion.Lerp(_transform.rotation, _newRotation, ROTATION_SPEED * _deltarotationSpeed * Time.deltaTime);
            float res = Quaternion.Angle(transform.rotation, _newRotation);
            if (res <= delta)
            {
                _isRotate = false;
            }
        }

        if (Path.Count > 0)
        {
            MoveMethod();
        }
        else if (IsMoving)
        {
            AgentStop();
        }
    }

    /// <summary>
    /// Ends the walk where the agent stands, as an arrival: the waypoints left in Path are dropped,
    /// then it turns to its final facing or is removed.
    /// </summary>
    public void Stop()
    {
        if (IsMoving)
        {
            ResetMovement();
            AgentStop();
        }
    }

    public void ResetMovement()
    {
        Path.Clear();   
    }

    private void AgentStop()
    {
        IsMoving = false;
        _currentSpeed = 0;
        if (_deleteAfter)
        {
            _deleteAfter = false;
            GameController.Instance.RemoveCharacterFromScene(GetComponent<BaseCharacter>().characterName);
        }
        else
        {
            SetDirection(_agentDirection);
        }
    }

    /// <summary>
    /// Direction -1 keeps the current facing.
    /// </summary>
    public void SetDirection(int direction)
    {
        if (direction == -1)
            return;

        _newRotation = Quaternion.Euler(0, GetAngleFromDirection(direction), 0);
        _isRotate = true;
    }

    public float GetCurrentSpeed()
    {
        return _currentSpeed;
    }

    public void FindPath(Vector3 startPosition, Vector3 endPosition)
    {
        WaypointPathfinder.Instance.InsertInQueue(startPosition, endPosition, SetList);
    }

    /// <summary>
    /// A null path leaves the current route unchanged; an empty one stops the agent at once.
    /// </summary>
    protected virtual void SetList(List<Vector3> path)
    {
        if (path == null)
            return;

        Path.Clear();
        Path = path;
        if (Path.Count > 0)
            IsMoving = true;
        else
            AgentStop();
    }

    /// <summary>
    /// Movement begins only after the pathfinder calls SetList. The speed stored here is also what
    /// the animator reads as "forward".
    /// </summary>
    public void MoveToTarget(Vector3 target, float speed, int directionAfter = -1, bool deleteObj = false)
    {
        _deleteAfter = deleteObj;
        _currentSpeed = speed;
        _agentDirection = directionAfter;
        FindPath(_transform.position, target);
    }

    void MoveMethod()
    {
        if (Path.Count > 0)
        {
            IsMoving = true;
            Vector3 targetpos = Path[0];
            Vector3 targetdir = targetpos - _transform.position;
            targetdir.y = 0;         
            Quaternion targetRotation = Quaternion.LookRotation(targetdir);
            _newRotation = targetRotation;
            _isRotate = true;
            _transform.position = Vector3.MoveTowards(_transform.position, targetpos, _currentSpeed*Time.deltaTime);
            // A waypoint counts as reached within 0.15 units of the position after this frame's
            // step.
            if (Vector3.Distance(_transform.position, targetpos) < .15f)
            {
                Path.RemoveAt(0);
            }
            if (Vector3.Distance(_transform.position, targetpos) > 1)
            {
                _deltarotationSpeed = 2;
            }
            else
            {
                _deltarotationSpeed = 1;
            }
        }
    }

    /// <summary>
    /// Maps eight directions in 45-degree steps, starting at 180 for direction 0. For example, 2
    /// gives 270 and 4 gives 360, which faces the same way as 0 degrees. Any other value gives 0.
    /// </summary>
    float GetAngleFromDirection(int direction)
    {         
        switch (direction)
        {
            case 0:
                return 180;
            case 1:
                return 225;
            case 2:
                return 270;
            case 3:
                return 315;
            case 4:
                return 360;
            case 5:
                return 45;
            case 6:
                return 90;
            case 7:
                return 135;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Performs the removal AgentStop would have done on arrival when the application quits while a
    /// remove-on-arrival move is still running.
    /// </summary>
    public void OnApplicationQuit()
    {
        if(IsMoving && _deleteAfter)
            GameController.Instance.RemoveCharacterFromScene(GetComponent<BaseCharacter>().characterName);
    }
}
