using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's state in a special (cup) event as the server last reported it. The server sends
/// its timers as seconds from the moment of the report; the remaining seconds are read against the
/// time elapsed since.
/// Timeline: coming soon, start, end (no new entries), UI end (matches under way may finish), end
/// of session.
/// </summary>
public class ActiveEventState
{
    public class Progress
    {
        public int currentStageId;
        public int lifesRemaining;

        public Progress(int currentStageId, int lifesRemaining)
        {
            this.currentStageId = currentStageId;
            this.lifesRemaining = lifesRemaining;
        }
    }

    public int thisEventId;
    public SpecialEventDescription thisEvent;
    public Progress currentProgress;
    public Progress previousProgress;

    public bool isPlaying;
    private bool wasPlaying;
    public bool freeTicketAvailable;
    public List<int> allowedTierIds = new List<int>();
    public int customFee;
    public int customPrize;
    public int maxStageId;
    public int attemptCount;
    public List<int> winningsCount = new List<int>();
    public int startLevel;
    public bool canRefillLife;

    public event EventHandler OnEventStateUpdated;
    public event EventHandler OnEventEnd;

    private float reportTime;
    private float reportedSecsToComingSoon;
    private float reportedSecsToStart;
    private float reportedSecsToEnd;
    private float reportedSecsToEndSession;
    private float reportedSecsToUIEnd;
    private float reportedSecsToLastContinue;
    private List<BagsProduct> lastCupReward;

    public ActiveEventState(int eventId, SpecialEventDescription description)
    {
        thisEventId = eventId;
        thisEvent = description;
    }

    public float secsToComingSoon { get { return Remaining(reportedSecsToComingSoon); } }
    public float secsToStart { get { return Remaining(reportedSecsToStart); } }
    public float secsToEnd { get { return Remaining(reportedSecsToEnd); } }
    public float secsToEndSession { get { return Remaining(reportedSecsToEndSession); } }
    public float secsToUIEnd { get { return Remaining(reportedSecsToUIEnd); } }
    public float secsToLastContinue { get { return Remaining(reportedSecsToLastContinue); } }

    private float Remaining(float reported)
    {
        return Mathf.Max(0f, reported - (Time.realtimeSinceStartup - reportTime));
    }

    /// <summary>
    /// Only the timers: the state of an event the player has not entered.
    /// </summary>
    public void SetTimers(long secsToComingSoon, long secsToStart, long secsToEnd, long secsToEndSession, long secsToUIEnd, long secsToLastContinue)
    {
        reportTime = Time.realtimeSinceStartup;
        reportedSecsToComingSoon = secsToComingSoon;
        reportedSecsToStart = secsToStart;
        reportedSecsToEnd = secsToEnd;
        reportedSecsToEndSession = secsToEndSession;
        reportedSecsToUIEnd = secsToUIEnd;
        reportedSecsToLastContinue = secsToLastContinue;
    }

    /// <summary>
    /// A new report from the server. The progress before it is kept as previousProgress, so that
    /// the screens can show the step from the last match; listeners of OnEventStateUpdated are told.
    /// </summary>
    public void UpdateState(bool isPlaying, int currentStageId, int lives, long secsToComingSoon, long secsToStart, long secsToEnd, long secsToEndSession, long secsToUIEnd, long secsToLastContinue, bool freeTicketAvailable, List<int> allowedTierIds, int customFee, int customPrize, int maxStageId, int previousStageId, int attemptCount, List<int> winningsCount, int startLevel, bool canRefillLife)
    {
        SetTimers(secsToComingSoon, secsToStart, secsToEnd, secsToEndSession, secsToUIEnd, secsToLastContinue);
        wasPlaying = this.isPlaying;
        this.isPlaying = isPlaying;
        previousProgress = new Progress(previousStageId, currentProgress != null ? currentProgress.lifesRemaining : lives);
        currentProgress = new Progress(currentStageId, lives);
        this.freeTicketAvailable = freeTicketAvailable;
        this.allowedTierIds = allowedTierIds != null ? new List<int>(allowedTierIds) : new List<int>();
        this.customFee = customFee;
        this.customPrize = customPrize;
        this.maxStageId = maxStageId;
        this.attemptCount = attemptCount;
        this.winningsCount = winningsCount != null ? new List<int>(winningsCount) : new List<int>();
        this.startLevel = startLevel;
        this.canRefillLife = canRefillLife;
        FireOnEventStateUpdated();
    }

