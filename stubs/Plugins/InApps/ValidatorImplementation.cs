// Stand-in for the in-app billing SDK (Mit_InApps): receipt validation. No receipt server answers here, so
// a purchase is never validated by it.
using System;
using Mit_InApps.Utils;
using UnityEngine;

namespace Mit_InApps.Validation
{
    public class ValidatorImplementation
    {
        public virtual void Validate(InAppPurchase purchase, Action<InAppPurchase> onValidated)
        {
            purchase.validationIsSuccessful = false;
            onValidated(purchase);
        }
    }
}

namespace Mit_InApps.Store.Factories
{
    public class SoccerInAppsValidatiorFactory
    {
        public Validation.ValidatorImplementation CreateValidator(GameObject owner)
        {
            return new Validation.ValidatorImplementation();
        }
    }
}
