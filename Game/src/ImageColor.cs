using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animatable colour of the Image beside it: ImgColor writes through to the image.
/// </summary>
public class ImageColor : MonoBehaviour
{
    [SerializeField]
    private Color imgColor = Color.white;

    private Image image;

    public Color ImgColor
    {
        get { return imgColor; }
        set
        {
            imgColor = value;
            Apply();
        }
    }

    private void Apply()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        if (image != null)
        {
            image.color = imgColor;
        }
    }

    private void LateUpdate()
    {
        Apply();
    }
}
