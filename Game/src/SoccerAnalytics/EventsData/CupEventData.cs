/*
 * Accumulates cup-event analytics across a cup: entry type and purchase id, the current match id
 * and running match counts. Two flags bracket posting: IsWaitingToBeStarted runs from entry until
 * OnStartEventPosted, and IsPlayingMatch from OnMatchMakingStart until OnCupEventMatchPosted. The
 * counts only grow until Clear resets everything.
 */
namespace SoccerAnalytics.EventsData
{
    public class CupEventData
    {
        public string eventName = string.Empty;
        public int attemptCount;
        public string entryType = string.Empty;
        public ulong purchaseEventId;
        public bool isFreeKicks;
        public string matchId = string.Empty;
        public int matchesPlayed;
        public int matchesWon;
        public bool lastMatchWon;

        /// <summary>
        /// A cup was entered and its start has not been posted yet.
        /// </summary>
        public bool IsWaitingToBeStarted { get; private set; }

        /// <summary>
        /// A cup match is under way: from match making until its result has been posted.
        /// </summary>
        public bool IsPlayingMatch { get; private set; }

        public void OnCupEventStart_Free()
        {
            entryType = "free";
            // A free entry drops any purchase id left from an earlier paid entry.
            purchaseEventId = 0;
            IsWaitingToBeStarted = true;
        }

        public void OnCupEventStart_VirtualPurchase(ulong eventId)
        {
            entryType = "virtual_purchase";
            purchaseEventId = eventId;
            IsWaitingToBeStarted = true;
        }

        public void SetCoreData(string nameId, int attempts)
        {
            eventName = nameId;
            attemptCount = attempts;
        }

        public void OnStartEventPosted()
        {
            IsWaitingToBeStarted = false;
        }

        public void OnMatchMakingStart(bool freeKicks)
        {
            // Outside special event mode, match making leaves every field and flag unchanged.
            if (!GameManager.isInSpecialEventMode)
            {
                return;
            }
            isFreeKicks = freeKicks;
            // The id stays empty until OnMatchMakingEnd or OnBotMatchStart sets it, so the
            // previous match's id is never reported for this one.
            matchId = string.Empty;
            IsPlayingMatch = true;
        }

        public void OnMatchMakingEnd(string id)
        {
            matchId = id;
        }

        public void OnBotMatchStart(string id)
        {
            matchId = id;
        }

        public void OnCupEventMatchFinished(bool won)
        {
            // A win followed by a loss gives matchesPlayed 2, matchesWon 1 and lastMatchWon false.
            matchesPlayed++;
            if (won)
            {
                matchesWon++;
            }
            lastMatchWon = won;
        }

        public void OnCupEventMatchPosted()
        {
            IsPlayingMatch = false;
        }

        public void Clear()
        {
            eventName = string.Empty;
            attemptCount = 0;
            entryType = string.Empty;
            purchaseEventId = 0;
            isFreeKicks = false;
            matchId = string.Empty;
            matchesPlayed = 0;
            matchesWon = 0;
            lastMatchWon = false;
            IsWaitingToBeStarted = false;
            IsPlayingMatch = false;
        }
    }
}
