// Stand-in for the DOTween tweening library (DG.Tweening): starts tweens and runs them from a hidden object in
// the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        public static int TotalPlayingTweens()
        {
            return tweens.FindAll(t => t.IsActive).Count;
        }

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            Tween tween = new Tween(getter, setter, endValue, duration);
            tweens.Add(tween);
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            return tween;
        }

        public static int Kill(object target, bool complete = false)
        {
            List<Tween> killed = tweens.FindAll(t => t.IsActive && Equals(t.Target, target));
            killed.ForEach(t => t.Kill(complete));
            return killed.Count;
        }

        public static int KillAll(bool complete = false)
        {
            List<Tween> killed = tweens.FindAll(t => t.IsActive);
            killed.ForEach(t => t.Kill(complete));
            return killed.Count;
        }

        static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.IsActive)
                {
                    tween.Step(deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.IsActive);
        }

        class Runner : MonoBehaviour
        {
            void Update()
            {
                DOTween.Update(Time.deltaTime);
            }
        }
    }
}
