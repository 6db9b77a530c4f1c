// Stand-in for Unity's Animator and its state-machine types. The Animator keeps the values the
// scripts set; it has no controller, so it has no states and no parameters: a parameter the
// scripts look for is absent and nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>Always empty: no controller, so no parameters.</summary>
        public AnimatorControllerParameter[] parameters
        {
            get { return new AnimatorControllerParameter[0]; }
        }

        public void SetTrigger(string name)
        {
            _values[name] = true;
        }

        public void SetBool(string name, bool value)
        {
            _values[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            _values[name] = value;
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public AnimatorControllerParameterType type { get; set; }
    }

    public enum AnimatorControllerParameterType
    {
        Bool = 4
    }

    /// <summary>Receives state callbacks; with no states, the Animator never sends them.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
