using System;
using System.Collections.Generic;
using UnityEngine;

// Runs the tutorial: its states in order, the current state's step, which states are done, and
// the tutorial's hints on screen (text, pointing animations, highlighted items).
public class TutorialManager : Manager<TutorialManager>
{
    // The tutorial's states by the server's index (the session's tutorial index counts in it).
    // An index past the last means the tutorial is over.
    public static readonly Type[] StateOrder =
    {
        typeof(ShootingRaceTutorial),
        typeof(MatchWithBotShootingRace),
        typeof(BeforeTimedBagsTutorial),
        typeof(TimedBagsTutorial),
        typeof(FreeKicksUnlocked),
        typeof(MatchWithBotFreeKicks),
        typeof(GoalkeepingTutorial),
        typeof(OpenTimedBagsTutorial)
    };

    // Steps of each state of StateOrder, for the states the manager adds itself.
    public int[] defaultSteps = { 3, 0, 0, 3, 0, 0, 2, 3 };

    // The states a player must go through before the menus open up.
    public int hardTutorialStates = 2;

    readonly HashSet<Type> done = new HashSet<Type>();
    readonly List<TutorialItem> items = new List<TutorialItem>();
    readonly List<string> uiAnimations = new List<string>();

    TutorialState current;
    int step = -1;

    public TutorialState CurrentState { get { return current; } }
    public int CurrentStep { get { return step; } }
    public string TutorialText { get; private set; }
    public IList<string> UIAnimations { get { return uiAnimations; } }

    public static int IndexOf(Type state)
    {
        return Array.IndexOf(StateOrder, state);
    }

    TutorialState GetState(Type type)
    {
        var state = (TutorialState)GetComponent(type);
        if (state == null)
        {
            state = (TutorialState)gameObject.AddComponent(type);
            int index = IndexOf(type);
            if (index >= 0 && index < defaultSteps.Length)
                state.steps = defaultSteps[index];
        }
        return state;
    }

    // Starts the session's tutorial: the states already completed are marked done and, unless
    // all are, the state at index is entered.
    public void SessionStart<T>(int index, IEnumerable<T> completedStates)
    {
        done.Clear();
        if (completedStates != null)
        {
            foreach (T completed in completedStates)
            {
                Type type = ToStateType(completed);
                if (type != null)
                    done.Add(type);
            }
        }
        if (index >= 0 && index < StateOrder.Length && !done.Contains(StateOrder[index]))
            GoToState(StateOrder[index]);
        else
            current = null;
    }

    static Type ToStateType(object value)
    {
        if (value is string)
        {
            foreach (Type t in StateOrder)
            {
                if (t.Name == (string)value)
                    return t;
            }
            return null;
        }
        int i = Convert.ToInt32(value);
        return i >= 0 && i < StateOrder.Length ? StateOrder[i] : null;
    }

    public void GoToState(int index)
    {
        if (index < 0 || index >= StateOrder.Length)
        {
            EndTutorials();
            return;
        }
        GoToState(StateOrder[index]);
    }

    // Enters a state before its step 0. Entering the state the tutorial is in keeps its step.
    public void GoToState(Type type)
    {
        bool same = current != null && current.GetType() == type;
        current = GetState(type);
        current.enabled = true;
        if (!same)
            step = -1;
        current.OnEnter();
    }

    // Moves the current state one step on; past its last step the state is done and left, for the
    // state it goes to itself or else the next one in order not yet done.
    public void Step()
    {
        if (current == null)
            return;
        ++step;
        if (step >= current.Steps)
        {
            TutorialState finished = current;
            done.Add(finished.GetType());
            finished.OnExit();
            if (current == finished)
            {
                int next = IndexOf(finished.GetType()) + 1;
                if (next > 0 && next < StateOrder.Length && !done.Contains(StateOrder[next]))
                    GoToState(StateOrder[next]);
                else
                    current = null;
            }
            return;
        }
        current.OnStep(step);
    }

    public void EndTutorials()
    {
        foreach (Type t in StateOrder)
            done.Add(t);
        current = null;
        step = -1;
        EndAllUIAnimations();
        HideTutorialText();
        AnimateItems(false);
        foreach (TutorialItem item in items)
            item.SetUsable(true);
    }

    public void OnConnectionLost(bool showPopup)
    {
        if (current != null)
            current.OnInterrupt();
    }

    public bool GetStateDone(Type type)
    {
        return done.Contains(type);
    }

    public bool IsInState(Type type)
    {
        return current != null && current.GetType() == type;
    }

    public bool IsInState(int index)
    {
        return current != null && index >= 0 && index < StateOrder.Length && current.GetType() == StateOrder[index];
    }

    public bool IsInStep(int value)
    {
        return current != null && step == value;
    }

    public bool IsInTutorial()
    {
        return current != null;
    }

    public bool IsInHardTutorial()
    {
        return current != null && IndexOf(current.GetType()) >= 0 && IndexOf(current.GetType()) < hardTutorialStates;
    }

    public Type GetTutorialStateType()
    {
        return current != null ? current.GetType() : null;
    }

    public void ShowTutorialText(string text)
    {
        TutorialText = text;
    }

    public void HideTutorialText()
    {
        TutorialText = null;
    }

    public void StartUIAnimation(string name, float speed, float startTime)
    {
        if (!uiAnimations.Contains(name))
            uiAnimations.Add(name);
    }

    public void FadeIntoUIAnimation(string name)
    {
        uiAnimations.Clear();
        uiAnimations.Add(name);
    }

    public void FadeOutAllUIAnimations()
    {
        uiAnimations.Clear();
    }

    public void EndAllUIAnimations()
    {
        uiAnimations.Clear();
    }

    public void RegisterItem(TutorialItem item)
    {
        if (!items.Contains(item))
            items.Add(item);
    }

    public void UnregisterItem(TutorialItem item)
    {
        items.Remove(item);
    }

    public void AnimateItems(bool value)
    {
        foreach (TutorialItem item in items)
            item.Animate(value);
    }
}
