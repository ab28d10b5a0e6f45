using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup with a spinner and a message, shown while the connection waits for the server.
/// </summary>
public class UILoadingPopup : MonoBehaviour
{
    public Text tfMessage;

    public GameObject spinner;

    public bool IsShown { get; private set; }

    public void Show(string messageId)
    {
        IsShown = true;
        gameObject.SetActive(true);
        if (tfMessage != null)
        {
            tfMessage.text = string.IsNullOrEmpty(messageId) ? string.Empty : LocalizationManager.Instance.GetLocaleString(messageId);
        }
    }

    public void Hide()
    {
        IsShown = false;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (spinner != null && spinner.activeInHierarchy)
        {
            spinner.transform.Rotate(0f, 0f, -360f / 2.4f * Time.unscaledDeltaTime);
        }
    }
}
