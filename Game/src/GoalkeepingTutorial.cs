// The goalkeeping lesson: the player keeps goal once against the bot's penalty.
public class GoalkeepingTutorial : TutorialState
{
    public override void OnEnter()
    {
    }

    /// <summary>
    /// Leaving this state ends the whole tutorial sequence, not just this lesson. The analytics
    /// event fires first, then the text is hidden, then EndTutorials is called.
    /// </summary>
    public override void OnExit()
    {
        SoccerAnalyticsEvents.Instance.OnTutorialStateDone();
        Manager<TutorialManager>.Get().HideTutorialText();
        Manager<TutorialManager>.Get().EndTutorials();
    }

    /// <summary>
    /// An interruption only hides the text. Unlike OnExit, it neither reports analytics nor ends
    /// the tutorials.
    /// </summary>
    public override void OnInterrupt()
    {
        Manager<TutorialManager>.Get().HideTutorialText();
    }

    public override void OnStep(int step)
    {
        // Only step 0 shows a text. Without a LocalizationManager instance, nothing is shown at
        // all.
        if (step == 0 && LocalizationManager.Instance != null)
            Manager<TutorialManager>.Get().ShowTutorialText(LocalizationManager.Instance.GetLocaleString("tutorial_gk_01"));
    }
}
