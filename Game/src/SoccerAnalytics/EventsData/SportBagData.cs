/*
 * Keeps the category and a snapshot of the products of an opened sport bag, which
 * ParametersBuilder.SportBags turns into an items list.
 */
using System.Collections.Generic;

namespace SoccerAnalytics.EventsData
{
    public class SportBagData
    {
        public string placement = string.Empty;
        public string bagCategory = string.Empty;
        public List<BagsProduct> products = new List<BagsProduct>();

        public void OnOpened(string category, List<BagsProduct> bagList)
        {
            bagCategory = category;
            // Copies the list so later changes to the caller's list cannot alter it; a null list
            // gives an empty one.
            products = bagList != null ? new List<BagsProduct>(bagList) : new List<BagsProduct>();
        }

        public void Clear()
        {
            placement = string.Empty;
            bagCategory = string.Empty;
            products = new List<BagsProduct>();
        }
    }
}
