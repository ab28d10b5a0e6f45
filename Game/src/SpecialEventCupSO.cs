using UnityEngine;

/// <summary>
/// A cup of a special event, loaded from its package: the prefab that draws it in the UI.
/// </summary>
public class SpecialEventCupSO : ScriptableObject
{
    public GameObject CupUIPrefab;
}
