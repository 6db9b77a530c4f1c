/*
 * Animator state behaviour that links a state to a named animation. Entering the state shows the
 * objects AnimationObjectsActivator lists under AnimationName. Leaving it reports AnimationEnd to
 * CharacterAnimatorController and hides those objects again, unless OnlyActivate is set, in which
 * case exit does nothing. Both components are looked up on the animator's object or its parents
 * (the animator may sit on a child of the character) on first use and then cached.
 */
using UnityEngine;

public class CallEvent : StateMachineBehaviour
{
    public string AnimationName;

    [Tooltip("если нужно только включить обьект. а при выходе не нужно выключать")]
    public bool OnlyActivate = false;

    private CharacterSystem.CharacterAnimatorController animController;
    private AnimationObjectsActivator animObjActivator;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(animObjActivator == null)
            animObjActivator = animator.gameObject.GetComponentInParent<AnimationObjectsActivator>();

        if(animObjActivator != null)
            animObjActivator.SetActiveGameObject(AnimationName, true);
    }

    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnlyActivate)
            return;

        if (animController == null)
            animController = animator.gameObject.GetComponentInParent<CharacterSystem.CharacterAnimatorController>();
    
        animController.AnimationEnd(AnimationName);

        if(animObjActivator == null)
            animObjActivator = animator.gameObject.GetComponentInParent<AnimationObjectsActivator>();

        if (animObjActivator != null)
            animObjActivator.SetActiveGameObject(AnimationName, false);
    }
}
