// Stand-in for the in-app billing SDK (Mit_InApps): the manager the game's billing wrapper derives from.
// The store never takes payment: a purchase the game starts ends as not paid. Only a caller's own
// OnStorePurchaseResult / OnPurchaseValidated (a test) can report anything else.
using System.Collections.Generic;
using Mit_InApps.PurchaseFlow;
using Mit_InApps.Store;
using Mit_InApps.Utils;
using Mit_InApps.Validation;
using UnityEngine;

namespace Mit_InApps
{
    public abstract class InAppManager : MonoBehaviour
    {
        protected static InAppManager instance;

        StoreImplementation store;
        AbstractPurchaseFlow purchaseFlow;
        ValidatorImplementation validator;
        readonly Dictionary<string, InAppProduct> products = new Dictionary<string, InAppProduct>();
        bool loadProductsCallIsInProgress;

        protected virtual string ProductIdHeader
        {
            get { return string.Empty; }
        }

        protected bool LoadProductsCallIsInProgress
        {
            get { return loadProductsCallIsInProgress; }
        }

        public bool ProductsAreLoaded
        {
            get { return products.Count > 0; }
        }

        public StoreImplementation Store
        {
            get { return store; }
        }

        protected void Awake()
        {
            instance = this;
            store = SetupStore();
            purchaseFlow = SetupPurchaseFlow();
            validator = SetupValidator();
        }

        protected abstract StoreImplementation SetupStore();

        protected abstract AbstractPurchaseFlow SetupPurchaseFlow();

        protected abstract ValidatorImplementation SetupValidator();

        protected virtual List<InAppProduct> GetTestProducts()
        {
            return new List<InAppProduct>();
        }

        protected virtual void OnProductsLoaded()
        {
        }

        protected virtual void OnProductsLoadingError()
        {
        }

        protected virtual void OnPurchaseBegan(InAppPurchase purchase)
        {
        }

        protected virtual void OnPurchaseResult(InAppPurchase purchase)
        {
        }

        protected virtual void TrackPurchase(InAppPurchase purchase)
        {
        }

        protected virtual void OnNativeRestoreResult(bool success)
        {
        }

        protected InAppProduct CreateTestProduct(string productId, string priceString, string currencyCode, double numericPrice)
        {
            return new InAppProduct(productId, priceString, currencyCode, numericPrice);
        }

        public static string RemoveProductIdHeader(string fullProductId)
        {
            if (string.IsNullOrEmpty(fullProductId) || instance == null)
            {
                return fullProductId;
            }
            string header = instance.ProductIdHeader;
            if (!string.IsNullOrEmpty(header) && fullProductId.StartsWith(header))
            {
                return fullProductId.Substring(header.Length);
            }
            return fullProductId;
        }

        protected void LoadProducts(List<string> consumableIds, List<string> nonConsumableIds)
        {
            if (store == null)
            {
                OnProductsLoadingError();
                return;
            }
            loadProductsCallIsInProgress = true;
            store.LoadProducts(consumableIds ?? new List<string>(), nonConsumableIds ?? new List<string>(), GetTestProducts(), loaded =>
            {
                loadProductsCallIsInProgress = false;
                foreach (InAppProduct product in loaded)
                {
                    products[product.productId] = product;
                }
                OnProductsLoaded();
            }, () =>
            {
                loadProductsCallIsInProgress = false;
                OnProductsLoadingError();
            });
        }

        public string GetPriceString(string productId)
        {
            InAppProduct product;
            return products.TryGetValue(productId, out product) ? product.priceString : string.Empty;
        }

        public double GetLocalizedNumericPrice(string productId)
        {
            InAppProduct product;
            return products.TryGetValue(productId, out product) ? product.numericPrice : 0.0;
        }

        public string GetCurrencyCode(string productId)
        {
            InAppProduct product;
            return products.TryGetValue(productId, out product) ? product.currencyCode : string.Empty;
        }

        /// <summary>Starts a store purchase of a product (id without the header); ignored while another runs.</summary>
        public void PurchaseProduct(string productId)
        {
            if (purchaseFlow != null && purchaseFlow.PurchaseIsInProgress)
            {
                return;
            }
            InAppPurchase purchase = new InAppPurchase(ProductIdHeader + productId);
            if (purchaseFlow != null)
            {
                purchaseFlow.Begin(purchase);
            }
            OnPurchaseBegan(purchase);
            if (store == null)
            {
                purchase.result = InAppPurchase.Result.FAIL_GENERIC;
                OnStorePurchaseResult(purchase);
                return;
            }
            store.Purchase(purchase, OnStorePurchaseResult);
        }

        public void RestorePurchases()
        {
            if (store == null)
            {
                OnNativeRestoreResult(false);
                return;
            }
            store.RestorePurchases(OnNativeRestoreResult);
        }

        /// <summary>The store's answer to a purchase; a successful one goes on to validation.</summary>
        public void OnStorePurchaseResult(InAppPurchase purchase)
        {
            bool received = purchase.result == InAppPurchase.Result.SUCCESS_RECEIVED || purchase.result == InAppPurchase.Result.SUCCESS_ALREADY_RECEIVED;
            if (received && validator != null && !purchase.IsFakePurchase())
            {
                validator.Validate(purchase, OnPurchaseValidated);
                return;
            }
            if (received && purchase.IsFakePurchase())
            {
                purchase.validationIsSuccessful = true;
            }
            OnPurchaseValidated(purchase);
        }

        /// <summary>The end of a purchase: tracked, then handed to the game.</summary>
        public void OnPurchaseValidated(InAppPurchase purchase)
        {
            if (purchaseFlow != null)
            {
                purchaseFlow.End(purchase);
            }
            Debug.Log("[InApps] " + purchase);
            TrackPurchase(purchase);
            OnPurchaseResult(purchase);
        }
    }
}
