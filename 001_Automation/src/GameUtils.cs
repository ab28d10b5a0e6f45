using System;
using UnityEngine;

public static class GameUtils
{
    /// <summary>
    /// The outermost Canvas above the transform, the one whose size and scale factor the UI uses.
    /// </summary>
    public static Canvas GetCanvas(this Transform transform)
    {
        Canvas canvas = null;
        for (Transform current = transform; current != null; current = current.parent)
        {
            Canvas found = current.GetComponent<Canvas>();
            if (found != null)
            {
                canvas = found;
            }
        }
        return canvas;
    }

    /// <summary>
    /// Sets the distances of the edges from their anchors; an infinite value keeps that edge.
    /// </summary>
    public static void SetRectTransform(this RectTransform rectTransform, float top, float bottom, float left, float right)
    {
        Vector2 offsetMin = rectTransform.offsetMin;
        Vector2 offsetMax = rectTransform.offsetMax;
        if (!float.IsInfinity(top))
        {
            offsetMax.y = -top;
        }
        if (!float.IsInfinity(bottom))
        {
            offsetMin.y = bottom;
        }
        if (!float.IsInfinity(left))
        {
            offsetMin.x = left;
        }
        if (!float.IsInfinity(right))
        {
            offsetMax.x = -right;
        }
        rectTransform.offsetMin = offsetMin;
        rectTransform.offsetMax = offsetMax;
    }

    /// <summary>
    /// Destroys the whole subtree below parent, deepest objects first; parent itself stays.
    /// </summary>
    public static void DestroyChildrenRecursive(Transform parent, bool immediate = false)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            DestroyChildrenRecursive(child, immediate);
            if (immediate)
            {
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            }
            else
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Puts the objects back in the pose of the first frame of the default clip.
    /// </summary>
    public static void Reset(Animation animation)
    {
        if (animation.clip != null)
        {
            animation.clip.SampleAnimation(animation.gameObject, 0);
        }
    }

    public static DateTime GetDateTimeFromUnixMillisecondsTimestamp(ulong milliseconds)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
    }
}
