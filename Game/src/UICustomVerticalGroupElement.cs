/*
 * Holds one element's serialized maximum and minimum heights and its RectTransform, cached in
 * Awake, for UICustomVerticalGroup to size and place it; Rt is null before Awake runs.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UICustomVerticalGroupElement : MonoBehaviour
{
    [SerializeField]
    float maxHeight;
    [SerializeField]
    float minHeight;

    RectTransform rt;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }


    public float MaxHeight
    {
        get
        {
            return maxHeight;
        }
    }

    public float MinHeight
    {
        get
        {
            return minHeight;
        }
    }

    public RectTransform Rt
    {
        get
        {
            return rt;
        }
    }
}
