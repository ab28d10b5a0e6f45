using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Fires its event when its object is tapped, while enabled.
/// </summary>
public class OnTapEvent : MonoBehaviour
{
    public UnityEvent onTap = new UnityEvent();

    public void Tap()
    {
        if (enabled && onTap != null)
        {
            onTap.Invoke();
        }
    }
}
