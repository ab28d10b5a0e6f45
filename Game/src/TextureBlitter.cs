using UnityEngine;

/// <summary>
/// Draws a texture, or a part of it, into a part of a render texture through a material.
/// </summary>
public static class TextureBlitter
{
    public static void Blit(RenderTexture destination, Texture source, Rect? destRect, Rect? srcRect, Material material, bool discardPrevious)
    {
        if (destination == null || source == null)
        {
            return;
        }
        if (discardPrevious)
        {
            destination.DiscardContents();
        }
        Rect dest = destRect ?? new Rect(0f, 0f, 1f, 1f);
        Rect src = srcRect ?? new Rect(0f, 0f, 1f, 1f);
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = destination;
        GL.PushMatrix();
        GL.LoadPixelMatrix(0, 1, 1, 0);
        Graphics.DrawTexture(new Rect(dest.x, 1f - dest.y - dest.height, dest.width, dest.height), source, src, 0, 0, 0, 0, material);
        GL.PopMatrix();
        RenderTexture.active = previous;
    }
}
