// Stand-in for the DOTween tweening library (DG.Tweening): a running tween, advanced by DOTween's runner each
// frame of the engine loop.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        readonly Func<float> getter;
        readonly Action<float> setter;
        readonly float endValue;
        readonly float duration;
        float startValue;
        float elapsed;
        bool started;
        Ease ease = Ease.OutQuad;
        Action onComplete;

        internal Tween(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        public object Target { get; internal set; }

        public bool IsActive { get; private set; } = true;

        public bool IsComplete { get; private set; }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween SetTarget(object target)
        {
            Target = target;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        public void Kill(bool complete = false)
        {
            if (!IsActive)
            {
                return;
            }
            if (complete)
            {
                Step(float.MaxValue);
                return;
            }
            IsActive = false;
        }

        internal void Step(float deltaTime)
        {
            if (!started)
            {
                started = true;
                startValue = getter();
            }
            elapsed = duration <= 0f ? duration : Mathf.Min(duration, elapsed + deltaTime);
            float t = duration <= 0f ? 1f : elapsed / duration;
            setter(startValue + (endValue - startValue) * Evaluate(ease, t));
            if (t >= 1f)
            {
                IsActive = false;
                IsComplete = true;
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                default:
                    return t;
            }
        }
    }
}
