// Stand-in for the in-app billing SDK (Mit_InApps): the purchase flow, one purchase at a time.
using Mit_InApps.Utils;
using UnityEngine;

namespace Mit_InApps.PurchaseFlow
{
    public abstract class AbstractPurchaseFlow : MonoBehaviour
    {
        InAppPurchase current;

        public bool PurchaseIsInProgress
        {
            get { return current != null; }
        }

        public InAppPurchase CurrentPurchase
        {
            get { return current; }
        }

        public virtual void Begin(InAppPurchase purchase)
        {
            current = purchase;
        }

        public virtual void End(InAppPurchase purchase)
        {
            if (current == purchase)
            {
                current = null;
            }
        }
    }
}

namespace Mit_InApps.PurchaseFlow.Implementations
{
    public class MultiplayerFlow : AbstractPurchaseFlow
    {
    }
}
