using System;
using UnityEngine;

// Sets of renderers of the stage shown only from one side of the match (striker's view, keeper's
// view): a set is switched on or off as a whole.
public class MeshRendererDeactivator : MonoBehaviour
{
    [Serializable]
    public class RendererSet
    {
        public Renderer[] renderers = new Renderer[0];
    }

    public RendererSet[] sets = new RendererSet[0];

    void SetActive(int index, bool value)
    {
        if (sets == null || index < 0 || index >= sets.Length || sets[index] == null)
            return;
        foreach (Renderer r in sets[index].renderers)
        {
            if (r != null)
                r.enabled = value;
        }
    }

    public void ActivateSet(int index)
    {
        SetActive(index, true);
    }

    public void DeactivateSet(int index)
    {
        SetActive(index, false);
    }
}
