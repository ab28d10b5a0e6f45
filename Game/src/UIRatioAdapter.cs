using UnityEngine;

/// <summary>
/// Class used to keep an UI element clear of the screen notches by setting its top and bottom margins
/// relative to the Canvas's height.
/// </summary>
public class UIRatioAdapter : MonoBehaviour
{
    private float topMargin;
    private float bottomMargin;
    /// <summary>
    /// A percent of native screen height, so 0.6 means 0.6%: on a 2400 px screen that is 14.4 px.
    /// </summary>
    private const float ANDROID_PERMANENT_BOTTOM_MARGIN_HEIGHT_PERCENT = 0.6f;
    private const int IOS_TOTAL_OFFSET = 94;

    public float TopMargin
    {
        get
        {
            return topMargin;
        }
        set
        {
            topMargin = value;
        }
    }
    public float BottomMargin
    {
        get
        {
            return bottomMargin;
        }
        set
        {
            bottomMargin = value;
        }
    }

    private void Awake()
    {
        Fit();
    }

    /// <summary>
    /// Fit one rect transform inside others.
    /// Resizing rect transform's anchors and offsets.
    /// </summary>
    private void Fit()
    {
        // Without a notch the element keeps its authored layout and both margins stay 0.
        if (!UIRoot.HasNotch)
        {
            return;
        }

        RectTransform area = GetComponent<RectTransform>();
        float initialHeight = GameUtils.GetCanvas(area).GetComponent<RectTransform>().sizeDelta.y;

        var notches = NotchUtils.GetNotchesData();
        float height = PluginsUtils.GetNativeScreenHeight();

        int topNotchHeight = 0;
        int bottomNotchHeight = 0;

        // If several notches share a position, the last one listed wins.
        for (int i = 0; i < notches.Count; ++i)
        {
            if (notches[i].position.Equals(NotchUtils.NotchPosition.TOP))
            {
                topNotchHeight = notches[i].height;
            }
            else if (notches[i].position.Equals(NotchUtils.NotchPosition.BOTTOM))
            {
                bottomNotchHeight = notches[i].height;
            }
        }

        float additionalBottomHeight = bottomNotchHeight;


        //Append extra size to the area for not be at the limit
        if (Mathf.Approximately(0, additionalBottomHeight))
        {
            additionalBottomHeight += height * ANDROID_PERMANENT_BOTTOM_MARGIN_HEIGHT_PERCENT / 100;
        }

        // Converts native pixels to canvas units. Example: 100 px notch on a 2400 px screen with a
        // 1920-unit canvas gives a margin of 80.
        TopMargin = (topNotchHeight / height) * initialHeight;
        BottomMargin = (additionalBottomHeight / height) * initialHeight;

        area.SetRectTransform(
            TopMargin, BottomMargin,
            float.PositiveInfinity, float.PositiveInfinity
        );
    }
}
