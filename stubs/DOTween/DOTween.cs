// Stand-in for DOTween's entry points: the DOTween class (sequences, To, Kill), the callback and
// getter/setter delegates, the enums, and the hidden "[DOTween]" object whose Update drives every
// tween on the engine clock.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Runs the tweens once a frame; made on first use, kept across scene loads.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update();
        }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Easing changes nothing here: a tween only sets its end value.</summary>
    public enum Ease
    {
        InOutSine
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Full3D
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenComponent _driver;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration);
        }

        /// <summary>Kills the running tweens whose target is the one given; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in _tweens.ToArray())
            {
                if (targetOrId != null && ReferenceEquals(t.target, targetOrId))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            return Add(new ValueTweener<T>(getter, setter, endValue, duration)).SetTarget(target);
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_driver == null)
            {
                // The first use, or the old driver went with the world it ran in (Player.Reset).
                _tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _driver = go.AddComponent<DOTweenComponent>();
            }
            _tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            _tweens.Remove(tween);
        }

        internal static void Update()
        {
            foreach (Tween t in _tweens.ToArray())
            {
                try
                {
                    t.Tick();
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode does: a tween that fails is logged and dropped.
                    Debug.LogException(e);
                    t.Kill();
                }
            }
        }
    }
}
