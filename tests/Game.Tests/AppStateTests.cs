/*
 * Drives the app state manager through major and minor changes, back steps, an overriding state,
 * named parentheses and extra states. Each test checks the resulting state and what the listeners
 * hear. Every listener writes its notifications into one shared log as name, old state, '>' and
 * new state, so the asserts cover both content and order.
 */
using System.Collections.Generic;
using StateManagement;
using UnityEngine;
using Xunit;

public class AppStateTests : EngineTest
{
    /// <summary>
    /// Implements both listener interfaces, so each Subscribe call casts it to pick the overload
    /// for the interface under test.
    /// </summary>
    class Listener : AppStateManager.IStateListener, AppStateManager.IExtraStateListener
    {
        readonly string name;
        readonly List<string> log;
        public Listener(string name, List<string> log) { this.name = name; this.log = log; }
        public void OnMajorStateChanged(State oldState, State newState) { log.Add(name + ":" + oldState + ">" + newState); }
        public void OnMinorStateChanged(string oldStateName, string newStateName) { log.Add(name + ":" + oldStateName + ">" + newStateName); }
        public void OnExtraStateAdded(ExtraStateData extraStateData) { log.Add(name + ":+" + extraStateData.extraState); }
        public void OnExtraStateRemoved(ExtraState extraState) { log.Add(name + ":-" + extraState); }
    }

    readonly List<string> log = new List<string>();
    readonly AppStateManager states;

    public AppStateTests()
    {
        states = EngineLoop.SceneObject<AppStateManager>("AppStateManager", null);
    }

    [Fact]
    public void StateChangesReachListenersInSubscriptionOrder()
    {
        states.Subscribe((AppStateManager.IStateListener)new Listener("a", log));
        states.Subscribe((AppStateManager.IStateListener)new Listener("b", log));

        Manager<AppStateManager>.Get().ChangeState(State.MainPage);
        states.ChangeMinorState("Popup");

        // The old minor state before Popup prints as empty, which gives 'a:>Popup'.
        Assert.Equal(new[] { "a:Undefined>MainPage", "b:Undefined>MainPage", "a:>Popup", "b:>Popup" }, log);
        Assert.True(states.IsInStep(State.MainPage, "Popup"));
        // The step before Popup is MainPage with no minor state.
        Assert.True(states.WasInStep(State.MainPage, null));
    }

    [Fact]
    public void BackUndoesTheLastStepThenTheMajorStateOnlyWhenAllowed()
    {
        states.ChangeState(State.MainPage);
        states.ChangeState(State.Shop);
        states.ChangeMinorState("Item");

        // Back(false) undoes the minor step back to Shop, but a second Back(false) leaves Shop in
        // place; only the argument-less Back returns to MainPage.
        states.Back(false);
        Assert.True(states.IsInStep(State.Shop, null));
        states.Back(false);
        Assert.Equal(State.Shop, states.CurrentMajor);
        states.Back();
        Assert.Equal(State.MainPage, states.CurrentMajor);
    }

    [Fact]
    public void OverridingStateShadowsTheHistoryUntilRemoved()
    {
        states.ChangeState(State.Ingame_ShootingRace);
        states.Subscribe((AppStateManager.IStateListener)new Listener("a", log));

        states.SetOverridingState(State.Ingame_Pause, "QuitConfirmation");
        Assert.Equal(State.Ingame_Pause, states.CurrentMajor);
        Assert.Equal(State.Ingame_ShootingRace, states.GetState(true).MajorState);
        // While the override holds, a major change goes to the history beneath it and listeners
        // hear nothing, as the two-entry log shows.
        states.ChangeState(State.MainPage);
        Assert.Equal(State.Ingame_Pause, states.CurrentMajor);

        states.RemoveOverridingState();
        Assert.Equal(State.MainPage, states.CurrentMajor);
        // Removing the override reports a change from Pause straight to MainPage, the state that
        // was set underneath.
        Assert.Equal(new[] { "a:Ingame_ShootingRace>Ingame_Pause", "a:Ingame_Pause>MainPage" }, log);
    }

    [Fact]
    public void ClosingAParenthesisReturnsToWhereItOpenedAndRemovingOneKeepsTheState()
    {
        states.ChangeState(State.MainPage);
        states.OpenParenthesis("Shop").ChangeState(State.Shop);
        states.OpenParenthesis("Balls").ChangeState(State.Customize_Balls);
        states.ChangeMinorState("Upgrade");

        // Closing the outer Shop parenthesis also drops the inner Balls one and the minor step.
        // That returns to MainPage, with the older major state index at -1.
        states.CloseParenthesis("Shop");
        Assert.True(states.IsInStep(State.MainPage, null));
        Assert.Equal(-1, states.GetOlderMajorStateIdx());

        states.OpenParenthesis("Shop").ChangeState(State.Shop);
        // Removing the parenthesis forgets where it opened, so closing it afterwards leaves the
        // state at Shop.
        states.RemoveParenthesis("Shop");
        states.CloseParenthesis("Shop");
        Assert.Equal(State.Shop, states.CurrentMajor);
    }

    [Fact]
    public void ExtraStatesAreAddedAndRemovedByType()
    {
        var extra = default(ExtraState);
        states.Subscribe((AppStateManager.IExtraStateListener)new Listener("a", log));

        states.AddExtraState(extra);
        Assert.Same(states.GetExtraState(), states.GetExtraStateOfType(extra));
        states.RemoveExtraState(extra);
        // A second removal of the same type adds nothing: the log holds one add and one removal.
        states.RemoveExtraState(extra);

        Assert.False(states.HasExtraStates());
        Assert.Equal(new[] { "a:+" + extra, "a:-" + extra }, log);
    }
}
