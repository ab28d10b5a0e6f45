using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the UI for each individual language on the UILanguagePanel
/// </summary>
public class UILanguageItem : MonoBehaviour {
    public static Color defaultColor = new Color(1f, 1f, 1f, 1f);
    public static Color selectedColor = new Color(0f, 0f, 0f, 1f);

    public string langId;

    [HideInInspector]
    public UILanguagePanel languagePanel;
    public GameObject selectedGo;
    public Text tfLabel;
    public Image flagImage;

    private bool selected;

    /// <summary>
    /// Marks this item as selected or not.
    /// </summary>
    /// <param name="value">True to select, false otherwise</param>
    public void SetSelected(bool value) {
        selected = value;
        UpdateGfx();
    }

    /// <summary>
    /// Updates the graphics based on the selection state.
    /// </summary>
    private void UpdateGfx() {
        // The label turns black when selected and white otherwise.
        selectedGo.SetActive(selected);
        tfLabel.color = selected ? selectedColor : defaultColor;
    }

    /// <summary>
    /// Triggered when this item is clicked.
    /// </summary>
    public void Signal_OnClick() {
        // Clicking the item that is already selected does nothing and plays no sound.
        if (selected) return;
		GameAudioManager.Instance.PlaySound("click", false);
        languagePanel.OnLanguageClick(this);
    }
}
