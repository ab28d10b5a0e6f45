using UnityEngine;

// Screen measures the swipe reading works in: inches of the physical screen.
public static class InputUtils
{
    public static float baseScreenInches = 5f;

    public static float Dpi
    {
        get { return Screen.dpi > 0f ? Screen.dpi : 160f; }
    }

    // Diagonal of the screen, in inches.
    public static float screenInches
    {
        get { return Mathf.Sqrt((float)Screen.width * Screen.width + (float)Screen.height * Screen.height) / Dpi; }
    }

    // Inches per pixel.
    public static float screenToUnits
    {
        get { return 1f / Dpi; }
    }

    public static float PixelsToInches(float pixels)
    {
        return pixels * screenToUnits;
    }
}