    public void FireOnEventStateUpdated()
    {
        EventHandler handler = OnEventStateUpdated;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    public void FireOnEventEnd()
    {
        EventHandler handler = OnEventEnd;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    #region States

    public bool IsEndless
    {
        get { return thisEvent != null && thisEvent.isEndless; }
    }

    public bool IsPlaying()
    {
        return isPlaying;
    }

    /// <summary>
    /// Whether the player was in the event's matches before the last report.
    /// </summary>
    public bool WasPlayingBefore()
    {
        return wasPlaying;
    }

    public bool CanRefillLife
    {
        get { return canRefillLife; }
    }

    public bool IsInComingSoonState()
    {
        return secsToComingSoon <= 0f && secsToStart > 0f;
    }

    /// <summary>
    /// Started and its session not over; with checkUIEnd, also not past the UI end.
    /// </summary>
    public bool IsInOngoingState(bool checkUIEnd = true)
    {
        return secsToStart <= 0f && secsToEndSession > 0f && (!checkUIEnd || secsToUIEnd > 0f);
    }

    /// <summary>
    /// Closed to new entries, while the matches under way may still finish.
    /// </summary>
    public bool IsInLastChanceState()
    {
        return secsToStart <= 0f && secsToEnd <= 0f && secsToUIEnd > 0f;
    }

    public bool IsInUIEndedState()
    {
        return secsToStart <= 0f && secsToUIEnd <= 0f;
    }

    /// <summary>
    /// Worth a notification: described and its session not over.
    /// </summary>
    public bool IsNotificable()
    {
        return thisEvent != null && secsToEndSession > 0f;
    }

    /// <summary>
    /// The player has reached the last stage.
    /// </summary>
    public bool IsCompleted()
    {
        if (currentProgress == null || thisEvent == null || thisEvent.stages == null || thisEvent.stages.Count == 0)
        {
            return false;
        }
        SpecialEventStageDescription lastStage = thisEvent.stages[0];
        for (int i = 1; i < thisEvent.stages.Count; i++)
        {
            if (thisEvent.stages[i].stagePosition > lastStage.stagePosition)
            {
                lastStage = thisEvent.stages[i];
            }
        }
        return currentProgress.currentStageId == lastStage.stageId;
    }

    #endregion

    #region Stages and rewards

    private SpecialEventStageDescription GetStageAtPosition(int stagePosition)
    {
        if (thisEvent == null || thisEvent.stages == null)
        {
            return null;
        }
        for (int i = 0; i < thisEvent.stages.Count; i++)
        {
            if (thisEvent.stages[i].stagePosition == stagePosition)
            {
                return thisEvent.stages[i];
            }
        }
        return null;
    }

    public bool StageHasAnyPrize(int stagePosition, bool fromPreviousProgress = false)
    {
        SpecialEventStageDescription stage = GetStageAtPosition(stagePosition);
        return stage != null && (stage.cup != SpecialEventCup.None || !string.IsNullOrEmpty(stage.rewardId));
    }

    public bool ShouldReceiveCup(int stagePosition, bool fromPreviousProgress = false)
    {
        SpecialEventStageDescription stage = GetStageAtPosition(stagePosition);
        return stage != null && stage.cup != SpecialEventCup.None;
    }

    /// <summary>
    /// The rewards of a stage: the prize row of its reward id that matches the level the player
    /// entered at and the attempt (the previous attempt when asked for the match just ended).
    /// </summary>
    public List<SpecialEventReward> GetRewards(int stagePosition, bool fromPreviousProgress = false)
    {
        List<SpecialEventReward> rewards = new List<SpecialEventReward>();
        SpecialEventStageDescription stage = GetStageAtPosition(stagePosition);
        if (stage == null || string.IsNullOrEmpty(stage.rewardId) || ConfigurationManager.Instance == null)
        {
            return rewards;
        }
        int attempt = attemptCount;
        List<SpecialEventLoopPrizeConfigurationInformations> prizes = ConfigurationManager.Instance.GetAllPossibleSpecialEventLoopPrizes(stage.rewardId);
        for (int i = 0; i < prizes.Count; i++)
        {
            SpecialEventLoopPrizeConfigurationInformations prize = prizes[i];
            if (startLevel < prize.fromLevel || startLevel > prize.toLevel || attempt < prize.fromAttempt || attempt > prize.toAttempt)
            {
                continue;
            }
            if (prize.coins > 0)
            {
                rewards.Add(new SpecialEventReward { type = SpecialEventReward.Type.Currency, quantity = prize.coins, infoTextId = prize.infoPopupTextId });
            }
            if (prize.extraItemId > 0)
            {
                rewards.Add(new SpecialEventReward { type = SpecialEventReward.Type.ExtraItem, quantity = prize.extraItemQuantity, infoTextId = prize.infoPopupTextId });
            }
            break;
        }
        return rewards;
    }

    public void SetLastCupReward(List<BagsProduct> reward)
    {
        lastCupReward = reward;
    }

    /// <summary>
    /// The products the last cup stage gave; null when none was given in this state.
    /// </summary>
    public List<BagsProduct> GetLastCupReward()
    {
        return lastCupReward;
    }

    #endregion
}
