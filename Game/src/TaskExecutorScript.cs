/*
 * Lets any thread queue work that then runs on the main thread in Update; one lock guards both the
 * queue and its count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TaskExecutorScript : Manager<TaskExecutorScript>
{
    private readonly Queue<Task> tasks = new Queue<Task>();
    private readonly object tasksLock = new object();

    public void ScheduleTask(Task task)
    {
        if (task == null)
        {
            return;
        }
        lock (tasksLock)
        {
            tasks.Enqueue(task);
        }
    }

    public int PendingTasks
    {
        get
        {
            lock (tasksLock)
            {
                return tasks.Count;
            }
        }
    }

    private void Update()
    {
        Task[] toRun;
        lock (tasksLock)
        {
            if (tasks.Count == 0)
            {
                return;
            }
            // The queue is copied and cleared under the lock and run outside it. Other threads
            // aren't blocked while tasks run, and tasks queued in the meantime wait for the next
            // frame.
            toRun = tasks.ToArray();
            tasks.Clear();
        }
        for (int i = 0; i < toRun.Length; i++)
        {
            try
            {
                toRun[i].Execute();
            }
            catch (Exception e)
            {
                // A failing task is logged, and the rest of the batch still runs.
                Debug.LogException(e);
            }
        }
    }
}
