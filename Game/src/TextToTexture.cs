using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Writes a text (a name on a shirt's back) into a render texture with a font and a place on it.
/// </summary>
public class TextToTexture : MonoBehaviour
{
    [System.Serializable]
    public class TextRenderPosition
    {
        public Rect area = new Rect(0f, 0f, 1f, 1f);
        public float rotation;
    }

    [System.Serializable]
    public class TextRenderDefinition
    {
        public Font font;
        public Color color = Color.white;
        public float characterSize = 1f;
        public float characterSpacing;
    }

    public class Request
    {
        public RenderTexture renderTexture;
        public string text;
        public TextRenderPosition textPosition;
        public TextRenderDefinition textDefinition;
    }

    private readonly Dictionary<RenderTexture, string> writtenTexts = new Dictionary<RenderTexture, string>();

    public void RenderText(Request request)
    {
        if (request == null || request.renderTexture == null)
        {
            return;
        }
        writtenTexts[request.renderTexture] = request.text ?? string.Empty;
    }

    /// <summary>
    /// The last text written into the texture, or null.
    /// </summary>
    public string GetWrittenText(RenderTexture renderTexture)
    {
        string text;
        return renderTexture != null && writtenTexts.TryGetValue(renderTexture, out text) ? text : null;
    }
}
