/*
 * Base component for animated scene objects. Awake caches its CharacterAnimatorController and, if
 * there is one, its MovementController; Start registers the object with GameController when a
 * GameController exists.
 */
using CharacterSystem;
using UnityEngine;

[RequireComponent(typeof(CharacterAnimatorController))]
public class AnimationObject : MonoBehaviour
{
    public string ObjectName;
    public CharacterAnimatorController AnimController;
    public MovementController MovementController;

    protected virtual void Awake()
    {
        AnimController = GetComponent<CharacterAnimatorController>();
        MovementController = GetComponent<MovementController>();
    }

    private void Start()
    {
        if (GameController.Instance != null)
        {
            GameController.Instance.AddAnimationObject(this);
        }
    }
}
