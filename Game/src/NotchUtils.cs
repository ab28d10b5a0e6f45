using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen's notches, read from the part of the screen outside the safe area: a notch at the
/// top or bottom (or a side) with its height in pixels.
/// </summary>
public static class NotchUtils
{
    public enum NotchPosition
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT
    }

    public struct NotchData
    {
        public NotchPosition position;

        public int height;

        public NotchData(NotchPosition position, int height)
        {
            this.position = position;
            this.height = height;
        }
    }

    public static bool IsNotchActive
    {
        get { return GetNotchesData().Count > 0; }
    }

    public static List<NotchData> GetNotchesData()
    {
        List<NotchData> notches = new List<NotchData>();
        Rect safe = Screen.safeArea;
        int top = Mathf.RoundToInt(Screen.height - safe.yMax);
        int bottom = Mathf.RoundToInt(safe.yMin);
        int left = Mathf.RoundToInt(safe.xMin);
        int right = Mathf.RoundToInt(Screen.width - safe.xMax);
        if (top > 0)
        {
            notches.Add(new NotchData(NotchPosition.TOP, top));
        }
        if (bottom > 0)
        {
            notches.Add(new NotchData(NotchPosition.BOTTOM, bottom));
        }
        if (left > 0)
        {
            notches.Add(new NotchData(NotchPosition.LEFT, left));
        }
        if (right > 0)
        {
            notches.Add(new NotchData(NotchPosition.RIGHT, right));
        }
        return notches;
    }
}
