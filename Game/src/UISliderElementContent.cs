using UnityEngine;

/// <summary>
/// What a UISliderElement shows: a logo over a background, the value, and whether it is the top
/// (gold) element.
/// </summary>
public class UISliderElementContent
{
    public Sprite logo;

    public int value;

    public Sprite background;

    public bool isTop;

    public UISliderElementContent(Sprite logo, int value, Sprite background, bool isTop)
    {
        this.logo = logo;
        this.value = value;
        this.background = background;
        this.isTop = isTop;
    }
}
