using UnityEngine;

/// <summary>
/// Tab button look: shows the selected or the unselected graphic.
/// </summary>
public class ButtonStateSwapper : MonoBehaviour
{
    public GameObject selectedState;

    public GameObject unselectedState;

    public bool IsSelected { get; private set; }

    public void SetSelected(bool selected)
    {
        IsSelected = selected;
        if (selectedState != null)
        {
            selectedState.SetActive(selected);
        }
        if (unselectedState != null)
        {
            unselectedState.SetActive(!selected);
        }
    }
}
