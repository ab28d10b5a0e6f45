/*
 * Shows a debug list of the customization items equipped on one chosen character and keeps that
 * list matched to the character every frame. GetReferences finds four characters in the scene by
 * exact GameObject name. TryGetReferences repeats that search once a second while any of them is
 * missing. The four click handlers pick which one is shown. Update compares inUseChecklistItems
 * with the selected handler's equipped ids: it reuses matching rows, creates rows for new ids and
 * destroys rows whose id is gone. Signal_Close destroys every row and then the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDebugEquippedItems : MonoBehaviour {
    public UIDebugSelectableListItem debugChecklistItemPrefab;
    public FloatingArea myFloatingArea;
    public RectTransform scroller;
    public Transform scrollerContent;
    public Text titleText;

    /// <summary>
    /// Cached handlers stay null until found, and GetReferences never replaces one that is already
    /// set.
    /// </summary>
    private CharacterCustomizationHandler StrikerHandler;
    private CharacterCustomizationHandler GoalkeeperHandler;
    private CharacterCustomizationHandler OtherStrikerHandler;
    private CharacterCustomizationHandler OtherGoalkeeperHandler;
    private CharacterCustomizationHandler selectedHandler;
    private List<UIDebugSelectableListItem> inUseChecklistItems;
    /// <summary>
    /// Countdown in seconds; it starts at 1, so the first automatic search runs about one second
    /// after Awake.
    /// </summary>
    private float tryTimer;

    private void Awake() {
        inUseChecklistItems = new List<UIDebugSelectableListItem>();
        selectedHandler = null;
        titleText.text = "select an active character...";
        tryTimer = 1.0f;
    }

    private void Update() {
        TryGetReferences();

        Vector2 localPoint;
        // The checks below accept x from 0 up to the width and y from minus the height up to 0.
        // That matches the scroller's area when its pivot is at its top-left corner.
        if (Input.GetMouseButtonDown(0) && RectTransformUtility.ScreenPointToLocalPointInRectangle(scroller, Input.mousePosition, UIRoot.Instance.UICamera, out localPoint)) {
            if (localPoint.x >= 0.0f && localPoint.x < scroller.rect.width) {
                if (localPoint.y >= -scroller.rect.height && localPoint.y < 0.0f) {
                    if (scrollerContent.childCount > 0) {
                        // block scroller from being input as we click somewhere in it
                        myFloatingArea.IgnoreTouch();
                    }
                }
            }
        }

        if (selectedHandler == null) {
            return;
        }

        // Holds indices into inUseChecklistItems for rows that match an equipped id; every other
        // row is destroyed after the loop. Example: rows hold ids 5 and 9 and the equipped list is
        // now [9, 12]. Id 9 matches row 1, id 12 gets a new row at index 2, so list is [1, 2] and
        // row 0 (id 5) is removed.
        List<int> list = new List<int>();
        List<int> list2 = selectedHandler.GetEquippedItems();
        for (int i = 0; i < list2.Count; i++) {
            UIDebugSelectableListItem uIDebugSelectableListItem = null;
            for (int j = 0; j < inUseChecklistItems.Count; j++) {
                // The stored data is unboxed as an int item id, so a row whose data is not a boxed
                // int would throw here.
                if ((int)inUseChecklistItems[j].GetData() == list2[i]) {
                    uIDebugSelectableListItem = inUseChecklistItems[j];
                    list.Add(j);
                    break;
                }
            }
            if (uIDebugSelectableListItem == null) {
                uIDebugSelectableListItem = Instantiate<UIDebugSelectableListItem>(debugChecklistItemPrefab, scrollerContent);
                (uIDebugSelectableListItem.transform as RectTransform).sizeDelta = new Vector2((uIDebugSelectableListItem.transform as RectTransform).sizeDelta.x, 50f);
                CustomizationItemData customizationItem = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(list2[i]);
                // The label is the id followed by the item's tag in parentheses, for example "12
                // (tag)".
                uIDebugSelectableListItem.Setup(list2[i] + " (" + customizationItem.tag + ")", i, list2[i], true);
                if (customizationItem.model != null) {
                    SetItemIcon(customizationItem, uIDebugSelectableListItem);
                }
                // The new row is appended, so its index is Count - 1, and recording it keeps the
                // cleanup pass from destroying it.
                inUseChecklistItems.Add(uIDebugSelectableListItem);
                list.Add(inUseChecklistItems.Count - 1);
                uIDebugSelectableListItem.OnClick += Signal_OnSelectChildClick;
            }
            uIDebugSelectableListItem.SetSelectedElement(true);
        }
        // Runs backwards so that RemoveAt cannot shift the indices that are still to be checked
        // against list.
        for (int k = inUseChecklistItems.Count - 1; k >= 0; k--) {
            if (!list.Contains(k)) {
                GameUtils.DestroyChildrenRecursive(inUseChecklistItems[k].transform, true);
                Destroy(inUseChecklistItems[k].gameObject);
                inUseChecklistItems.RemoveAt(k);
            }
        }
    }

    /// <summary>
    /// When blitIcon is false, a non-null EquipIcon is used directly. When it is true, the texture,
    /// mask and blit material must all exist before a render texture is generated and drawn.
    /// Otherwise the row keeps the prefab's image.
    /// </summary>
    private void SetItemIcon(CustomizationItemData customizationItemData, UIDebugSelectableListItem thisChecklistItem) {
        if (!customizationItemData.model.blitIcon && customizationItemData.model.EquipIcon != null) {
            thisChecklistItem.SetImage(customizationItemData.model.EquipIcon);
            return;
        }
        if (customizationItemData.model.blitIcon && customizationItemData.model.EquipIconTexture != null && customizationItemData.model.EquipIconMask != null && customizationItemData.model.EquipIconBlitMaterial != null) {
            RenderTexture targetTexture = customizationItemData.model.GenerateRenderTextureForIcon();
            customizationItemData.model.BlitIconOnRenderTexture(targetTexture);
            thisChecklistItem.SetRawImage(targetTexture);
        }
    }

    private void Signal_OnSelectChildClick(object sender, UIDebugSelectableListItem.ClickEventArgs e) {}

    /// <summary>
    /// A missing handler triggers one fresh scene search; if it is still missing, a warning toast
    /// is shown and the selection does not change. The other three click handlers do the same for
    /// their own field.
    /// </summary>
    public void Signal_OnStrikerClick() {
        if (StrikerHandler == null) {
            GetReferences();
            if (StrikerHandler == null) {
                UIRoot.Instance.ShowDebugToast("Striker is disabled", UIRoot.UILogImportance.Warn);
                return;
            }
        }
        selectedHandler = StrikerHandler;
        titleText.text = selectedHandler.gameObject.name;
    }

    public void Signal_OnGoalkeeperClick() {
        if (GoalkeeperHandler == null) {
            GetReferences();
            if (GoalkeeperHandler == null) {
                UIRoot.Instance.ShowDebugToast("Goalkeeper is disabled", UIRoot.UILogImportance.Warn);
                return;
            }
        }
        selectedHandler = GoalkeeperHandler;
        titleText.text = selectedHandler.gameObject.name;
    }

    public void Signal_OnOtherStrikerClick() {
        if (OtherStrikerHandler == null) {
            GetReferences();
            if (OtherStrikerHandler == null) {
                UIRoot.Instance.ShowDebugToast("OtherStriker is disabled", UIRoot.UILogImportance.Warn);
                return;
            }
        }
        selectedHandler = OtherStrikerHandler;
        titleText.text = selectedHandler.gameObject.name;
    }

    public void Signal_OnOtherGoalkeeperClick() {
        if (OtherGoalkeeperHandler == null) {
            GetReferences();
            if (OtherGoalkeeperHandler == null) {
                UIRoot.Instance.ShowDebugToast("OtherGoalkeeper is disabled", UIRoot.UILogImportance.Warn);
                return;
            }
        }
        selectedHandler = OtherGoalkeeperHandler;
        titleText.text = selectedHandler.gameObject.name;
    }

    public void Signal_Close() {
        // Walks backwards for the same reason as the cleanup loop in Update.
        for (int num = inUseChecklistItems.Count - 1; num >= 0; num--) {
            GameUtils.DestroyChildrenRecursive(inUseChecklistItems[num].transform, true);
            UnityEngine.Object.Destroy(inUseChecklistItems[num].gameObject);
            inUseChecklistItems.RemoveAt(num);
        }
        Destroy(gameObject);
    }

    private void TryGetReferences() {
        tryTimer -= Time.deltaTime;
        if (tryTimer < 0f) {
            tryTimer = 1f;
            // Searches the scene only while at least one of the four handlers is still null.
            if (StrikerHandler == null || GoalkeeperHandler == null || OtherStrikerHandler == null || OtherGoalkeeperHandler == null) {
                GetReferences();
            }
        }
    }

    private void GetReferences() {
        // If several objects share a name, the first one in the returned array is kept, because
        // each field is filled only while it is null.
        CharacterCustomizationHandler[] array = FindObjectsOfType<CharacterCustomizationHandler>();
        for (int i = 0; i < array.Length; i++) {
            if (StrikerHandler == null && array[i].gameObject.name.Equals("Striker")) {
                StrikerHandler = array[i];
            }
            if (GoalkeeperHandler == null && array[i].gameObject.name.Equals("Goalkeeper")) {
                GoalkeeperHandler = array[i];
            }
            if (OtherStrikerHandler == null && array[i].gameObject.name.Equals("OtherStriker")) {
                OtherStrikerHandler = array[i];
            }
            if (OtherGoalkeeperHandler == null && array[i].gameObject.name.Equals("OtherGoalkeeper")) {
                OtherGoalkeeperHandler = array[i];
            }
        }
    }
}
