/*
 * A ScriptableObject asset that holds the colour set for one item's UI, each field set in the
 * Inspector. Stroke, outline and border colours default to black. Background, gradient, text,
 * underline and progress bar colours default to white.
 */
using UnityEngine;

/// <summary>
/// The colours of a promo-of-the-moment item.
/// </summary>
public class POMItemUIDataSO : ScriptableObject
{
    public Color backgroundColor = Color.white;

    public Color backgroundColor2 = Color.white;

    public Color gradientColor = Color.white;

    public Color insideGradientColor = Color.white;

    public Color strokeColor = Color.black;

    public Color insideStrokeColor = Color.black;

    public Color blackStrokeColor = Color.black;

    public Color bottomStrokeColor = Color.black;

    public Color outlinesColor = Color.black;

    public Color textsColor = Color.white;

    public Color priceUnderlineColor = Color.white;

    public Color progressBarColor = Color.white;
}
