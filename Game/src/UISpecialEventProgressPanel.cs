using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stage progress of the active special event: one marker per stage, the reached stage lit,
/// the lives left, and an animation of the step from the previous progress to the new one.
/// </summary>
public class UISpecialEventProgressPanel : MonoBehaviour
{
    public Text currentProgressText;

    public List<GameObject> stageMarkers = new List<GameObject>();

    public List<GameObject> lives = new List<GameObject>();

    public float stepTime = 0.5f;

    private int shownStage;

    private int targetStage;

    private int shownLives;

    private float stepTimer = -1f;

    private bool animated;

    public int ShownStagePosition
    {
        get { return shownStage; }
    }

    public int ShownLives
    {
        get { return shownLives; }
    }

    public bool IsAnimating
    {
        get { return stepTimer >= 0f; }
    }

    /// <summary>
    /// Shows the progress before the last match when fromPrevious (so it can then be animated to
    /// the current one), the current progress otherwise.
    /// </summary>
    public void Setup(bool fromPrevious)
    {
        stepTimer = -1f;
        animated = false;
        SpecialEventsManager manager = Manager<SpecialEventsManager>.Get();
        if (manager == null || !manager.HasActiveEvent())
        {
            return;
        }
        ActiveEventState activeEvent = manager.GetActiveEvent();
        ActiveEventState.Progress progress = fromPrevious && activeEvent.previousProgress != null ? activeEvent.previousProgress : activeEvent.currentProgress;
        if (progress == null)
        {
            return;
        }
        shownStage = PositionOf(activeEvent, progress.currentStageId);
        targetStage = shownStage;
        shownLives = progress.lifesRemaining;
        Refresh();
    }

    public void AnimateProgressToState(ActiveEventState.Progress progress, float delay)
    {
        if (progress == null || !Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            return;
        }
        targetStage = PositionOf(Manager<SpecialEventsManager>.Get().GetActiveEvent(), progress.currentStageId);
        shownLives = progress.lifesRemaining;
        stepTimer = delay;
        animated = true;
        Refresh();
    }

    /// <summary>
    /// Ends a running animation at its final state; true when a step to a new progress was shown
    /// since the last Setup.
    /// </summary>
    public bool StopOnGoingAnimation()
    {
        stepTimer = -1f;
        shownStage = targetStage;
        Refresh();
        return animated;
    }

    /// <summary>Takes off the mark of the last life lost: a life given back shows again.</summary>
    public void RemoveLastLife()
    {
        shownLives++;
        Refresh();
    }

    private void Update()
    {
        if (stepTimer < 0f)
        {
            return;
        }
        stepTimer -= Time.unscaledDeltaTime;
        if (stepTimer > 0f)
        {
            return;
        }
        if (shownStage == targetStage)
        {
            stepTimer = -1f;
            return;
        }
        shownStage += shownStage < targetStage ? 1 : -1;
        stepTimer = shownStage == targetStage ? -1f : stepTime;
        Refresh();
    }

    private static int PositionOf(ActiveEventState activeEvent, int stageId)
    {
        SpecialEventStageDescription stage = activeEvent.thisEvent.GetStageById(stageId);
        return stage != null ? stage.stagePosition : 0;
    }

    private void Refresh()
    {
        for (int i = 0; i < stageMarkers.Count; i++)
        {
            if (stageMarkers[i] != null)
            {
                stageMarkers[i].SetActive(i <= shownStage);
            }
        }
        for (int i = 0; i < lives.Count; i++)
        {
            if (lives[i] != null)
            {
                lives[i].SetActive(i < shownLives);
            }
        }
        if (currentProgressText != null)
        {
            currentProgressText.text = (shownStage + 1).ToString();
        }
    }
}
