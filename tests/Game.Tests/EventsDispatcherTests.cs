/*
 * Checks the dispatcher through an int handler that records what it gets. A handler subscribed
 * twice is called once per invoke and stops after unsubscribe. An event invoked with no subscriber
 * is kept and replayed to each handler subscribed later.
 */
using System.Collections.Generic;
using EventsDispatcherNamespace;
using Xunit;

public class EventsDispatcherTests
{
    readonly EventsDispatcher dispatcher = new EventsDispatcher();
    readonly List<string> received = new List<string>();

    void OnGoal(int score) { received.Add("goal " + score); }

    [Fact]
    public void DeliversToSubscribersOnceEachUntilUnsubscribed()
    {
        dispatcher.Subscribe<int>("goal", OnGoal);
        dispatcher.Subscribe<int>("goal", OnGoal);
        dispatcher.Invoke("goal", 2);
        dispatcher.Unsubscribe<int>("goal", OnGoal);
        dispatcher.Invoke("goal", 3);

        Assert.Equal(new[] { "goal 2" }, received);
    }

    [Fact]
    public void AnEventWithNoSubscriberIsKeptAndReplayedToEachNewOne()
    {
        dispatcher.Invoke("goal", 5);
        // This second value, 6, is never delivered: only the first kept value, 5, is replayed.
        dispatcher.Invoke("goal", 6);
        dispatcher.Subscribe<int>("goal", OnGoal);
        dispatcher.Subscribe<int>("goal", score => received.Add("late " + score));

        Assert.Equal(new[] { "goal 5", "late 5" }, received);
    }
}
