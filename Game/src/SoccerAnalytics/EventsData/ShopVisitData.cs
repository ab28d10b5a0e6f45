/*
 * Records one shop visit for ParametersBuilder.ShopVisit: where the shop was opened from, which
 * section, how long the visit lasted, and the event ids of purchases made during it.
 */
using System.Collections.Generic;

namespace SoccerAnalytics.EventsData
{
    public class ShopVisitData
    {
        public string placement = string.Empty;
        public string shopSection = string.Empty;
        public float enterTime;
        public float duration;
        /// <summary>
        /// Clear empties these lists in place and never replaces them, which is why ShopVisit sends
        /// copies of them.
        /// </summary>
        public List<ulong> inAppPurchaseEventIds = new List<ulong>();
        public List<ulong> virtualPurchaseEventIds = new List<ulong>();

        public void OnShopEnter(string lastPage, string section)
        {
            placement = lastPage;
            shopSection = section;
            enterTime = UnityEngine.Time.realtimeSinceStartup;
        }

        public void OnInAppPurchaseEventId(ulong eventId)
        {
            inAppPurchaseEventIds.Add(eventId);
        }

        public void OnVirtualPurchaseEventId(ulong eventId)
        {
            virtualPurchaseEventIds.Add(eventId);
        }

        public void OnShopExit()
        {
            // Elapsed real seconds since OnShopEnter; entering at 3.0 and leaving at 10.5 gives
            // 7.5.
            duration = UnityEngine.Time.realtimeSinceStartup - enterTime;
        }

        public void Clear()
        {
            placement = string.Empty;
            shopSection = string.Empty;
            enterTime = 0f;
            duration = 0f;
            inAppPurchaseEventIds.Clear();
            virtualPurchaseEventIds.Clear();
        }
    }
}
