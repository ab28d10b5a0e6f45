using UnityEngine;

/// <summary>
/// An on/off switch drawn as two objects, one for each state.
/// </summary>
public class UIToggleGameObjectSwapper : MonoBehaviour
{
    public GameObject onObject;

    public GameObject offObject;

    [SerializeField]
    private bool isOn;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            isOn = value;
            if (onObject != null)
            {
                onObject.SetActive(value);
            }
            if (offObject != null)
            {
                offObject.SetActive(!value);
            }
        }
    }

    public void Toggle()
    {
        IsOn = !IsOn;
    }
}
