/*
 * Drives a character's Animator. Each frame it feeds the movement speed into the "forward"
 * parameter and can make the camera follow the character. PlayAnimation plays a named parameter
 * either as a timed bool or as a trigger. isSetAnimationEnd tells whether the last animation
 * started has ended, and CallEvent state behaviours report that end through AnimationEnd.
 */
using UnityEngine;
using System.Linq;

namespace CharacterSystem
{
    public class CharacterAnimatorController : MonoBehaviour
    {
        private Animator _animator;
        private Transform _transform;
        private MovementController _movementAgent;
        public float cameraLerpValue = 3f;
        public bool moveCamera = false;
        public Vector3 moveVector;
        public float magnitude;
        public float horizontalAngle;
        public Vector2 directAgent;
        public bool isSetAnimationEnd;
        private bool isWaitEndAnimation;
        private string currentAnimation;
        /// <summary>
        /// Looked up on first use and cached; the fallback searches the hierarchy under the root
        /// object.
        /// </summary>
        public Animator Animator
        {
            get
            {
                if (!_animator)
                    _animator = GetComponent<Animator>();
                if (!_animator)
                    _animator = transform.root.GetComponentInChildren<Animator>();
                return _animator;
            }
        }

        void Awake()
        {
            _transform = transform;
        }

        public MovementController MovementAgent
        {
            get
            {
                if (!_movementAgent)
                    _movementAgent = GetComponent<MovementController>();

                return _movementAgent;
            }
        }

        private string _lastBoolAnim;
        // Update is called once per frame
        public void Update()
        {
            if(MovementAgent != null)
            {
                Animator.SetFloat("forward", MovementAgent.GetCurrentSpeed());
            }

            if (moveCamera)
            {
                // Looks up the camera controller on every frame while following is on.
                var cameraController = FindObjectOfType<CameraController>();

                cameraController.MoveCameraByTargetPosition(transform.position, cameraLerpValue);
            }
        }

        public void PlayBoolAnimation(string animName, bool isPlay)
        {
            bool hasAnimation = Animator.parameters.Any(param => param.name == animName);
            if (hasAnimation)
            {
                Animator.SetBool(animName, isPlay);
            }
        }

        /// <summary>
        /// A missing parameter does not throw: isSetAnimationEnd is set at once, so the animation
        /// counts as ended. With playCount 0, every bool parameter is reset so only animName stays
        /// true, and SetBoolFalse turns it off after animTime seconds. Any other playCount fires
        /// animName as a trigger.
        /// </summary>
        public void PlayAnimation(string animName, float animTime, int playCount = 0, bool reverse = false)
        {
            bool hasAnimation = Animator.parameters.Any(param => param.name == animName);
            if (hasAnimation)
            {
                isWaitEndAnimation = true;
                isSetAnimationEnd = false;

                if (playCount == 0)
                {
                    foreach(AnimatorControllerParameter parameter in Animator.parameters)
                    {
                        if (parameter.type == AnimatorControllerParameterType.Bool)
                            Animator.SetBool(parameter.name, false);
                    }
                    Animator.SetBool(animName, true);
                    _lastBoolAnim = animName;
                    currentAnimation = animName;
                    CancelInvoke("SetBoolFalse");
                    Invoke("SetBoolFalse", animTime);
                }
                else
                {
                    Animator.SetTrigger(animName);
                }
            }
            else
            {
                isSetAnimationEnd = true;    
            }
        }

        /// <summary>
        /// Clears currentAnimation when its delay runs out. A bool animation started before then
        /// cancels the earlier call, so each one stays on for its own delay.
        /// </summary>
        void SetBoolFalse()
        {
            Animator.SetBool(currentAnimation, false);
        }

        /// <summary>
        /// The name is not compared. Any call while waiting marks the current animation ended, and
        /// a call when nothing is pending changes nothing.
        /// </summary>
        public void AnimationEnd(string animName)
        {
            if (isWaitEndAnimation)
            {
                isWaitEndAnimation = false;
                isSetAnimationEnd  = true;
            }
        }

        public void AnimatorActivate(bool enable)
        {
            if (Animator == null)
                return;

            Animator.enabled =  enable;
            AnimationEnd(currentAnimation);
        }
    }

   
}
