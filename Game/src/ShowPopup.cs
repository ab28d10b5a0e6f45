/*
 * Lets a component open a popup by name through the UIManager.
 */
using UnityEngine;

public class ShowPopup : MonoBehaviour 
{  
    public void PushPopup(string name)
    {
        Manager<UIManager>.Get().PushPopup (name);
    }
}
