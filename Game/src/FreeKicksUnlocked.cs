// Shows the player that free kicks are open, then sends him to his first free-kicks match.
public class FreeKicksUnlocked : TutorialState
{
    public override void OnEnter()
    {
        Manager<TutorialManager>.Get().StartUIAnimation("PointMain", 1f, 0f);
    }

    public override void OnExit()
    {
        SoccerAnalyticsEvents.Instance.OnTutorialStateDone();
        Manager<TutorialManager>.Get().EndAllUIAnimations();
        Manager<TutorialManager>.Get().GoToState(typeof(MatchWithBotFreeKicks));
    }

    public override void OnInterrupt()
    {
        Manager<TutorialManager>.Get().EndAllUIAnimations();
    }

    public override void OnStep(int step)
    {
    }
}
