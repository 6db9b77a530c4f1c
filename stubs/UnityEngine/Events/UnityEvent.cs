// Stand-in for Unity's UnityEvent and UnityAction: runtime listeners added and invoked.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();

        protected void Add(Delegate call)
        {
            _listeners.Add(call);
        }

        protected void Raise(params object[] args)
        {
            foreach (Delegate d in _listeners.ToArray())
            {
                d.DynamicInvoke(args);
            }
        }

        /// <summary>
        /// Unity also has RemoveListener for a single call; here listeners can only be cleared all
        /// at once.
        /// </summary>
        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void Invoke()
        {
            Raise();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void Invoke(T0 arg0)
        {
            Raise(arg0);
        }
    }
}
