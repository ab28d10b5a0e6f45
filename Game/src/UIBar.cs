using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A progress bar: the fill image shows Value out of Max, and the optional text shows it as a
/// percentage.
/// </summary>
public class UIBar : MonoBehaviour
{
    public Image fillImage;
    public Text percentageText;

    public float Value { get; private set; }
    public float Max { get; private set; } = 1f;

    public float Fraction
    {
        get { return Max > 0f ? Mathf.Clamp01(Value / Max) : 0f; }
    }

    public void SetValue(float Value, float Max)
    {
        this.Value = Value;
        this.Max = Max;
        if (fillImage != null)
        {
            fillImage.fillAmount = Fraction;
        }
        if (percentageText != null)
        {
            percentageText.text = Mathf.RoundToInt(Fraction * 100f) + "%";
        }
    }
}
