/*
 * Sizes a SpriteRenderer to match given world bounds, converting to local units through the
 * object's lossy scale.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ResizebleSprite : MonoBehaviour {
    private SpriteRenderer renderer;
    public Vector2 scale;
    public Vector2 extra;

    public void OnSizeChanged(Bounds bounds)
    {
        // Per axis, size = bounds * scale / lossyScale + extra, for example 4 * 0.5 / 2 + 0.1 =
        // 1.1. A zero scale leaves that axis unchanged.
        renderer.size = new Vector2(
            scale.x == 0 ? renderer.size.x : (bounds.size.x * scale.x / transform.lossyScale.x) + extra.x,
            scale.y == 0 ? renderer.size.y : (bounds.size.y * scale.y / transform.lossyScale.y) + extra.y);
    }

    private void Awake()
    {
        renderer = GetComponent<SpriteRenderer>(); 
    }

}
