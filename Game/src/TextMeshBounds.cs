/*
 * Shrinks a TextMesh so its rendered size fits a bounds box, without growing past its starting
 * scale unless fillBounds is set. Awake records that starting scale and fits the text once. With
 * isDynamic set, Update fits it again whenever the text changes. It also runs in edit mode, and a
 * selected object shows the box as a gizmo.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TextMeshBounds : MonoBehaviour 
{
    public Vector2 bounds;
    public bool isDynamic;
    public bool fillBounds;

    private Renderer textRenderer;
    private TextMesh textMesh;
    private string oldText;
    private float prevRatio;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0,1,0,0.5f);
        Gizmos.DrawLine(transform.position+transform.right*0.5f*bounds.x+transform.up*0.5f*bounds.y,
            transform.position-transform.right*0.5f*bounds.x+transform.up*0.5f*bounds.y);
        Gizmos.DrawLine(transform.position-transform.right*0.5f*bounds.x+transform.up*0.5f*bounds.y,
            transform.position-transform.right*0.5f*bounds.x-transform.up*0.5f*bounds.y);
        Gizmos.DrawLine(transform.position-transform.right*0.5f*bounds.x-transform.up*0.5f*bounds.y,
            transform.position+transform.right*0.5f*bounds.x-transform.up*0.5f*bounds.y);
        Gizmos.DrawLine(transform.position+transform.right*0.5f*bounds.x-transform.up*0.5f*bounds.y,
            transform.position+transform.right*0.5f*bounds.x+transform.up*0.5f*bounds.y);
    }

    private void Awake()
    {
        if(textRenderer == null) textRenderer = GetComponent<Renderer>();
        if(textMesh == null) textMesh = GetComponent<TextMesh>();
        oldText = textMesh.text;
        // The larger axis of the authored scale caps how large the text can grow.
        prevRatio = Mathf.Max(transform.localScale.x, transform.localScale.y);
        UpdateInBounds();
    }

    public void UpdateInBounds()
    {
        // Scale is reset to one first so the renderer bounds measure the text at unit scale.
        transform.localScale = Vector3.one;
        float ratio = Mathf.Min(bounds.x / textRenderer.bounds.size.x, bounds.y / textRenderer.bounds.size.y);
        // For example, bounds (4, 1) with text measuring 8 by 0.5 gives min(0.5, 2) = 0.5, below a
        // starting scale of 1, so the scale becomes 0.5. Text measuring 2 by 0.5 gives 2 and stays
        // at 1.
        if (ratio < prevRatio || fillBounds)
        {
            transform.localScale = Vector3.one * ratio;
        }
        else
        {
            transform.localScale = Vector3.one * prevRatio;
        }
    }

    private void Update()
    {
        if(isDynamic && oldText != textMesh.text)
        {
            UpdateInBounds();
            oldText = textMesh.text;
        }
    }
}
