// Stand-in for DOTween's tweens: Tween, Tweener and Sequence. A tween waits out its delay, then sets
// its end value once its duration has passed on the engine clock (Time.time) and runs its callbacks;
// loops repeat (Yoyo goes back to the start value); a sequence runs its parts at their positions.
// Nothing moves in between: easing changes nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        // Slack for float sums of the frame steps: a 0.1 s tween ends on the fifth 0.02 s frame.
        internal const float Epsilon = 1e-4f;

        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal object target;
        internal Sequence parent;
        internal TweenCallback onComplete;

        private bool _active = true;
        private bool _started;
        private bool _complete;
        private int _completedLoops;
        private float _elapsed;
        private float _lastClock = Time.time;

        internal int CompletedLoops { get { return _completedLoops; } }
        internal bool TargetGone { get { return target is UnityEngine.Object && !(UnityEngine.Object)target; } }
        internal float FullLength { get { return delay + duration * loops; } }

        /// <summary>Called once the delay is over, before the first loop.</summary>
        internal virtual void Begin()
        {
        }

        /// <summary>Brings the current loop to local time t (0..duration).</summary>
        internal abstract void Body(float t);

        /// <summary>Gets the body ready for another run (the next loop).</summary>
        internal abstract void ResetBody();

        private float Clock()
        {
            return Time.time;
        }

        /// <summary>One frame of a tween that is not inside a sequence.</summary>
        internal void Tick()
        {
            float now = Clock();
            float dt = now - _lastClock;
            _lastClock = now;
            if (!_active || _complete)
            {
                return;
            }
            if (TargetGone)
            {
                Kill();
                return;
            }
            _elapsed += dt;
            Goto(_elapsed);
        }

        /// <summary>Brings the tween to the given time since its start, delay included.</summary>
        internal void Goto(float time)
        {
            if (!_active || _complete || time + Epsilon < delay)
            {
                return;
            }
            if (!_started)
            {
                _started = true;
                Begin();
            }
            float t = time - delay;
            while (_active && !_complete)
            {
                if (t + Epsilon < (_completedLoops + 1) * duration)
                {
                    Body(t - _completedLoops * duration);
                    break;
                }
                Body(duration);
                _completedLoops++;
                if (loops >= 0 && _completedLoops >= loops)
                {
                    _complete = true;
                }
                else
                {
                    ResetBody();
                    if (duration <= 0f)
                    {
                        break;
                    }
                }
            }
            if (!_active)
            {
                return;
            }
            if (_complete)
            {
                Call(onComplete);
                if (parent == null)
                {
                    Kill();
                }
            }
        }

        internal void ResetState()
        {
            _started = false;
            _complete = false;
            _completedLoops = 0;
            _elapsed = 0f;
            _lastClock = Clock();
            ResetBody();
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public bool IsActive()
        {
            return _active;
        }

        public bool IsPlaying()
        {
            return _active && !_complete;
        }

        /// <summary>The length without the delay; infinite with infinite loops.</summary>
        public float Duration(bool includeLoops = true)
        {
            if (!includeLoops)
            {
                return duration;
            }
            return loops < 0 ? float.PositiveInfinity : duration * loops;
        }

        /// <summary>Jumps to the end (end values and OnComplete); nothing happens with infinite loops.</summary>
        public void Complete()
        {
            if (!_active || _complete || loops < 0 || parent != null)
            {
                return;
            }
            _elapsed = FullLength;
            Goto(_elapsed);
        }

        public void Kill(bool complete = false)
        {
            if (!_active)
            {
                return;
            }
            if (complete)
            {
                Complete();
                if (!_active)
                {
                    return;
                }
            }
            _active = false;
            DOTween.Remove(this);
            Killed();
        }

        internal virtual void Killed()
        {
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A tween of one value, read and written through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _endValue;
        private T _start;
        private bool _applied;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            this.duration = duration;
        }

        internal override void Begin()
        {
            if (TargetGone)
            {
                return;
            }
            _start = _getter();
        }

        internal override void Body(float t)
        {
            if (_applied || t + Epsilon < duration || TargetGone)
            {
                return;
            }
            _applied = true;
            _setter(loopType == LoopType.Yoyo && CompletedLoops % 2 == 1 ? _start : _endValue);
        }

        internal override void ResetBody()
        {
            _applied = false;
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Part
        {
            public float at;
            public Tween tween;
        }

        private readonly List<Part> _parts = new List<Part>();
        private float _lastInsert;

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        /// <summary>At the position of the last tween added.</summary>
        public Sequence Join(Tween t)
        {
            return Insert(_lastInsert, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (Nest(t))
            {
                _parts.Add(new Part { at = atPosition, tween = t });
                _lastInsert = atPosition;
                duration = Math.Max(duration, atPosition + t.FullLength);
            }
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            foreach (Part p in _parts)
            {
                p.at += interval;
            }
            duration += interval;
            return this;
        }

        // A nested tween runs only inside this sequence, once through if it had infinite loops.
        private bool Nest(Tween t)
        {
            if (t == null || t == this || t.parent != null || !t.IsActive())
            {
                return false;
            }
            t.parent = this;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            DOTween.Remove(t);
            return true;
        }

        internal override void Body(float t)
        {
            foreach (Part p in _parts.OrderBy(p => p.at).ToList())
            {
                if (!IsActive())
                {
                    return;
                }
                p.tween.Goto(t - p.at);
            }
        }

        internal override void ResetBody()
        {
            foreach (Part p in _parts)
            {
                p.tween.ResetState();
            }
        }

        internal override void Killed()
        {
            foreach (Part p in _parts)
            {
                p.tween.Kill();
            }
        }
    }
}
