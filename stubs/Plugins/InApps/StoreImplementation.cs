// Stand-in for the in-app billing SDK (Mit_InApps): the platform store. Nothing is ever paid: products load
// from the list the game gives for tests, and every purchase the game starts fails as not paid.
using System;
using System.Collections.Generic;
using Mit_InApps.Utils;
using UnityEngine;

namespace Mit_InApps.Store
{
    public class StoreImplementation
    {
        public readonly List<InAppPurchase> Requests = new List<InAppPurchase>();

        public virtual void LoadProducts(List<string> consumableIds, List<string> nonConsumableIds, List<InAppProduct> available, Action<List<InAppProduct>> onLoaded, Action onError)
        {
            List<InAppProduct> loaded = new List<InAppProduct>();
            foreach (InAppProduct product in available)
            {
                if (consumableIds.Contains(product.productId) || nonConsumableIds.Contains(product.productId))
                {
                    loaded.Add(product);
                }
            }
            onLoaded(loaded);
        }

        public virtual void Purchase(InAppPurchase purchase, Action<InAppPurchase> onResult)
        {
            Requests.Add(purchase);
            Debug.Log("[Store] purchase " + purchase.fullProductId + ": not paid");
            purchase.result = InAppPurchase.Result.FAIL_NOT_PAID;
            onResult(purchase);
        }

        public virtual void RestorePurchases(Action<bool> onResult)
        {
            onResult(false);
        }
    }
}

namespace Mit_InApps.Store.Factories
{
    public class Mit_StoreImplementationFactory
    {
        public StoreImplementation CreateImplementation(GameObject owner)
        {
            return new StoreImplementation();
        }
    }
}
