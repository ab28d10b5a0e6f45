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

        public static float EaseOutBack(float t, float b, float c, float d)
        {
            const float s = 1.70158f;
            t = t / d - 1;
            return c * (t * t * ((s + 1) * t + s) + 1) + b;
        }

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
            t /= d / 2;
            if (t < 1)
            {
                return c / 2 * Mathf.Pow(2, 10 * (t - 1)) + b;
            }
            return c / 2 * (-Mathf.Pow(2, -10 * (t - 1)) + 2) + b;
        }
    }
}
