/*
 * Draws an outline around a TextMesh by placing 16 child TextMesh copies at a ring of screen-pixel
 * offsets around it. Awake creates the copies with the main renderer's material and sorting layer.
 * LateUpdate calls Setup every frame, which copies the text settings onto each copy, tints it with
 * the outline color and moves it by its offset. Offsets are measured in screen pixels through
 * refCamera, so the outline keeps the same pixel width at any distance.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextMeshOutline : MonoBehaviour {
    public Camera refCamera;
    public Color outlineColor = Color.black;
    public float pixelSize = 1f;
    /// <summary>
    /// When resolutionDependant is set, a screen width or height above this value doubles the
    /// offset.
    /// </summary>
    public int doubleResolution = 1024;
    public bool resolutionDependant = false;
    public float textDepth = 0.1f;

    private List<GameObject> outlines;
    private TextMesh textMesh;
    private MeshRenderer meshRenderer;

    private static readonly int SN = 16;

	private void Awake()
    {
        textMesh = GetComponent<TextMesh>();
        meshRenderer = GetComponent<MeshRenderer>();

        outlines = new List<GameObject>();

        for (int i = 0; i < SN; i++)
        {
            // Adding a TextMesh brings a MeshRenderer with it, which is fetched below.
            GameObject outline = new GameObject("outline", typeof(TextMesh));
            outline.transform.parent = transform;
            outline.transform.localScale = new Vector3(1f, 1f, 1f);

            MeshRenderer r = outline.GetComponent<MeshRenderer>();
            r.sharedMaterial = meshRenderer.sharedMaterial;
            r.castShadows = false;
            r.receiveShadows = false;
            r.sortingLayerID = meshRenderer.sortingLayerID;
            r.sortingLayerName = meshRenderer.sortingLayerName;
            r.gameObject.layer = gameObject.layer;
            outlines.Add(outline);
        }
    }

    private void LateUpdate()
    {
        // Because this runs every frame, a Setup(false) call lasts only until the next LateUpdate.
        Setup(true);
    }

    public void Setup(bool showOutline)
    {
        if (showOutline)
        {
            // Outline alpha is the text alpha squared, so 0.5 gives 0.25 and the outline fades
            // faster than the text.
            outlineColor.a = textMesh.color.a * textMesh.color.a;
        }
        else
        {
            outlineColor.a = 0f;
        }
        for (int i = 0; i < outlines.Count; ++i)
        {
            TextMesh tm = outlines[i].GetComponent<TextMesh>();

            tm.color = outlineColor;
            tm.text = textMesh.text;
            tm.alignment = textMesh.alignment;
            tm.anchor = textMesh.anchor;
            tm.characterSize = textMesh.characterSize;
            tm.font = textMesh.font;
            tm.fontSize = textMesh.fontSize;
            tm.fontStyle = textMesh.fontStyle;
            tm.richText = textMesh.richText;
            tm.tabSize = textMesh.tabSize;
            tm.lineSpacing = textMesh.lineSpacing;
            tm.offsetZ = textMesh.offsetZ;

            bool res = resolutionDependant && (Screen.width > doubleResolution || Screen.height > doubleResolution);
            // For example, pixelSize 1 on a 1920-wide screen with resolutionDependant set gives
            // 2-pixel offsets. Corner offsets are a full step on both axes, so they reach further
            // out diagonally.
            Vector3 pixelOffset = GetOffset(i) * (res ? 2f * pixelSize : pixelSize);

            Vector3 screenPos = refCamera.WorldToScreenPoint(transform.position);
            // Converting to screen space and back keeps the copy at the same depth from the
            // camera, shifted by the pixel offset.
            Vector3 offsetPos = refCamera.ScreenToWorldPoint(screenPos + pixelOffset);
            tm.transform.position = offsetPos;
            // Local z is then overwritten with textDepth, which sets each copy's depth relative to
            // the text.
            tm.transform.localPosition = new Vector3(tm.transform.localPosition.x, tm.transform.localPosition.y, textDepth);

            MeshRenderer r = outlines[i].GetComponent<MeshRenderer>();
            // Material and sorting layer are copied again every frame so changes on the main
            // renderer carry over to the copies.
            r.sharedMaterial = meshRenderer.sharedMaterial;
            r.sortingLayerID = meshRenderer.sortingLayerID;
            r.sortingLayerName = meshRenderer.sortingLayerName;
        }
    }

    private Vector3 GetOffset(int i)
    {
        // Indices run clockwise from top centre around a square of half-width 1 in half steps:
        // top, top-right, right, bottom-right, bottom, bottom-left, left and top-left, with a
        // midpoint between each.
        switch (i % SN)
        {
            case 0: return new Vector3(0f, 1f, 0);
            case 1: return new Vector3(0.5f, 1f, 0);
            case 2: return new Vector3(1f, 1f, 0);
            case 3: return new Vector3(1f, 0.5f, 0);
            case 4: return new Vector3(1f, 0f, 0);
            case 5: return new Vector3(1f, -0.5f, 0);
            case 6: return new Vector3(1f, -1f, 0);
            case 7: return new Vector3(0.5f, -1f, 0);
            case 8: return new Vector3(0f, -1f, 0);
            case 9: return new Vector3(-0.5f, -1f, 0);
            case 10: return new Vector3(-1f, -1f, 0);
            case 11: return new Vector3(-1f, -0.5f, 0);
            case 12: return new Vector3(-1f, 0f, 0);
            case 13: return new Vector3(-1f, 0.5f, 0);
            case 14: return new Vector3(-1f, 1f, 0);
            case 15: return new Vector3(-0.5f, 1f, 0);
            default: return Vector3.zero;
        }
    }
}
