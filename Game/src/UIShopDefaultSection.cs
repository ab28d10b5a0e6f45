/*
 * Lays out a shop section from the purchases list in ShopSectionData, using an item prefab chosen
 * by name from the shop page. OnCreate sets the title and description and sizes the section.
 * Phased OnInstantiate calls create and place one item per purchase, and phased OnShow calls
 * activate them in the same order. OnRefreshData rewrites the texts and existing items from new
 * data; OnHide deactivates the items and OnDestroy destroys them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShopDefaultSection : UIScrollableArea
{
	private ShopSectionData myData;

	private RectTransform myRectTransform;
	[SerializeField]
	private UIShopPurchaseItem myPrefab;
	[SerializeField]
	private RectTransform titleTransform;
	[SerializeField]
	private RectTransform footerTransform;
	[SerializeField]
	private Transform childContainer;
	[SerializeField]
	private Text tfSectionName;
	[SerializeField]
	private Text tfSectionDescription;

	private Vector2 spacing = new Vector2(10f, 10f);

	private int maxCols = 3;

	private Vector2 elementSize;

	private List<UIShopPurchaseItem> prefabList;

	public override void OnCreate(object data, UIRoyaleScroller royaleScrollerReference)
	{
		scrollAnchor = 0.58f;
		myData = (ShopSectionData)data;
		if (myData == null)
		{
			Debug.LogError("Initialized with wrong data type!");
			return;
		}
		tfSectionName.text = LocalizationManager.Instance.GetLocaleString(myData.sectionName);
		// The description is localized only when it is non-empty, is not the literal "none", and
		// the text field is assigned; otherwise the prefab's text stays as it is.
		if (myData.sectionDescription != string.Empty && myData.sectionDescription != "none" && tfSectionDescription != null)
		{
			tfSectionDescription.text = LocalizationManager.Instance.GetLocaleString(myData.sectionDescription);
		}
		myRectTransform = GetComponent<RectTransform>();
		myPrefab = UIRoot.Instance.ShopScrollerPage.GetPurchaseItemPrefab(myData.itemPrefabName);
		prefabList = new List<UIShopPurchaseItem>();
		RectTransform component = myPrefab.GetComponent<RectTransform>();
		elementSize = component.sizeDelta;
		// Rows are rounded up, e.g. 7 purchases give (7 + 2) / 3 = 3 rows. Height = rows × (item
		// height + 10) + title height + footer height.
		int num = (myData.purchases.Count + maxCols - 1) / maxCols;
		myRectTransform.sizeDelta = new Vector2(myRectTransform.sizeDelta.x, (component.sizeDelta.y + spacing.y) * (float)num + titleTransform.sizeDelta.y + footerTransform.sizeDelta.y);
	}

	public override void OnRefreshData(object data)
	{
		myData = (ShopSectionData)data;
		if (myData == null)
		{
			Debug.LogError("Refreshed with wrong data type!");
			return;
		}
		tfSectionName.text = LocalizationManager.Instance.GetLocaleString(myData.sectionName);
		if (myData.sectionDescription != string.Empty && myData.sectionDescription != "none" && tfSectionDescription != null)
		{
			tfSectionDescription.text = LocalizationManager.Instance.GetLocaleString(myData.sectionDescription);
		}
		// Only items that already exist are refreshed. If the new list is longer, no items are
		// added; if it is shorter, the extra items keep what they showed.
		for (int i = 0; i < prefabList.Count; i++)
		{
			if (myData.purchases.Count > i)
			{
				prefabList[i].Setup(myData.purchases[i]);
			}
		}
	}

	public override void OnHide()
	{
		foreach (UIShopPurchaseItem prefab in prefabList)
		{
			prefab.gameObject.SetActive(false);
		}
	}

	public override bool OnInstantiate(int phase)
	{
		UIShopPurchaseItem uIShopPurchaseItem = UnityEngine.Object.Instantiate(myPrefab, childContainer, false);
		prefabList.Add(uIShopPurchaseItem);
		uIShopPurchaseItem.Setup(myData.purchases[phase]);
		RectTransform component = uIShopPurchaseItem.GetComponent<RectTransform>();
		int num = Mathf.RoundToInt(phase / 3);
		int num2 = phase - num * 3;
		// Row is phase / 3 and column the remainder. y adds half an item height, and x places
		// columns 0, 1 and 2 at -1, 0 and +1 cell widths. For example, phase 4 gives row 1, column
		// 1, x = 0, y = -(h + 10 + h / 2).
		int y = -((int)(elementSize.y + spacing.y) * num + (int)(elementSize.y * 0.5f));
		int x = -(2 - (num2 + 1)) * (int)(elementSize.x + spacing.x);
		component.anchoredPosition = new Vector2(x, y);
		return phase >= myData.purchases.Count - 1;
	}

	public override bool OnShow(int phase = 0)
	{
		// Returns true on the last item, or on any phase past the end of the list.
		if (phase < prefabList.Count)
		{
			if (!prefabList[phase].gameObject.activeSelf)
			{
				prefabList[phase].gameObject.SetActive(true);
			}
			if (phase == prefabList.Count - 1)
			{
				return true;
			}
			return false;
		}
		return true;
	}

	public override void OnDestroy()
	{
		for (int i = 0; i < prefabList.Count; i++)
		{
			GameObject gameObject = prefabList[i].gameObject;
			UnityEngine.Object.Destroy(gameObject);
		}
		prefabList.Clear();
	}

	public override void OnScroll(float from, float to)
	{
	}
}
