// Stand-in for Unity's Animator and its state-machine types. The Animator keeps the values the
// scripts set and the state they ask for; it has no controller, so it has no states and no
// parameters: a parameter the scripts look for is absent and nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private string _state = "";

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>Always empty: no controller, so no parameters.</summary>
        public AnimatorControllerParameter[] parameters
        {
            get { return new AnimatorControllerParameter[0]; }
        }

        public int parameterCount
        {
            get { return 0; }
        }

        public void SetTrigger(string name)
        {
            _values[name] = true;
        }

        public void ResetTrigger(string name)
        {
            _values[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            _values[name] = value;
        }

        public bool GetBool(string name)
        {
            return Get(name, false);
        }

        public void SetInteger(string name, int value)
        {
            _values[name] = value;
        }

        public int GetInteger(string name)
        {
            return Get(name, 0);
        }

        public void SetFloat(string name, float value)
        {
            _values[name] = value;
        }

        public float GetFloat(string name)
        {
            return Get(name, 0f);
        }

        private T Get<T>(string name, T fallback)
        {
            object value;
            return _values.TryGetValue(name, out value) && value is T ? (T)value : fallback;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            _state = stateName;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1)
        {
            _state = stateName;
        }

        /// <summary>The state last asked for; with no motion in it, it has already ended.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_state);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name)
        {
            _name = name;
        }

        public bool IsName(string name)
        {
            return !string.IsNullOrEmpty(_name) && _name == name;
        }

        public float normalizedTime
        {
            get { return 1f; }
        }

        public float length
        {
            get { return 0f; }
        }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public AnimatorControllerParameterType type { get; set; }
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class RuntimeAnimatorController : Object
    {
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
