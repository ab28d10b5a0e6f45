/*
 * Collects gifting analytics: inbox counts read from GiftingManager, the last Play With Friends
 * section and running totals of gifts and requests sent or accepted. The On* methods only add to
 * the totals, so they grow until Clear resets them, and the HasAction flags are derived from them.
 * UpdateInboxCounters recounts the inbox from scratch on every call.
 */
using System.Collections.Generic;

namespace SoccerAnalytics.EventsData
{
    public class GiftingData
    {
        /// <summary>
        /// Inbox snapshot, overwritten by each UpdateInboxCounters call.
        /// </summary>
        public int inboxGifts;
        public int inboxFreeGifts;
        public int inboxRequests;
        public string section = string.Empty;

        /// <summary>
        /// Running totals since the last Clear.
        /// </summary>
        public int giftsSent;
        public int suggestedFriendsSent;
        public int suggestedInvitableFriendsSent;
        public int freeGiftsAccepted;
        public int freeGiftsAmount;
        public int giftsAccepted;
        public int giftsAmount;
        public int requestsSent;
        public int requestsAccepted;

        public bool HasAction_Sending
        {
            get { return giftsSent > 0; }
        }

        public bool HasAction_AcceptingFree
        {
            get { return freeGiftsAccepted > 0; }
        }

        public bool HasAction_AcceptingFromFriends
        {
            get { return giftsAccepted > 0; }
        }

        public bool HasAction_Requesting
        {
            get { return requestsSent > 0; }
        }

        public bool HasAction_AcceptingRequests
        {
            get { return requestsAccepted > 0; }
        }

        /// <summary>
        /// True when none of the five counts is positive; amounts and suggested-friend counts do
        /// not affect it.
        /// </summary>
        public bool HasNoAction
        {
            get
            {
                return !HasAction_Sending && !HasAction_AcceptingFree && !HasAction_AcceptingFromFriends
                    && !HasAction_Requesting && !HasAction_AcceptingRequests;
            }
        }

        /// <summary>
        /// Counts the gifts (free ones apart) and requests waiting in the inbox now.
        /// </summary>
        public void UpdateInboxCounters()
        {
            // Zeroed first, so without a GiftingManager all three read 0 rather than stale values.
            inboxGifts = 0;
            inboxFreeGifts = 0;
            inboxRequests = 0;
            if (GiftingManager.Instance == null)
            {
                return;
            }
            Dictionary<string, GiftToken> gifts = GiftingManager.Instance.GetGifts();
            if (gifts != null)
            {
                foreach (GiftToken gift in gifts.Values)
                {
                    // Gifts marked isFake are counted as free gifts; all others count as regular
                    // gifts.
                    if (gift.isFake)
                    {
                        inboxFreeGifts++;
                    }
                    else
                    {
                        inboxGifts++;
                    }
                }
            }
            Dictionary<string, GiftToken> requests = GiftingManager.Instance.GetGiftRequests();
            if (requests != null)
            {
                // Every request entry counts once.
                inboxRequests = requests.Count;
            }
        }

        public void SetLastPlayWithFriendsSection(UIPlayWithFriendsPage.Sections lastSection)
        {
            // Stores the enum member's name.
            section = lastSection.ToString();
        }

        public void OnAcceptingFreeGift(int amount)
        {
            freeGiftsAccepted++;
            // Accepting free gifts of 5 and 10 gives freeGiftsAccepted 2 and freeGiftsAmount 15.
            freeGiftsAmount += amount;
        }

        public void OnAcceptingGift(int amount)
        {
            giftsAccepted++;
            giftsAmount += amount;
        }

        public void OnGiftRequest(int numFriends)
        {
            // Adds the number of friends asked, not one per call.
            requestsSent += numFriends;
        }

        public void OnGiftRequestAccepted(int numFriends)
        {
            requestsAccepted += numFriends;
        }

        public void OnGiftSent(int numFriends, int numSuggestedFriends, int numSuggestedInvitableFriends)
        {
            giftsSent += numFriends;
            suggestedFriendsSent += numSuggestedFriends;
            suggestedInvitableFriendsSent += numSuggestedInvitableFriends;
        }

        /// <summary>
        /// Sending with accept-all both sends gifts and accepts requests: (3, 2, 1, 0) adds 3 to
        /// giftsSent, 2 to requestsAccepted and 1 to suggestedFriendsSent.
        /// </summary>
        public void OnGiftSendingDone_AcceptAll(int numFriends, int numAcceptedRequests, int numSuggestedFriends, int numSuggestedInvitableFriends)
        {
            OnGiftSent(numFriends, numSuggestedFriends, numSuggestedInvitableFriends);
            requestsAccepted += numAcceptedRequests;
        }

        public void Clear()
        {
            inboxGifts = 0;
            inboxFreeGifts = 0;
            inboxRequests = 0;
            section = string.Empty;
            giftsSent = 0;
            suggestedFriendsSent = 0;
            suggestedInvitableFriendsSent = 0;
            freeGiftsAccepted = 0;
            freeGiftsAmount = 0;
            giftsAccepted = 0;
            giftsAmount = 0;
            requestsSent = 0;
            requestsAccepted = 0;
        }
    }
}
