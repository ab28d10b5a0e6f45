/*
 * Runs the career map page. The static canTap flag gates both stage taps and the back button:
 * OnShow sets it and OnHide clears it. On show the page enters career mode, loads the 3D career
 * and picks the chapter of the current stage. A stage tap updates the career status before opening
 * that stage's tier panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The career map: the chapter shown (the one of the player's current stage on entry), its
/// stars, and the way back to the main page. Tapping a stage opens its tier panel.
/// </summary>
public class UICareer3DPage : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance and keeps its value across page changes.
    /// </summary>
    public static bool canTap = true;

    public static bool FromReward;

    public static bool fromMain;

    public Text tfChapterTitle;

    public Text tfStars;

    public int VisualizedChapterId { get; private set; }

    public CareerChapterUiData GetCurrentVisualizedChapter()
    {
        return CareerManager.Instance != null ? CareerManager.Instance.GetChapterUIData(VisualizedChapterId) : null;
    }

    public void ShowChapter(int chapterId)
    {
        VisualizedChapterId = chapterId;
        if (tfStars != null && CareerManager.Instance != null)
        {
            CareerChapterData chapter = CareerManager.Instance.GetChapterData(chapterId);
            // An unknown chapter shows "0" stars.
            tfStars.text = chapter != null ? chapter.stars.ToString() : "0";
        }
    }

    /// <summary>A stage of the map pressed: its card opens in the career tier panel.</summary>
    public void Signal_OnStageRelease(int stageId)
    {
        CareerStageData stage = CareerManager.Instance.GetStageData(stageId);
        CareerChapterData chapter = stage != null ? CareerManager.Instance.GetChapterData(stage.chapterID) : null;
        // Taps are ignored when input is blocked, when the stage is unknown, or when its chapter
        // needs more stars than the player has. Example: 12 stars against a requirement of 15 does
        // nothing. A stage whose chapter is missing is still let through.
        if (!canTap || stage == null || chapter != null && CareerManager.Instance.GetPlayerStars() < chapter.requiredStars)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        // The status is updated before the panel opens, so the panel sees this stage as current.
        CareerManager.Instance.UpdateCareerStatus(stage.ID, stage.chapterID);
        UIRoot.Instance.ShowCareerTierPanel(stage);
    }

    private void Signal_OnShow(UIPage page)
    {
        GameManager.isInCareerMode = true;
        Manager<Career3DManager>.Get().Load();
        int chapterId = 0;
        if (CareerManager.Instance != null)
        {
            CareerStageData stage = CareerManager.Instance.GetStageData(CareerManager.Instance.GetCurrentStageId());
            // Falls back to chapter 0 when the current stage is unknown.
            chapterId = stage != null ? stage.chapterID : 0;
        }
        ShowChapter(chapterId);
        if (tfChapterTitle != null)
        {
            // The shown number is one-based: chapter 0 reads "1". Only this handler sets the
            // title; ShowChapter does not.
            tfChapterTitle.text = LocalizationManager.Instance.GetLocaleString("career_chapter") + " " + (chapterId + 1);
        }
        fromMain = false;
        FromReward = false;
        canTap = true;
        UIRoot.InputsEnabled = true;
    }

    private void Signal_OnHide(UIPage page)
    {
        // Taps during and after the hide transition are ignored until the next show.
        canTap = false;
    }

    public void Signal_OnBackRelease()
    {
        if (!canTap)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        // Career mode is left before the page change, so the main page sees it off.
        GameManager.isInCareerMode = false;
        GameManager.Instance.OnChangingToPage("MainPage");
        UIManager.Instance.GoToPage("MainPage");
    }
}
