using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "free cash" button of a panel: pressing it opens the free cash popup; the panel that owns
/// it hears OnFreeCashRelease first.
/// </summary>
public class UIFreeCashButton : MonoBehaviour
{
    public Button button;

    public GameObject videoIcon;

    private GameObject owner;

    public GameObject Owner
    {
        get { return owner; }
    }

    public void Setup(GameObject ownerPanel)
    {
        owner = ownerPanel;
        if (videoIcon != null)
        {
            videoIcon.SetActive(SoccerVideoAds.Instance != null && SoccerVideoAds.Instance.VideoAdsAreEnabled);
        }
    }

    public void Signal_OnRelease()
    {
        if (button != null && !button.interactable)
        {
            return;
        }
        if (owner != null)
        {
            owner.SendMessage("OnFreeCashRelease", SendMessageOptions.DontRequireReceiver);
        }
        UIRoot.Instance.ShowFreeCashPopup();
    }
}
