/*
 * Shows the current deal's cards from DealsManager as a single row of up to three ball items, with
 * a countdown. OnCreate picks a full or compact title depending on whether an active promo still
 * has badge time, sizes the section and subscribes to the deals and downloads managers. Phased
 * OnInstantiate calls then create and place the items, and phased OnShow calls reveal them. Update
 * runs the countdown and fades the cards near the deal's end. The listener callbacks refresh the
 * cards or icons, and OnDestroy unsubscribes and destroys every item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShopDealSection : UIScrollableArea, DealsManager.IListener, AssetBundleDownloadsManager.IListener
{
	private ShopSectionData myData;

	private RectTransform myRectTransform;
	[SerializeField]
	private RectTransform titleTransform;
	[SerializeField]
	private RectTransform reducedTitleTransform;
	[SerializeField]
	private RectTransform footerTransform;
	[SerializeField]
	private RectTransform childContainer;
	[SerializeField]
	private Text tfSectionName;

	public GameObject DealsImageGO;
	public Text tfReducedTitle;

	public Text tfReducedSubtitle;

	public Text tfSubtitle;

	public Text tfTimer;

	public UIShopBallItem shopBallItemPrefab;

	/// <summary>
	/// Fixed slot count: OnInstantiate stops after this many items, and OnCreate sizes the section
	/// for (3 + 3 - 1) / 3 = 1 row.
	/// </summary>
	public static readonly int DEALS_TO_SHOW = 3;

	private Vector2 spacing = new Vector2(10f, 10f);

	private int maxCols = 3;

	private Vector2 elementSize;

	private List<UIShopBallItem> allShopBallItems;

	/// <summary>
	/// True when an active promo still has badge time left. In that case the compact title is used,
	/// DealsImageGO is never toggled, and the countdown is appended to tfReducedSubtitle instead of
	/// going into tfTimer.
	/// </summary>
	private bool isReduced;

	/// <summary>
	/// Set by OnShow phase 0 and cleared by OnHide; Update only touches the timer and fade while it
	/// is true.
	/// </summary>
	private bool shown;

	/// <summary>
	/// Optional CanvasGroup on the card container, used to fade and lock the cards as a deal ends;
	/// every use checks it for null.
	/// </summary>
	private CanvasGroup childCanvasGroup;

	public override void OnCreate(object data, UIRoyaleScroller royaleScrollerReference)
	{
		myData = (ShopSectionData)data;
		if (myData == null)
		{
			Debug.LogError("Initialized with wrong data type!");
			return;
		}
		shown = false;
		// Computed only here, so a promo that starts or ends later does not switch the layout
		// until OnCreate runs again.
		isReduced = SoccerPom.Instance.ExistsActivePromo && SoccerPromotions.Instance.GetBadgeRemainingTimeForPromo(SoccerPom.Instance.GetActivePromoId()) > 0f;
		if (!isReduced)
		{
			titleTransform.gameObject.SetActive(true);
			reducedTitleTransform.gameObject.SetActive(false);
			// Push the card container down by the visible title's height so the cards start just
			// below it.
			childContainer.anchoredPosition = new Vector2(childContainer.anchoredPosition.x, 0f - titleTransform.rect.height);
			tfSectionName.text = LocalizationManager.Instance.GetLocaleString("shop_category_deals");
			tfSubtitle.text = LocalizationManager.Instance.GetLocaleString("shop_deals_subtitle");
		}
		else
		{
			titleTransform.gameObject.SetActive(false);
			reducedTitleTransform.gameObject.SetActive(true);
			childContainer.anchoredPosition = new Vector2(childContainer.anchoredPosition.x, 0f - reducedTitleTransform.rect.height);
			tfReducedTitle.text = LocalizationManager.Instance.GetLocaleString("shop_category_deals");
			tfReducedSubtitle.text = LocalizationManager.Instance.GetLocaleString("shop_deals_subtitle");
		}
		myRectTransform = GetComponent<RectTransform>();
		RectTransform component = shopBallItemPrefab.GetComponent<RectTransform>();
		childCanvasGroup = childContainer.GetComponent<CanvasGroup>();
		if (childCanvasGroup != null)
		{
			// Make the container fully visible and interactive again, clearing any fade applied by
			// Update.
			childCanvasGroup.interactable = true;
			childCanvasGroup.blocksRaycasts = true;
			childCanvasGroup.alpha = 1f;
		}
		elementSize = component.sizeDelta;
		int num = (DEALS_TO_SHOW + maxCols - 1) / maxCols;
		// Height = rows × (card height + 10) + height of whichever title is active + footer
		// height.
		myRectTransform.sizeDelta = new Vector2(myRectTransform.sizeDelta.x, (component.sizeDelta.y + spacing.y) * (float)num + (isReduced ? reducedTitleTransform.sizeDelta.y : titleTransform.sizeDelta.y) + footerTransform.sizeDelta.y);
		allShopBallItems = new List<UIShopBallItem>();
		Manager<DealsManager>.Get().Subscribe(this);
		// The downloads subscription is guarded by IsSubscribed so a repeated OnCreate does not
		// register this section twice.
		if (!CustomizationDownloadsManager.Get().IsSubscribed(this))
		{
			CustomizationDownloadsManager.Get().Subscribe(this);
		}
	}

	public override bool OnInstantiate(int phase)
	{
		// One item is created and placed in its cell per phase even when fewer deal cards exist;
		// items without a card stay unconfigured and are never activated in OnShow.
		UIShopBallItem component = UnityEngine.Object.Instantiate(shopBallItemPrefab, childContainer, false);
		allShopBallItems.Add(component);
		if (Manager<DealsManager>.Get().GetThisDealNumberOfCards() > phase)
		{
			DealsManager.ShopCard thisDealCard = Manager<DealsManager>.Get().GetThisDealCard(phase);
			ProductData productData = new ProductData();
			productData.id = thisDealCard.serverData.id.ToString();
			productData.productId = thisDealCard.serverData.id;
			productData.amount = thisDealCard.GetQuantity();
			productData.price = thisDealCard.GetPrice();
			productData.currency = thisDealCard.GetCurrency();
			component.SetupDeal(phase, productData, thisDealCard.GetCanBeBought(), thisDealCard.GetPrice(), thisDealCard.GetCurrency(), false, true);
		}
		RectTransform component2 = component.GetComponent<RectTransform>();
		// Row is phase / 3 and column the remainder. Columns are centred, so columns 0, 1 and 2
		// sit at -1, 0 and +1 cell widths (cell = card width + 10). For example, phase 2 gives row
		// 0, column 2, x = w + 10, y = 0.
		int num = Mathf.RoundToInt(phase / 3);
		int num2 = phase - num * 3;
		int y = -((int)(elementSize.y + spacing.y) * num);
		int num3 = (num2 - 1) * (int)(elementSize.x + spacing.x);
		component2.anchoredPosition = new Vector2(num3, y);
		// Reports completion at phase DEALS_TO_SHOW - 1, so phases 0 to 2 create exactly three
		// items.
		return phase >= DEALS_TO_SHOW - 1;
	}

	public override bool OnShow(int phase = 0)
	{
		// Phase 0 only shows the header image and turns on timer updates; each later phase n
		// reveals item n - 1.
		if (phase == 0)
		{
			if (!isReduced)
			{
				DealsImageGO.SetActive(true);
			}
			shown = true;
		}
		else
		{
			int num = phase - 1;
			if (allShopBallItems.Count > num)
			{
				// An item with no matching card stays hidden, but the sequence goes on. True is
				// returned only once the phase passes the last item, e.g. phase 4 with three
				// items.
				if (Manager<DealsManager>.Get().GetThisDealNumberOfCards() > num)
				{
					if (!allShopBallItems[num].gameObject.activeSelf)
					{
						allShopBallItems[num].gameObject.SetActive(true);
					}
					allShopBallItems[num].Idle();
				}
			}
			else
			{
				return true;
			}
		}
		return false;
	}

	public override void OnHide()
	{
		if (!isReduced)
		{
			DealsImageGO.SetActive(false);
		}
		shown = false;
		// Every item is hidden; the next OnShow reactivates them one per phase.
		for (int i = 0; i < allShopBallItems.Count; i++)
		{
			allShopBallItems[i].gameObject.SetActive(false);
		}
	}

	public override void OnDestroy()
	{
		if (Manager<DealsManager>.Get() != null)
		{
			Manager<DealsManager>.Get().Unsubscribe(this);
		}
		if (CustomizationDownloadsManager.Get() != null && CustomizationDownloadsManager.Get().IsSubscribed(this))
		{
			CustomizationDownloadsManager.Get().Unsubscribe(this);
		}
		// The list is null when OnCreate returned early on a wrong data type, so it is checked
		// before the items are destroyed.
		if (allShopBallItems != null)
		{
			for (int i = 0; i < allShopBallItems.Count; i++)
			{
				GameUtils.DestroyChildrenRecursive(allShopBallItems[i].transform, true);
				UnityEngine.Object.Destroy(allShopBallItems[i].gameObject);
			}
			allShopBallItems.Clear();
		}
	}

	public void Update()
	{
		if (shown)
		{
			float thisDealRemainingTime = Manager<DealsManager>.Get().GetThisDealRemainingTime();
			if (!isReduced)
			{
				// The countdown shown is the remaining time minus 4 s, clamped at zero, so it
				// reads zero during the deal's last 4 s.
				tfTimer.text = UIRoot.SecondsToTimeString(Mathf.Max(0f, thisDealRemainingTime - 4f));
			}
			else
			{
				tfReducedSubtitle.text = LocalizationManager.Instance.GetLocaleString("shop_deals_subtitle") + " " + UIRoot.SecondsToTimeString(Mathf.Max(0f, thisDealRemainingTime - 4f));
			}
			// In the final 5 s the cards stop taking input and fade linearly: with 2.5 s left,
			// alpha = Lerp(1, 0, 2.5 / 5) = 0.5. OnDealsChanged undoes this.
			if (thisDealRemainingTime < 5f && childCanvasGroup != null)
			{
				childCanvasGroup.interactable = false;
				childCanvasGroup.blocksRaycasts = false;
				childCanvasGroup.alpha = Mathf.Lerp(1f, 0f, (5f - thisDealRemainingTime) / 5f);
			}
		}
	}

	public void OnDealsChanged()
	{
		// Items are matched to cards by index, and items past the card count are left untouched.
		for (int i = 0; i < allShopBallItems.Count; i++)
		{
			UIShopBallItem uIShopBallItem = allShopBallItems[i];
			if (Manager<DealsManager>.Get().GetThisDealNumberOfCards() > i)
			{
				DealsManager.ShopCard thisDealCard = Manager<DealsManager>.Get().GetThisDealCard(i);
				ProductData productData = new ProductData();
				productData.id = thisDealCard.serverData.id.ToString();
				productData.productId = thisDealCard.serverData.id;
				productData.amount = thisDealCard.GetQuantity();
				productData.price = thisDealCard.GetPrice();
				productData.currency = thisDealCard.GetCurrency();
				// The entrance animation plays only when the slot now holds a different ball. The
				// card id is parsed back to an int to look that ball up in BallsManager.
				if (!uIShopBallItem.IsSameObj(Manager<BallsManager>.Get().GetBall(int.Parse(productData.id))))
				{
					uIShopBallItem.AnimateEntrance();
				}
				uIShopBallItem.SetupDeal(i, productData, thisDealCard.GetCanBeBought(), thisDealCard.GetPrice(), thisDealCard.GetCurrency(), false, true);
			}
		}
		if (childCanvasGroup != null)
		{
			childCanvasGroup.interactable = true;
			childCanvasGroup.blocksRaycasts = true;
			childCanvasGroup.alpha = 1f;
		}
	}

	public void OnDealsAreEnding()
	{
	}

	public void OnDealCardUpdated(int idx, DealsManager.ShopCard card)
	{
		// Indices that have no created item are ignored.
		if (allShopBallItems.Count > idx)
		{
			ProductData productData = new ProductData();
			productData.id = card.serverData.id.ToString();
			productData.productId = card.serverData.id;
			productData.amount = card.GetQuantity();
			productData.price = card.GetPrice();
			productData.currency = card.GetCurrency();
			allShopBallItems[idx].UpdateDeal(idx, productData, card.GetCanBeBought(), card.GetPrice(), card.GetCurrency());
		}
	}

	public override void OnRefreshData(object data)
	{
	}

	public override void OnScroll(float from, float to)
	{
	}

	public int GetPriority()
	{
		return 100;
	}

	public void OnRequestReceived()
	{
	}

	public void OnPackageDownloadStarted(string packageName)
	{
	}

	public void OnPackageDownloadEnded(string packageName, string error)
	{
	}

	public void OnPackageLoadFromCacheStarted(string packageName)
	{
	}

	public void OnPackageLoadFromCacheEnded(string packageName)
	{
	}

	public void OnPackageLoadInRAMStarted(string packageName)
	{
	}

	public void OnPackageLoadInRAMEnded(string packageName)
	{
		// Any package finishing its load into RAM makes every item refresh its icon, whatever the
		// package name.
		for (int i = 0; i < allShopBallItems.Count; i++)
		{
			allShopBallItems[i].UpdateIcon();
		}
	}

	public void OnPackageUnloadFromRAM(string packageName)
	{
	}

	public void OnCurrentRequestsCompleted(bool newContentDownloaded)
	{
	}

	public void OnUpdateContentAllowed()
	{
	}
}
