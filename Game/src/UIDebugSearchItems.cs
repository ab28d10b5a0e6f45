/*
 * Keeps the text of a debug search field in a static string that GetSearchString exposes. On every
 * edit, it asks the active page's UICustomizePage, if there is one, to refresh its scroller.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDebugSearchItems : MonoBehaviour {

    public InputField inputField;
    private static string SearchString = null;

    public void Signal_OnValueChanged()
    {
        SearchString = inputField.text.ToString();
        UICustomizePage pCustomize = UIManager.Instance.ActivePage.GetComponent<UICustomizePage>();
        if (pCustomize != null)
        {
            pCustomize.RefreshScroller();
        }
    }

    public void Signal_OnClose()
    {
        // Cleared before destruction so GetSearchString returns null after closing.
        SearchString = null;
        GameUtils.DestroyChildrenRecursive(transform, true);
        GameObject.Destroy(this.gameObject);
    }

    public static string GetSearchString()
    {
        return SearchString;
    }
}
