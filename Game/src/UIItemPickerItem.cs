/*
 * Shows one customization item in a picker list. SetupById looks the item up by id, marks its
 * selection and ownership, and SetupStatus then shows the role badges, the rarity child and the
 * icon. The icon is either blitted into a newly generated render texture or taken from a sprite;
 * both paths keep the width and scale the height to the source aspect ratio. If the item's model
 * is not loaded yet, a package load is requested and the icons stay hidden until SetIcon runs
 * again through RefreshBundleData. OnWillDestroy releases the render texture and records items
 * still flagged as new with the prefs handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DALTETEC.Core;

public class UIItemPickerItem : UIGenericItem {
	[SerializeField]
	private RawImage iconTexture;
	[SerializeField]
	private Image iconSprite;
	[SerializeField]
	private Image iconTint;
	[SerializeField]
	private GameObject onlyGoalkeeper;
	[SerializeField]
	private GameObject onlyStriker;
	[SerializeField]
	private RectTransform rarity;
	[SerializeField]
	private GameObject itemUse;
	[SerializeField]
	private GameObject ownedGO;
	[SerializeField]
	private LocalizedText ownedTf;
	[SerializeField]
	private GameObject selectedFeedback;

	private CustomizationItemData itemData;
	
	// -- Render textures for kits
	private RenderTexture renderTexture;

	#region Item Interaction
	public void Signal_OnItemClicked() {
		TriggerItemClicked();
	}
	#endregion

	#region UIInventoryItem

	public override void SetupById(int id, bool isSelected, int rewardAmount = 0) {
		this.isSelected = isSelected;
		productType = UIRewardPickerPage.ProductType.item;
		itemId = id;

		itemData = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(id);

		selectedFeedback.SetActive(isSelected);
		SetupStatus();
		

		// Ownership is checked again on every setup; the owned label is the upper-cased shop_owned
		// string.
		if (PlayerData.Instance.OwnProduct(id)) {
			ownedGO.SetActive(true);
			ownedTf.text = LocalizationManager.Instance.GetLocaleString("shop_owned").ToUpper();
		} else {
			ownedGO.SetActive(false);
		}
	}

	public override string GetWantedNextPage() {
		return "kits";
	}

	public override void SetSelectFeedback(bool val) {
		isSelected = val;
		selectedFeedback.SetActive(val);
	}
	#endregion

	#region Setup Status
	private void SetupStatus() {
		// A badge shows only when the filter equals exactly one role; any other flag value shows
		// neither badge.
		onlyGoalkeeper.SetActive(itemData.availableForCharacters == CharacterFilterFlag.Goalkeeper);
		onlyStriker.SetActive(itemData.availableForCharacters == CharacterFilterFlag.Striker);
		// All rarity children are turned off first, then only the child named after the rarity
		// value is turned on.
		GameUtils.DeactivateChildren(rarity);
		GameUtils.ActivateChild(rarity.transform, itemData.rarity.ToString());
		if(itemData.model == null)
		{
			// The load is requested while the model is missing; SetIcon below then hides every
			// icon until it is called again.
			Manager<CharacterCustomizationManager>.Get().RequestLoadPackage(itemData.id);
		}
		SetIcon();

	}

	private void SetIcon() {
		if (itemData.model != null) {
			// The blit path needs blitIcon plus all three of texture, mask and material. If
			// blitIcon is set but one of them is missing, neither branch runs and the sprite and
			// texture objects keep their previous state.
			if (itemData.model.blitIcon && itemData.model.EquipIconTexture != null && itemData.model.EquipIconMask != null && itemData.model.EquipIconBlitMaterial != null) {
				iconSprite.gameObject.SetActive(false);
				iconTexture.gameObject.SetActive(true);

				// The previous render texture is destroyed before a new one is generated, so
				// repeated refreshes do not pile up textures.
				if (renderTexture != null) {
					Destroy(renderTexture);
				}
				renderTexture = itemData.model.GenerateRenderTextureForIcon();
				itemData.model.BlitIconOnRenderTexture(renderTexture);
				iconTexture.texture = renderTexture;
				RectTransform iconTextureRect = iconTexture.transform as RectTransform;
				// Height is the width times the texture's height over its width; for example, a
				// 200-wide box with a 256x128 texture becomes 100 tall.
				iconTextureRect.sizeDelta = new Vector3(iconTextureRect.sizeDelta.x, (float) renderTexture.height/ (float) renderTexture.width * iconTextureRect.sizeDelta.x);
			} else if (itemData.model.EquipIcon != null && !itemData.model.blitIcon) {
				iconSprite.gameObject.SetActive(true);
				iconTexture.gameObject.SetActive(false);

				iconSprite.sprite = itemData.model.EquipIcon;
				RectTransform iconSpriteRect = iconSprite.transform as RectTransform;
				iconSpriteRect.sizeDelta = new Vector3(iconSpriteRect.sizeDelta.x, itemData.model.EquipIcon.rect.height / itemData.model.EquipIcon.rect.width * iconSpriteRect.sizeDelta.x);
			}

			// The tint is shown with the model's tint sprite when one exists, and hidden
			// otherwise.
			if (itemData.model.EquipIconTint != null) {
				iconTint.gameObject.SetActive(true);
				iconTint.sprite = itemData.model.EquipIconTint;
			} else if (iconTint.gameObject.activeSelf) {
				iconTint.gameObject.SetActive(false);
			}
		} else {
			iconSprite.gameObject.SetActive(false);
			iconTexture.gameObject.SetActive(false);
			iconTint.gameObject.SetActive(false);
		}
	}
	#endregion

	#region Overrides

	public override void OnWillDestroy()
	{
		// Clears the texture reference before releasing the render texture and destroying the
		// RawImage component.
		if(renderTexture != null && iconTexture != null)
		{
			iconTexture.texture = null;
			renderTexture.Release();
			Destroy(iconTexture);
		}
		
		// Items still marked as new are handed to the prefs handler, and its list is updated when
		// this entry goes away.
		PlayerData.ProductInfo pd = PlayerData.Instance.GetProductInfo(itemData.id);
		if(pd != null && pd.isNew == true)
		{
			Manager<UserPlayerPrefsHandler>.Get().AddNewItem(itemData);
			Manager<UserPlayerPrefsHandler>.Get().UpdateItemsList();
		}
	}
	
	public override void RefreshBundleData()
	{
		SetIcon();
	}
	
	#endregion
}
