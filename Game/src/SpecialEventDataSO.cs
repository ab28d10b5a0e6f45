using UnityEngine;

/// <summary>
/// The look of a special event, loaded from its package: logo, badge colours, the cup slots'
/// backgrounds, texts' colours.
/// </summary>
public class SpecialEventDataSO : ScriptableObject
{
    public Sprite Logo;

    public Sprite Pattern;

    public Sprite[] badgeBgs = new Sprite[0];

    public GameObject cupSpriteLogoTransformPrefab;

    public GameObject eventUIEffect;

    public Color BadgeBgColor = Color.white;

    public Color BadgeGradientColor = Color.white;

    public Color BadgePatternColor = Color.white;

    public Color BadgeOutlineColor = Color.black;

    public Color LogoBgColor = Color.white;

    public Color Text1Color = Color.white;

    public Color Text2Color = Color.white;

    public Color TextOutline = Color.black;

    public bool showCollectPopup = true;
}
