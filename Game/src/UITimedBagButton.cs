using UnityEngine;

/// <summary>
/// A timed bag slot's button; pressed holds off other presses until the main page clears it.
/// </summary>
public class UITimedBagButton : MonoBehaviour
{
    public static bool pressed;

    public UITimedBagItem item;

    public void Signal_OnRelease()
    {
        if (pressed || item == null)
        {
            return;
        }
        pressed = true;
        item.Signal_OnRelease();
    }
}
