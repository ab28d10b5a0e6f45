/*
 * Wraps an action to run later; Execute skips a null action without error.
 */
using System;

public class Task
{
    private readonly Action action;

    public Task(Action action)
    {
        this.action = action;
    }

    public void Execute()
    {
        if (action != null)
        {
            action();
        }
    }
}
