// Stand-in for the in-app billing SDK (Mit_InApps): a purchase as the store and the validator report it.
using System.Collections.Generic;

namespace Mit_InApps.Utils
{
    public class InAppPurchase
    {
        public enum Result
        {
            NONE,
            SUCCESS_RECEIVED,
            SUCCESS_ALREADY_RECEIVED,
            ABORT_USER,
            ABORT_FAIL_TIMEOUT,
            FAIL_GENERIC,
            FAIL_NOT_PAID
        }

        public string fullProductId;
        public Result result = Result.NONE;
        public bool validationIsSuccessful;
        public string payload = string.Empty;
        public ExtraParameters extraParameters = new ExtraParameters();

        readonly bool isFakePurchase;
        readonly bool isNativeRestore;

        public InAppPurchase(string fullProductId) : this(fullProductId, false, false)
        {
        }

        public InAppPurchase(string fullProductId, bool isFakePurchase, bool isNativeRestore)
        {
            this.fullProductId = fullProductId;
            this.isFakePurchase = isFakePurchase;
            this.isNativeRestore = isNativeRestore;
        }

        public bool IsNativeRestore
        {
            get { return isNativeRestore; }
        }

        public bool IsFakePurchase()
        {
            return isFakePurchase;
        }

        public override string ToString()
        {
            return "InAppPurchase(" + fullProductId + ", " + result + ", validated " + validationIsSuccessful + ")";
        }
    }

    /// <summary>Named values the game and the validator attach to a purchase.</summary>
    public class ExtraParameters
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void AddParameter(string key, object value)
        {
            parameters[key] = value;
        }

        public object TryGetParamterValue(string key, object defaultValue)
        {
            object value;
            return parameters.TryGetValue(key, out value) ? value : defaultValue;
        }

        public bool ContainsParameter(string key)
        {
            return parameters.ContainsKey(key);
        }
    }
}
