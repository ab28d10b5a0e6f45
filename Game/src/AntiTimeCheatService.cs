/*
 * Runs a background thread that sleeps for interval milliseconds and times each sleep with the
 * system clock. Update compares those timings with interval and, when they stray, scales the
 * game's time multiplier and Time.maximumDeltaTime to match. It restores both once the timings
 * settle. The static isActive starts and stops the thread.
 */
using System;
using System.Threading;
using UnityEngine;

public class AntiTimeCheatService : MonoBehaviour
{
	public static bool isActive = false;
	public static bool canChangeTimeScale = false;

	public const float interval = 800f; // when updating timescale it will be faster/slower then this ticks interval

	Thread listenerThread;

	DateTime prevTime;
	double millisDiff;
	double maxDiff = 0;
	double minDiff = 0;

	double[] lastDiffs;
	int arrayIndex = 0;

	bool wasChanged = false;
	float timeInitialMaxDelta;

	void Awake() 
	{
		// Six recent timings form a ring buffer, and zero slots count as unfilled. The starting
		// maximum delta is kept so the reset branch can restore it.
		lastDiffs = new double[6];
		timeInitialMaxDelta = Time.maximumDeltaTime;
	}
	
	void OnDestroy() { if (listenerThread != null) { listenerThread.Abort(); } }

	void Update()
	{
		// millisDiff stays 0 until the thread's first sleep completes. The inner test trips when
		// the last sleep took under 750 ms or when the trimmed mean of recent sleeps exceeds 1040
		// ms (800 × 1.3).
		if (CheckIfActive() && millisDiff > 0)
		{
			// assuming the game runs with Time.timeScale at 1
			if (millisDiff < 750 || GetMeanMillisDiff() > (double)interval * 1.3f)
			{
				// for debugging purposes, we might chose not to "cheat/patch" those changes
				if (canChangeTimeScale)
				{
					wasChanged = true;

					// Example: a 400 ms sleep gives ratio 2, so TimeMultiplier becomes 2 and the
					// max delta is halved; a 1600 ms sleep gives 0.5 and doubles it. Returning
					// here skips the reset below.
					var ratio = (float)(interval / millisDiff);

					Time.maximumDeltaTime = (timeInitialMaxDelta * (1 / ratio));
					TimeManager.Instance.MasterSource.TimeMultiplier = ratio;
					TimeManager.Instance.MasterSource.maxDeltaTime = Time.maximumDeltaTime;
					return;
				}
			}
		}
		
		// Restores the saved values only after this component changed them and while the
		// multiplier is still not 1.
		if (wasChanged && TimeManager.Instance.MasterSource.TimeMultiplier != 1)
		{
			wasChanged = false;
			Time.maximumDeltaTime = timeInitialMaxDelta;
			TimeManager.Instance.MasterSource.TimeMultiplier = 1;
			TimeManager.Instance.MasterSource.maxDeltaTime = Time.maximumDeltaTime;
		}
	}

	/// <summary>
	/// Called every frame. Starts the thread on the first frame isActive is true and aborts it when
	/// isActive turns false.
	/// </summary>
	bool CheckIfActive()
	{
		if (!isActive)
		{
			if (listenerThread != null)
			{
				listenerThread.Abort();
			}

			listenerThread = null;
		}
		else if (listenerThread == null)
		{
			StartThread();
		}

		return isActive;
	}

	void StartThread()
	{
		listenerThread = new Thread(DateTimeInformerThread);
		listenerThread.Start();
	}

	void DateTimeInformerThread()
	{
		while (true)
		{
			prevTime = DateTime.Now;
			Thread.Sleep((int)interval);
			millisDiff = (DateTime.Now - prevTime).TotalMilliseconds;

			maxDiff = (millisDiff > maxDiff) ? millisDiff : maxDiff;
			minDiff = (minDiff > millisDiff || minDiff == 0) ? millisDiff : minDiff;

			lastDiffs[arrayIndex] = millisDiff;
			arrayIndex = (arrayIndex + 1) % lastDiffs.Length;
		}
	}

	/// <summary>
	/// Drops the first entry equal to the buffer's maximum, the first equal to its minimum, and any
	/// zero slots, then averages the rest. For example, 800, 810, 790, 805, 795, 800 gives 3200 / 4
	/// = 800. Falls back to millisDiff when nothing remains.
	/// </summary>
	private double GetMeanMillisDiff()
	{
		var min = 0d;
		var max = 0d;
		for (var i = 0; i < lastDiffs.Length; i++)
		{
			min = (min > lastDiffs[i] || min == 0) ? lastDiffs[i] : min;
			max = (max < lastDiffs[i]) ? lastDiffs[i] : max;
		}

		var c = 0;
		var total = 0d;
		for (var i = 0; i < lastDiffs.Length; i++)
		{
			var isMax = (max != -1) && lastDiffs[i] == max;
			var isMin = (min != -1) && lastDiffs[i] == min;

			max = isMax ? -1 : max;
			min = isMin ? -1 : min;

			if (!isMin && !isMax && lastDiffs[i] != 0)
			{
				total += lastDiffs[i];
				c++;
			}
		}

		return total == 0 ? millisDiff : total / c;
	}
}
