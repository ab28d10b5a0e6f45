/*
 * Drives the purchase feedback UI. Each Show method first records its Feedback in LastFeedback and
 * only then looks for UIRoot, so the state is kept even when no UI root exists and nothing is
 * drawn. Text looks up texts by localization tag, and the plain Success path also reads the bought
 * amount from configuration. HideUiFeedback removes the waiting panel without changing
 * LastFeedback.
 */
using UnityEngine;

namespace SoccerInApps_Utils
{
    /// <summary>
    /// The shop's feedback around store purchases: the waiting panel while the store works, then a
    /// message or the acquisition popup for the result.
    /// </summary>
    public class SoccerInAppsUiHelper
    {
        public enum Feedback
        {
            None,
            Processing,
            ProcessingRestore,
            NativeRestoreSuccess,
            Success,
            CustomSuccess,
            Aborted,
            Failed,
            TimeOut,
            ServerError
        }

        /// <summary>
        /// Starts as None and keeps the last feedback shown; hiding the waiting panel does not
        /// reset it.
        /// </summary>
        public Feedback LastFeedback { get; private set; }

        public void RefreshShop()
        {
            // Refreshes only a shop page that exists and is active in the hierarchy; otherwise the
            // call does nothing.
            UIShopScrollerPage shopPage = Object.FindObjectOfType<UIShopScrollerPage>();
            if (shopPage != null && shopPage.gameObject.activeInHierarchy)
            {
                shopPage.RefreshItems();
            }
        }

        public void ShowFeedback_Processing()
        {
            ShowWaiting(Feedback.Processing, "shop_purchase_processing");
        }

        public void ShowFeedback_ProcessingRestore()
        {
            ShowWaiting(Feedback.ProcessingRestore, "shop_restore_processing");
        }

        public void HideUiFeedback()
        {
            if (UIRoot.Instance != null)
            {
                UIRoot.Instance.RemoveWaitingPanel();
            }
        }

        public void ShowUiFeedback_NativeRestoreSuccess()
        {
            ShowMessage(Feedback.NativeRestoreSuccess, "shop_restore_success_title", "shop_restore_success_descr");
        }

        public void ShowUiFeedback_Success(string productId, bool isCash, int shopIndex)
        {
            // Set before the UIRoot check so the outcome is recorded even when nothing can be
            // shown.
            LastFeedback = Feedback.Success;
            if (UIRoot.Instance == null)
            {
                return;
            }
            // Falls back to 0 when there is no configuration manager or no product for the id, and
            // the feedback is still shown with that amount.
            int amount = 0;
            ProductData product = ConfigurationManager.Instance != null ? ConfigurationManager.Instance.GetProductInfo(productId) : null;
            if (product != null)
            {
                amount = product.amount;
            }
            UIRoot.Instance.ShowAcquisitionFeedback(Text("shop_purchase_success_title"), Text("shop_purchase_success_descr"), amount, isCash, shopIndex);
        }

        public void ShowCustomUiFeedback_Success(string productId, Mit_InApps.Utils.InAppPurchase purchase)
        {
            LastFeedback = Feedback.CustomSuccess;
            if (UIRoot.Instance == null)
            {
                return;
            }
            // Uses the shorter ShowAcquisitionFeedback overload with only a title and description,
            // so no amount or shop index is passed.
            UIRoot.Instance.ShowAcquisitionFeedback(Text("shop_purchase_success_title"), Text("shop_purchase_success_descr"));
        }

        public void ShowUiFeedback_Aborted()
        {
            ShowMessage(Feedback.Aborted, "shop_purchase_aborted_title", "shop_purchase_aborted_descr");
        }

        public void ShowUiFeedback_Failed()
        {
            ShowMessage(Feedback.Failed, "shop_purchase_failed_title", "shop_purchase_failed_descr");
        }

        public void ShowUiFeedback_TimeOut()
        {
            ShowMessage(Feedback.TimeOut, "shop_purchase_timeout_title", "shop_purchase_timeout_descr");
        }

        public void ShowUiFeedback_ServerError()
        {
            ShowMessage(Feedback.ServerError, "shop_purchase_server_error_title", "shop_purchase_server_error_descr");
        }

        private void ShowWaiting(Feedback feedback, string textTag)
        {
            LastFeedback = feedback;
            if (UIRoot.Instance != null)
            {
                UIRoot.Instance.ShowWaitingPanel(Text(textTag));
            }
        }

        private void ShowMessage(Feedback feedback, string titleTag, string descriptionTag)
        {
            LastFeedback = feedback;
            if (UIRoot.Instance != null)
            {
                UIRoot.Instance.ShowFeedbackMessage(Text(titleTag), Text(descriptionTag));
            }
        }

        private static string Text(string tag)
        {
            // Without a localization manager the tag itself is returned, so
            // "shop_purchase_failed_title", for example, would be shown as is.
            return LocalizationManager.Instance != null ? LocalizationManager.Instance.GetLocaleString(tag) : tag;
        }
    }
}
