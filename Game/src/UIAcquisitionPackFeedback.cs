/*
 * Shows the purchase-result popup: OnShow sorts the granted products into customization equipment
 * and counter-style prizes, fills pooled item views for each group, starts the entry animation and
 * plays a win sound. Update keeps the panel height and child positions in step with the two
 * groups' current heights, and once the popup is exiting it watches the animator to know when to
 * remove itself. The continue button and the back button both go through Signal_OnContinueRelease.
 * It refreshes the interface, starts the exit and runs the continue callback at most once per
 * OnShow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using soccer;

public class UIAcquisitionPackFeedback : MonoBehaviour
{
	public Text tfTitle;
	public Text tfDescr;
	public RectTransform equipmentRectTransform;
	public GridLayoutGroup multipleEquipmentGrid;
	public UIPrizeItem mainProductItem;
	public Text tfContinue;
	public RectTransform prizeItemsRootRectTransform;
	public RectTransform mainRectTransform;
	public GameObject infoPrizeItemPrefab;
	public GameObject infoEquipItemPrefab;
	public Animator anim;
	
	/// <summary>
	/// Set by ClosePopupInternal and cleared by OnShow, so repeated continue presses while the exit
	/// animation plays are ignored.
	/// </summary>
	bool exiting = false;
	/// <summary>
	/// Continue callback for the current showing; it is cleared before being invoked so it cannot
	/// fire twice.
	/// </summary>
	System.Action action;
	List<UIPrizeItem> prizeItemList;
    List<UIPrizeItem> equipItemList;
    bool showMainProduct;
	/// <summary>
	/// -1 never matches a real rect height, so it forces the next Update to recompute the layout.
	/// </summary>
	float prizeItemsRootHeight = -1;
	float equipItemsRootHeight = -1;
    System.Action extracallback;

    /// <summary>
    /// Full-path hash of the "PopupStart" state on the base layer, compared against the animator's
    /// current state in Update while exiting.
    /// </summary>
    static int pageExitId = Animator.StringToHash("Base Layer." + "PopupStart");

    public void SetExtraCallback(System.Action callback)
    {
        extracallback = callback;
    }

	/// <summary>
	/// The item lists persist between calls and act as pools: views are only instantiated when a
	/// pool is too small, and surplus views are hidden rather than destroyed.
	/// </summary>
	public void OnShow(string purchaseId, List<user_info_update> products, System.Action continueCallback = null)
	{
		if (prizeItemList == null)
		{
			prizeItemList = new List<UIPrizeItem>();
		}

		if (equipItemList == null)
		{
			equipItemList = new List<UIPrizeItem>();
		}

		this.action = continueCallback;

		this.tfTitle.text = LocalizationManager.Instance.GetLocaleString("promo_acquisition_title");
		this.tfDescr.text = LocalizationManager.Instance.GetLocaleString("purchase_completed_descr");
		this.tfContinue.text = LocalizationManager.Instance.GetLocaleString("menu_collect");

		List<CustomizationItemData> equipments = new List<CustomizationItemData>();
		List<user_info_update> counters = new List<user_info_update>();
		// Material balls, POM items and promotions are dropped, along with special event tickets
		// while no event is active and material entries whose delta is zero or negative;
		// everything else becomes equipment or a counter.
		foreach (user_info_update u in products)
		{
			if (u.type == user_info_update.type_enum.material && PlayerData.ProductIsBall(u.product_id))
			{
				continue;
			}

			if (u.type == user_info_update.type_enum.material && PlayerData.ProductIsSpecialEventTicket(u.product_id) && !Manager<SpecialEventsManager>.Get().HasActiveEvent())
			{
				continue;
			}

            if (u.type == user_info_update.type_enum.material && PlayerData.ProductIsPomItem(u.product_id))
            {
                continue;
            }
            if (u.type == user_info_update.type_enum.material && PlayerData.ProductIsPromotion(u.product_id))
			{
				continue;
			}

			if (u.type == user_info_update.type_enum.material && u.delta_amount <= 0)
			{
				continue;
			}

			bool isCharacterCustomization = u.type == user_info_update.type_enum.material;
			// A customization product whose data lookup returns null falls through and is shown as
			// a plain counter instead.
			if (isCharacterCustomization && PlayerData.ProductIsCustomizationItem(u.product_id))
			{
				CustomizationItemData item = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(u.product_id);
				if (item != null)
				{
					equipments.Add(item);
					continue;
				}
			}

			counters.Add(u);
		}

		showMainProduct = equipments.Count > 0;
		equipmentRectTransform.gameObject.SetActive(showMainProduct);
		if (showMainProduct)
		{
			mainProductItem.gameObject.SetActive(false);
            multipleEquipmentGrid.gameObject.SetActive(true);
            // With five or more pieces of equipment the grid is limited to three per constraint
            // line; with four or fewer the constraint count is not touched here.
            if (equipments.Count > 4)
            {
                multipleEquipmentGrid.constraintCount = 3;
            }
            int neededitems = equipments.Count;
            if (equipItemList.Count < neededitems)
            {
                for (int i = equipItemList.Count; i < neededitems; ++i)
                {
                    GameObject go = (GameObject)Object.Instantiate(infoEquipItemPrefab);
                    go.name = "prizeEquip_" + i;
                    go.transform.SetParent(multipleEquipmentGrid.transform, false);
                    equipItemList.Add(go.GetComponent<UIPrizeItem>());
                }
            }

            for (int i = 0; i < equipItemList.Count; ++i)
            {
                if (i < neededitems)
                {
                    equipItemList[i].gameObject.SetActive(true);
                    UIPrizeItem equipitem = equipItemList[i];
                    // Equipment is always shown with an amount of "1" and the grey background,
                    // unlike counters.
                    equipitem.FillProduct(equipments[i].id.ToString(), "1");
                    equipitem.bgGrey.gameObject.SetActive(true);
                }
                else
                {
                    equipItemList[i].gameObject.SetActive(false);
                }
            }
        }
		
		int needed = counters.Count;
        // The root is hidden when there are no counters, and Update then treats its height as
        // zero.
        prizeItemsRootRectTransform.gameObject.SetActive(needed > 0);
		if (prizeItemList.Count < needed)
		{
			for (int i = prizeItemList.Count; i < needed; ++i)
			{
				GameObject go = (GameObject)Object.Instantiate(infoPrizeItemPrefab);
				go.name = "prizeItem_" + i;
				go.transform.SetParent(prizeItemsRootRectTransform, false);
				prizeItemList.Add(go.GetComponent<UIPrizeItem>());
			}
		}
		
		int max = prizeItemList.Count;
		for (int i = 0; i < max; ++i)
		{
			if (i < needed)
			{
				prizeItemList[i].gameObject.SetActive(true);
				UIPrizeItem prizeitem = prizeItemList[i];
                prizeitem.FillProduct(counters[i]);
				prizeitem.bgGrey.gameObject.SetActive(false);
			}
			else
			{
				prizeItemList[i].gameObject.SetActive(false);
			}
		}

		// Forces Update to relayout after the new contents have been filled.
		prizeItemsRootHeight = -1;
		equipItemsRootHeight = -1;

		GameAudioManager.Instance.PlaySound("menu_roulette_win", false);

        if(UIRoot.Instance.ShopScrollerPage.gameObject.activeInHierarchy)
        {
            UIRoot.Instance.ShopScrollerPage.shopScroller.ResetScroll();
        }

		anim.Play("PopupStart");
		anim.SetBool("entering", true);
		exiting = false;
	}
	
	public void OnHide()
	{
		for (int i = 0; i < equipItemList.Count; ++i)
		{
			equipItemList[i].Free();
		}

		for (int i = 0; i < prizeItemList.Count; ++i)
		{
			prizeItemList[i].Free();
		}
	}
	
	protected void OnBackButtonAction()
	{
		Signal_OnContinueRelease();
	}

	void OnForcedRemove()
	{
	}
	
	public void Signal_OnContinueRelease()
	{
		if (exiting) return;
		
		// Interface refresh and the promo-purchase messages go out before the popup closes, so the
		// pages behind it show the new balances.
		UIManager.Instance.BroadcastMessage("UpdateInterface", SendMessageOptions.DontRequireReceiver);
		
		if (UIManager.Instance.FrontPopup != null)
		{
			UIManager.Instance.FrontPopup.gameObject.SendMessage("UpdateOnPromoPurchase", SendMessageOptions.DontRequireReceiver);
		}
		
		UIManager.Instance.ActivePage.gameObject.SendMessage("UpdateOnPromoPurchase", SendMessageOptions.DontRequireReceiver);
		
		GameAudioManager.Instance.PlaySound("menu_button_collect", false);

		ClosePopupInternal();
		
		System.Action callback = action;
		
		action = null;
		if (callback != null)
			callback();
	}

	/// <summary>
	/// Only flips the animator flag; the actual removal happens later in Update once the animator
	/// reaches the tracked state.
	/// </summary>
	void ClosePopupInternal()
	{
		if (exiting)
			return;

		exiting = true;

		anim.SetBool("entering", false);
	}

	void Awake()
	{
	}

	void Update()
	{
		// Inactive or absent sections count as zero height. Example: prt 200 and eqr 100 put the
		// prize root at y -60, make the main panel 550 tall and put the equipment block at y -180.
		var prt = prizeItemsRootRectTransform.rect.height;
        float eqr = equipmentRectTransform.rect.height;
        if (!prizeItemsRootRectTransform.gameObject.activeSelf)
        {
            prt = 0;
        }
        if (!showMainProduct)
        {
            eqr = 0;
        }
		// The layout is only rewritten when either height changed since the last applied layout.
		if (prizeItemsRootHeight != prt || equipItemsRootHeight != eqr)
		{
            prizeItemsRootRectTransform.anchoredPosition = new Vector2(
                0,
                -10f - eqr / 2);
            mainRectTransform.sizeDelta = new Vector2(mainRectTransform.sizeDelta.x, prt + 250 + eqr);
            equipmentRectTransform.anchoredPosition = new Vector2(
                0,
                -130 - eqr / 2);

            prizeItemsRootHeight = prt;
            equipItemsRootHeight = eqr;
		}

		if (exiting)
		{
			// The extra callback is cleared after it runs, so it fires once even though this check
			// repeats every frame until removal.
			if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
			{
                if(extracallback != null)
                {
                    extracallback();
                    extracallback = null;
                }
                UIRoot.Instance.RemoveAcquisitionPackFeedback();
			}
		}
	}

}
