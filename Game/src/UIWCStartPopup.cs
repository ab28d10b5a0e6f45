/*
 * Extends the special event start popup with a stage label and a cup image. After the base show,
 * the tag of the active event, or else of the visible one, picks a fixed localization id for the
 * two world phase tags. Any other tag takes the stage text and cup sprite from the event's extra
 * data package. When that package is not present yet, the popup asks for it to be loaded into RAM
 * and waits on OnExtraDataLoaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWCStartPopup : UISpecialEventStartPopup
{
    [SerializeField]
    private LocalizedText stageLabel;
    [SerializeField]
    private Image cup;
    protected override void OnShow(UIPopup popup)
    {
        base.OnShow(popup);

        string eventTag = string.Empty;
        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            eventTag = Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag;
        }
        else if (Manager<SpecialEventsManager>.Get().HasVisibleEvent())
        {
            eventTag = Manager<SpecialEventsManager>.Get().GetVisibleEvent().thisEvent.customEventTag;
        }

        // The known phase tags set only the label; on these paths the cup sprite is not changed.
        if (eventTag == "world_group_phase")
        {
            stageLabel.SetLocalizationId("world_group_phase");
        }
        else if (eventTag == "world_final_phase")
        {
            stageLabel.SetLocalizationId("world_final_phase");
        }
        else
        {
            SpecialEventExtraDataSO extraDataSo;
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
            // Extra data that is already loaded fills the label and cup at once, and an empty
            // phase_text id blanks the label.
            if (seMgr.GetExtraDataIfPresent(pckName, out extraDataSo))
            {
                string id = extraDataSo.GetLocalizationById("phase_text");
                if (!string.IsNullOrEmpty(id))
                {
                    stageLabel.text = LocalizationManager.Instance.GetLocaleString(id);
                }
                else
                {
                    stageLabel.text = string.Empty;
                }
                cup.sprite = extraDataSo.cupSprite;
            }
            else
            {
                seMgr.OnExtraDataLoaded += OnExtraDataLoaded;
                SpecialEventsDownloadsManager.Get().SetRequestLoadInRam(pckName, true);
            }
        }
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

        // Only the current event's package is applied, after which the handler unsubscribes. Loads
        // of other packages leave it subscribed.
        if (pckName == curPckName)
        {
            string id = dataSo.GetLocalizationById("phase_text");
            if (!string.IsNullOrEmpty(id))
            {
                stageLabel.text = LocalizationManager.Instance.GetLocaleString(id);
            }
            else
            {
                stageLabel.text = string.Empty;
            }
            cup.sprite = dataSo.cupSprite;
            seMgr.OnExtraDataLoaded -= OnExtraDataLoaded;
        }
    }
    /// <summary>
    /// Back behaves like the base popup's close button.
    /// </summary>
    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
