/*
 * Fills a shop banner for an official kit. It sets localized description texts, resized by an
 * optional equalizer, and shows an "owned" ribbon when the player owns any item in the kit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIOfficialKitBanner : MonoBehaviour
{
    public Image ownedRibbonImg;
    public Text tfRibbonLabel;
    public Text[] descriptionTexts;
    public TextBestFitEqualizer textsEqualizer;

    private OfficialKitsManager.OfficialKitDescription internalData;

    /// <summary>
    /// The data is cast with as, so only an OfficialKitDescription works. The equalizer is reset
    /// before the texts change and evened out after.
    /// </summary>
    public void SetupBanner(object data)
    {
        if (textsEqualizer != null)
        {
            textsEqualizer.RequestReset();
        }
        internalData = data as OfficialKitsManager.OfficialKitDescription;

        var texts = internalData.localizedTextsIds;
        if(texts != null && texts.Length > 0)
        {
            for (int i = 0; i < descriptionTexts.Length; i++)
            {
                // Only labels with a matching non-null id are set. Example: 3 labels and 2 ids
                // leave the third label's text as it was.
                if(texts.Length > i && texts[i] != null)
                {
                    descriptionTexts[i].text = LocalizationManager.Instance.GetLocaleString(texts[i]);
                }
            }
        }

        if(textsEqualizer != null)
        {
            textsEqualizer.RequestEqualize();
        }

        // The kit counts as owned once any item found under its hash is owned; the search stops at
        // the first match.
        bool owned = false;
        List<CustomizationItemData> products = Manager<CharacterCustomizationManager>.Get().GetCustomizationItemsOfOfficialKit(internalData.hash);
        if(products != null)
        {
            for (int i = 0; i < products.Count; i++)
            {
                if(PlayerData.Instance.OwnProduct(products[i].id))
                {
                    owned = true;
                    break;
                }
            }
        }

        // The label and sprite are set only when owned; otherwise the ribbon is just hidden.
        if(owned)
        {
            tfRibbonLabel.text = LocalizationManager.Instance.GetLocaleString("shop_owned");
            ownedRibbonImg.gameObject.SetActive(owned);
            ownedRibbonImg.sprite = Manager<UIData>.Get().shopBannerRibbonSprite;
        } 
        else
        {
            ownedRibbonImg.gameObject.SetActive(false);
        }
    }
}
