using UnityEngine;

/// <summary>
/// The card of a career stage, opened from the career map; playing it goes through the tier
/// card's own press.
/// </summary>
public class UICareerTierPanel : MonoBehaviour
{
    public UITierItem tierItem;

    public CareerStageData Stage { get; private set; }

    public void OnShow(CareerStageData stageData)
    {
        Stage = stageData;
        if (tierItem != null && stageData != null)
        {
            tierItem.SetupForCareer(stageData);
        }
        UICareer3DPage.canTap = false;
    }

    public void OnHide()
    {
        Stage = null;
        UICareer3DPage.canTap = true;
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveCareerTierPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
