/*
 * Each function is stateless and independent. It first turns t into the fraction t/d, so d must
 * not be zero, and then shapes that fraction between b and b + c.
 */
using UnityEngine;

namespace DALTETEC.Math
{
    /// <summary>
    /// Penner easings: t is the elapsed time, b the start value, c the total change and d the
    /// duration, so t = 0 gives b and t = d gives b + c.
    /// </summary>
    public static class DALTETECEasing
    {
        public static float EaseInQuad(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t + b;
        }

        public static float EaseInCubic(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t * t + b;
        }

        public static float EaseInQuart(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t * t * t + b;
        }

        public static float EaseInQuint(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t * t * t * t + b;
        }

        /// <summary>
        /// s sets how far the curve overshoots b + c before settling back. At t = d the inner t
        /// becomes 0 and the result is exactly b + c.
        /// </summary>
        public static float EaseOutBack(float t, float b, float c, float d)
        {
            const float s = 1.70158f;
            t = t / d - 1;
            return c * (t * t * ((s + 1) * t + s) + 1) + b;
        }

        /// <summary>
        /// The endpoints are returned exactly because the exponential only approaches them: at t =
        /// 0 the first branch would give b + c/2048, not b.
        /// </summary>
        public static float EaseInOutExpo(float t, float b, float c, float d)
        {
            if (t == 0)
            {
                return b;
            }
            if (t == d)
            {
                return b + c;
            }
            // t now runs from 0 to 2, so t < 1 is the first half of the duration, and each half
            // covers c/2.
            t /= d / 2;
            if (t < 1)
            {
                return c / 2 * Mathf.Pow(2, 10 * (t - 1)) + b;
            }
            return c / 2 * (-Mathf.Pow(2, -10 * (t - 1)) + 2) + b;
        }
    

        public static float EaseOutQuad(float t, float b, float c, float d)
        {
            t /= d;
            return -c * t * (t - 2) + b;
        }

        public static float EaseOutCubic(float t, float b, float c, float d)
        {
            t = t / d - 1;
            return c * (t * t * t + 1) + b;
        }

        /// <summary>
        /// There are four parabolic segments, split at 4/11, 8/11 and 10/11 of the duration: a
        /// first rise, then three smaller bounces. At t = d the last segment gives 7.5625 ×
        /// (0.125/2.75)² + 0.984375 = 1, so the result is b + c.
        /// </summary>
        public static float EaseOutBounce(float t, float b, float c, float d)
        {
            t /= d;
            if (t < 1 / 2.75f)
            {
                return c * (7.5625f * t * t) + b;
            }
            if (t < 2 / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return c * (7.5625f * t * t + 0.75f) + b;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return c * (7.5625f * t * t + 0.9375f) + b;
            }
            t -= 2.625f / 2.75f;
            return c * (7.5625f * t * t + 0.984375f) + b;
        }

        /// <summary>
        /// Mirrors EaseOutBounce in both time and value: at t = 0 the inner call gets d and returns
        /// c, giving b; at t = d it gets 0 and returns 0, giving b + c.
        /// </summary>
        public static float EaseInBounce(float t, float b, float c, float d)
        {
            return c - EaseOutBounce(d - t, 0, c, d) + b;
        }
    }
}
