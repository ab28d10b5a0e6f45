/*
 * Drives the language selection popup. OnShow builds one UILanguageItem per entry, with 'system'
 * first and then each configured language, reusing pooled scroller rows before it instantiates the
 * prefab; it then sizes the scroller and marks the saved language. Clicking an item only changes
 * selectedLangId and re-marks the list. The confirm button applies the choice, and only when it
 * differs from the saved language. Closing sets exiting and clears the animator's entering flag;
 * Update then waits for the PopupStart state before going back in the app state and removing the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using StateManagement;
using System.Collections.Generic;
using DALTETEC.Core;

/// <summary>
/// Handles the language selection panel functionalities
/// </summary>
public class UILanguagePanel : MonoBehaviour {
    public Image currentFlag;
    public Text tfCurrentLanguage;
    public GameObject LanguageItemPrefab;
    public Text tfConfirm;
    public RectTransform scrollerContentRectTransform;
    public ScrollerController scrollerController;
    public Animator anim;

    [HideInInspector]
    public List<UILanguageItem> languageItems;

    /// <summary>
    /// Should the UIManager deactivate the enter anim. This variable is set to false after OnHide is called.
    /// </summary>
    public static bool NoEnterAnim = false;

    /// <summary>
    /// Update treats reaching this animator state while exiting as the signal to go back and remove
    /// the panel.
    /// </summary>
    private static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");
    
    /// <summary>
    /// The pending choice shown in the list; only Signal_OnConfirmRelease passes it to
    /// ChangeLanguage.
    /// </summary>
    private string selectedLangId;
    /// <summary>
    /// Set by ClosePopupInternal; it blocks repeated closes and arms the removal check in Update.
    /// </summary>
    private bool exiting;

    /// <summary>
    /// Main entry point.
    /// </summary>
    public void OnShow() {
        // Setup static texts
        tfConfirm.text = LocalizationManager.Instance.GetLocaleString("menu_confirm");
        // The minor state "LanguagePanel" is recorded here; Update calls Back on the state manager
        // when the panel is removed.
        Manager<AppStateManager>.Get().ChangeState(State.Options, "LanguagePanel");

        // Setup list of languages
        List<string> langsList = new List<string>();
        // 'system' is always index 0 and stands for the device language rather than a configured
        // one.
        langsList.Add("system");
        foreach (var kvp in ConfigurationManager.Instance.LanguageDictionary) {
            langsList.Add(kvp.Key);
        }

        // Setup language items
        languageItems = new List<UILanguageItem>();
        
            // Pooled rows are filled first. Example: a pool of 6 with 9 languages reuses rows 0-5
            // and instantiates 3 new prefabs under the scroll content.
            int size = scrollerController.ItemsPoolSize();
            int currentChildIndex = 0;
            for (int i = 0; i < langsList.Count; i++) {
            GameObject newItem = null;
            if (currentChildIndex < size)
            {
                newItem = scrollerController.GetItemFromPool(currentChildIndex, true);
                newItem.name = "language_" + langsList[i];
            }
            else
            {
                GameObject prefab = LanguageItemPrefab;
                newItem = MonoBehaviour.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                newItem.name = "language_" + langsList[i];
                newItem.transform.SetParent(scrollerContentRectTransform, false);
                RectTransform rt = newItem.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2();
                rt.localScale = Vector3.one;
            }

            currentChildIndex++;

            // Setup reference
            UILanguageItem languageItem = newItem.GetComponent<UILanguageItem>();
            languageItem.languagePanel = this;
            languageItem.langId = langsList[i];
            languageItem.tfLabel.text = langsList[i].Equals("system") ? LocalizationManager.Instance.GetLocaleString("language_system_language") : ConfigurationManager.Instance.GetLanguageData(langsList[i], "languageName");
            languageItem.flagImage.sprite = GetFlagSprite(langsList[i]);
            
            languageItems.Add(languageItem);
        }

        // Pool rows beyond the language count are detached from the highest index down. Example: a
        // pool of 6 with 4 languages detaches rows 5 and 4.
        for (int i = size - 1; i >= langsList.Count; i--)
        {
            scrollerController.DeattachChild (i);
        }

        #region SETUP SCROLLER ITEMS
        #region CALCULATE SCROLLER OFFSET
        Vector3[] worldCorners = new Vector3[4];

        scrollerController.GetComponent<RectTransform>().GetWorldCorners(worldCorners);

        // Top-left minus bottom-left corner gives the scroller's world height; dividing by the
        // root UI scale converts it into UI units.
        float scrollerArea = worldCorners[1].y - worldCorners[0].y;
        float uiScale = UIRoot.Instance.GetComponent<RectTransform>().localScale.y;

        // The offset is half the scroller height minus half an item and half a spacing. Example:
        // height 800, item 100 and space 20 at scale 1 give 400 - 60 = 340.
        scrollerController.offset = (int)((scrollerArea / 2f / uiScale) - ((scrollerController.itemSize / 2f) + (scrollerController.itemsSpace / 2f)));
        #endregion CALCULATE SCROLLER OFFSET

        scrollerController.Init(langsList.Count, 0);
        // Drag limits run from -0.45 up to count-4+0.45, but the upper limit never goes below
        // 0.45. Example: 10 languages allow up to 6.45, while 3 languages clamp to 0.45.
        scrollerController.SetupMinMaxDragIdx(-0.45f, Mathf.Max(0.45f, langsList.Count - 4 + 0.45f));
        #endregion SETUP SCROLLER ITEMS

        // Setup selected language
        selectedLangId = LocalizationManager.Instance.SavedLangId;
        // A saved id that is not defined falls back to 'en'; 'system' is kept as it is.
        if (selectedLangId != "system" && !LocalizationManager.Instance.LanguageIsDefined(selectedLangId, false)) {
            selectedLangId = "en";
        }

        // Setup selected language label and flag
        int selectedLangIdx = UpdateLanguageItems();
        // Scrolls to the selected index minus 5 when the index is above 5. Example: index 8
        // scrolls to item 3, and index 4 stays at 0.
        scrollerController.SetScrollActualItemIdx(selectedLangIdx > 5 ? selectedLangIdx - 5 : 0);
        currentFlag.sprite = GetFlagSprite(selectedLangId);
        tfCurrentLanguage.text = selectedLangId.Equals("system") ? LocalizationManager.Instance.GetLocaleString("language_system_language") : ConfigurationManager.Instance.GetLanguageData(selectedLangId, "languageName");

        // Setup anim
        if (!NoEnterAnim) GameAudioManager.Instance.PlaySound("menu_panel", false);
        // Without the enter animation, PopupEnter is played at normalized time 1, which is its
        // end.
        if (NoEnterAnim) {
            anim.Play("PopupEnter", 0, 1);
        } else {
            anim.Play("PopupStart");
        }
        anim.SetBool("entering", true);
        exiting = false;
    }

    public void OnHide()
    {
        NoEnterAnim = false;
    }

    /// <summary>
    /// Called by a language item that was clicked.
    /// </summary>
    /// <param name="languageItem">Clicked language item</param>
    public void OnLanguageClick(UILanguageItem languageItem) {
        selectedLangId = languageItem.langId;
        UpdateLanguageItems();
    }

    /// <summary>
    /// Returns the sprite for a given language defined in the langId parameter
    /// </summary>
    /// <param name="langId">ID of the language to validate</param>
    /// <returns>Corresponding flag sprite</returns>
    private Sprite GetFlagSprite(string langId) {
        Sprite flagSprite = null;
        // For 'system', the flag comes from the device language id. An undefined id uses 'EN', and
        // a two-letter id maps directly. A longer id uses its last two letters when
        // LanguageIsDefined(..., true) holds and its first two otherwise, and falls back to the
        // first two letters if no flag exists for that code; for example, 'pt-BR' gives 'BR' in
        // the first case.
        if (langId.Equals("system")) {
            // Setup flag sprite
            if (LocalizationManager.Instance.LanguageIsDefined(LocalizationManager.Instance.SystemLangId, false)) {
                string countryCode = LocalizationManager.Instance.SystemLangId;
                if (LocalizationManager.Instance.SystemLangId.Length > 2) {
                    if(LocalizationManager.Instance.LanguageIsDefined(LocalizationManager.Instance.SystemLangId, true)){
                        countryCode = LocalizationManager.Instance.SystemLangId.Substring(LocalizationManager.Instance.SystemLangId.Length-2, 2);
                    }else{
                        countryCode = LocalizationManager.Instance.SystemLangId.Substring(0,2);
                    }
                    
                    if(Manager<UIData>.Get().IsCountryFlagDefined(countryCode.ToUpper())){
                        flagSprite = Manager<UIData>.Get().GetCountryFlagSprite(countryCode.ToUpper());
                    }else{
                        flagSprite = Manager<UIData>.Get().GetCountryFlagSprite(LocalizationManager.Instance.SystemLangId.Substring(0,2).ToUpper());
                    }
                    
                }
                else
                {
                    flagSprite = Manager<UIData>.Get().GetCountryFlagSprite(LocalizationManager.Instance.SystemLangId.ToUpper());
                }
            }
            else
            {
                flagSprite = Manager<UIData>.Get().GetCountryFlagSprite("EN");
            }
        } else {
            // Every other language reads its flag code from the languageIcon field of its language
            // data.
            flagSprite = Manager<UIData>.Get().GetCountryFlagSprite(ConfigurationManager.Instance.GetLanguageData(langId, "languageIcon"));
        }
        return flagSprite;
    }

    /// <summary>
    /// Closes this panel with animation and unloads it after it's done.
    /// </summary>
    private void ClosePopupInternal() {
        // The guard means only the first call starts the exit, by setting entering to false.
        if (exiting) return;
        exiting = true;
        anim.SetBool("entering", false);
    }

    /// <summary>
    /// Updates the image components for each language item and displays which one is selected.
    /// </summary>
    /// <returns>Selected language index</returns>
    private int UpdateLanguageItems() {
        int selectedIdx = 0;
        int listSize = languageItems.Count;
        for (int i = 0; i < listSize; i++) {
            UILanguageItem languageItem = languageItems[i];

            // Setup if item is the current selected one
            bool selected = selectedLangId == languageItem.langId;
            if (selected) selectedIdx = i;
            languageItem.SetSelected(selected);
            // The system entry's label and flag are refreshed on each update, because they depend
            // on the current locale and the device language.
            if (languageItem.langId.Equals("system"))
            {
                languageItem.tfLabel.text = LocalizationManager.Instance.GetLocaleString("language_system_language");
                languageItem.flagImage.sprite = GetFlagSprite(languageItem.langId);
            }
        }
        return selectedIdx;
    }
    
    #region UI Actions
	protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
    /// <summary>
    /// Called when the close button is released.
    /// </summary>
    public void Signal_OnCloseRelease() {
		GameAudioManager.Instance.PlaySound("click", false);
        ClosePopupInternal();
    }

    /// <summary>
    /// Called when the confirm button is released.
    /// </summary>
    public void Signal_OnConfirmRelease() {
        // ChangeLanguage runs only for a real change; in both cases the panel then closes.
        if (LocalizationManager.Instance.SavedLangId != selectedLangId) {
            LocalizationManager.Instance.ChangeLanguage(selectedLangId);
        }
        ClosePopupInternal();
    }
    #endregion

    #region MonoBehavior Callbacks
    private void Update() {
        // Polled every frame while exiting; once the animator is in the PopupStart state, the
        // state manager goes back and UIRoot removes this panel.
        if (exiting) {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId) {
                Manager<AppStateManager>.Get().Back(false, false, false);
                UIRoot.Instance.RemoveLanguagePanel();
            }
        }
    }
    #endregion
}
