using UnityEngine;

/// <summary>
/// Shows or hides an indicator (such as the configuration-update graphic).
/// </summary>
public class UIShower : MonoBehaviour
{
    public GameObject target;

    public bool IsShown { get; private set; }

    public void Show()
    {
        IsShown = true;
        Target.SetActive(true);
    }

    public void Hide()
    {
        IsShown = false;
        Target.SetActive(false);
    }

    private GameObject Target
    {
        get { return target != null ? target : gameObject; }
    }
}
