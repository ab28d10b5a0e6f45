using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps other renderers showing this renderer's materials: when they change here, the sharers get
/// them again.
/// </summary>
public class MaterialSharer : MonoBehaviour
{
    public List<Renderer> sharers = new List<Renderer>();

    private Renderer myRenderer;

    private void Awake()
    {
        myRenderer = GetComponent<Renderer>();
    }

    public void OnMaterialChanged()
    {
        if (myRenderer == null)
        {
            myRenderer = GetComponent<Renderer>();
        }
        if (myRenderer == null)
        {
            return;
        }
        for (int i = 0; i < sharers.Count; i++)
        {
            if (sharers[i] != null)
            {
                sharers[i].sharedMaterials = myRenderer.sharedMaterials;
            }
        }
    }
}
