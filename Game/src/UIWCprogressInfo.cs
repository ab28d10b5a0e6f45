/*
 * Shows the auto-opened info popup on the progress page. OnShow sets the title from the event name
 * id and a phase label from the tag, then sets the ticket image and overrides the phase label from
 * the extra data package, loading the package when it is absent. Closing sets exiting and clears
 * the animator's "entering" bool. Update then waits until layer 0 reaches the PopupStart state and
 * calls Signal_OnAutoInfoPopupClose on the active UIWCProgressPage, which destroys this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWCprogressInfo : MonoBehaviour
{
    [SerializeField] private Animator anim;
    static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");
    [SerializeField]
    private LocalizedText groupPhaseTf;
    [SerializeField]
    private LocalizedText titleTf;
    [SerializeField]
    private Image ticketImage;
    /// <summary>
    /// Set on close and reset at the end of OnShow, so repeated close requests are ignored.
    /// </summary>
    private bool exiting = false;

    /// <summary>
    /// Holds the extra data found in OnShow or delivered later to OnExtraDataLoaded.
    /// </summary>
    private SpecialEventExtraDataSO extraDataSo;

    public void OnShow(string nameId, string tag)
    {
        titleTf.SetLocalizationId(nameId);
        // The tag sets a provisional phase label. When extra data is present, its phase_text
        // overrides that label, even with an empty string.
        if (tag == "world_group_phase")
        {
            groupPhaseTf.SetLocalizationId("world_group_phase");
        }
        else if (tag == "world_final_phase")
        {
            groupPhaseTf.SetLocalizationId("world_final_phase");
        }
        else
        {
            groupPhaseTf.text = string.Empty;
        }


        anim.Play("PopupStart");
        anim.SetBool("entering", true);

        GameAudioManager.Instance.PlaySound("menu_panel");

        SpecialEventsManager seMgr = Manager<SpecialEventsManager>.Get();

        string pckName = string.Empty;
        if (seMgr.HasActiveEvent())
        {
            pckName = seMgr.GetActiveEvent().thisEvent.extraDataPackageName;
        }
        else if (seMgr.HasVisibleEvent())
        {
            pckName = seMgr.GetVisibleEvent().thisEvent.extraDataPackageName;

        }
        if (seMgr.GetExtraDataIfPresent(pckName, out extraDataSo))
        {
            ticketImage.sprite = extraDataSo.ticket;
            string id = extraDataSo.GetLocalizationById("phase_text");
            if (!string.IsNullOrEmpty(id))
            {
                groupPhaseTf.text = LocalizationManager.Instance.GetLocaleString(id);
            }
            else
            {
                groupPhaseTf.text = string.Empty;
            }
        }
        else
        {
            seMgr.OnExtraDataLoaded += OnExtraDataLoaded;
            SpecialEventsDownloadsManager.Get().SetRequestLoadInRam(pckName, true);
        }

        exiting = false;
    }



    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        ClosePopupInternal();
    }

    private void OnExtraDataLoaded(string pckName, SpecialEventExtraDataSO dataSo)
    {
        SpecialEventsManager seMgr = Manager<SpecialEventsManager>.Get();

        string curPckName = string.Empty;
        if (seMgr.HasActiveEvent())
        {

            curPckName = seMgr.GetActiveEvent().thisEvent.extraDataPackageName;
        }
        else if (seMgr.HasVisibleEvent())
        {
            curPckName = seMgr.GetVisibleEvent().thisEvent.extraDataPackageName;
        }

        if (pckName == curPckName)
        {
            // Unsubscribes only when the loaded package matches the current event's package.
            seMgr.OnExtraDataLoaded -= OnExtraDataLoaded;
            extraDataSo = dataSo;
            ticketImage.sprite = extraDataSo.ticket;
            string id = extraDataSo.GetLocalizationById("phase_text");
            if (!string.IsNullOrEmpty(id))
            {
                groupPhaseTf.text = LocalizationManager.Instance.GetLocaleString(id);
            }
            else
            {
                groupPhaseTf.text = string.Empty;
            }
        }
    }

    private void ClosePopupInternal()
    {
        if (exiting) return;

        exiting = true;
        anim.SetBool("entering", false);
    }

    private void Update()
    {
        if (exiting)
        {
            // Keeps checking each frame while exiting until layer 0 is in the PopupStart state.
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
            {
                // The active page may be a different page, and the callback is made only when it
                // has a UIWCProgressPage component.
                UIWCProgressPage progressPage = Manager<UIManager>.Get().ActivePage.GetComponent<UIWCProgressPage>();
                if (progressPage != null)
                {
                    progressPage.Signal_OnAutoInfoPopupClose();
                }

            }
        }
    }

}
