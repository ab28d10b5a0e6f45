using UnityEngine;

/// <summary>
/// A ball's look, named after the ball's tag.
/// </summary>
public class BallCustomizationModelSO : ScriptableObject
{
    public Mesh mesh;
    public Material material;
    public Texture mainTexture;
    public Sprite guiSprite;
}
