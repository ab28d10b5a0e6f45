using UnityEngine;

// A step-by-step part of the tutorial; the TutorialManager enters it, steps it and leaves it.
public abstract class TutorialState : MonoBehaviour
{
    // How many steps the state has (0 to steps - 1); the step after the last one leaves it. A
    // state is entered before its step 0.
    public int steps = 1;

    public int Steps { get { return steps; } }

    public abstract void OnEnter();

    public abstract void OnExit();

    public abstract void OnInterrupt();

    public abstract void OnStep(int step);
}
