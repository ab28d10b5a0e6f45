using UnityEngine;

// A menu item the tutorial can lock, unlock and point at. Items register with the
// TutorialManager while they exist.
public class TutorialItem : MonoBehaviour
{
    public bool usable = true;
    public bool lockGfxActive;
    // Locked while offline, whatever the tutorial says.
    public bool lockedOffline;
    // Usable while offline, whatever the tutorial says.
    public bool forcedActiveOffline;
    public GameObject lockGfx;

    protected Animator myAnimator;

    protected bool IsConnected
    {
        get { return ServerConnection.Instance != null && ServerConnection.Instance.IsConnected(); }
    }

    protected virtual void Awake()
    {
        myAnimator = GetComponent<Animator>();
        if (Manager<TutorialManager>.Get() != null)
            Manager<TutorialManager>.Get().RegisterItem(this);
    }

    protected virtual void OnDestroy()
    {
        if (Manager<TutorialManager>.Get() != null)
            Manager<TutorialManager>.Get().UnregisterItem(this);
    }

    public void SetUsable(bool value)
    {
        usable = value;
        lockGfxActive = !value;
        if (lockGfx != null)
            lockGfx.SetActive(lockGfxActive);
    }

    public void Animate(bool value)
    {
        if (myAnimator != null)
            myAnimator.SetBool("Tutorial", value);
    }
}
