/*
 * Applies the sorting layer and order to this object's MeshRenderer once, on Awake, so later field
 * edits do not apply.
 */
using UnityEngine;

public class SortingOrder : MonoBehaviour {
    public int SortingOrderNum;
    public string SortingLayerName = "Default";

    void Awake()
    {
        gameObject.GetComponent<MeshRenderer>().sortingLayerName = SortingLayerName;
        gameObject.GetComponent<MeshRenderer>().sortingOrder = SortingOrderNum;
    }
}
