// Waits in the menu, after the free-kicks match, until a timed bag can be taught.
public class BeforeTimedBagsTutorial : TutorialState
{
    public override void OnEnter()
    {
        if (Manager<TutorialManager>.Get().GetStateDone(typeof(TimedBagsTutorial)))
            Manager<TutorialManager>.Get().EndTutorials();
    }

    public override void OnExit()
    {
        SoccerAnalyticsEvents.Instance.OnTutorialStateDone();
        Manager<TutorialManager>.Get().GoToState(typeof(TimedBagsTutorial));
    }

    public override void OnInterrupt()
    {
    }

    public override void OnStep(int step)
    {
    }
}
