using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// An info balloon on screen: its text, its width, and hiding (at once or after a while).
public class InfoBalloonImage : MonoBehaviour
{
    public Text text;
    public RectTransform rect;

    public event Action<InfoBalloonImage> onDisable;

    public void SetText(string value)
    {
        if (text != null)
            text.text = value;
    }

    // A negative width leaves the balloon's own.
    public void SetMaxWidth(float width)
    {
        RectTransform r = rect != null ? rect : GetComponent<RectTransform>();
        if (width > 0f && r != null)
            r.sizeDelta = new Vector2(Mathf.Min(r.sizeDelta.x, width), r.sizeDelta.y);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Hide(float delay)
    {
        if (delay <= 0f || !gameObject.activeInHierarchy)
        {
            Hide();
            return;
        }
        StartCoroutine(HideLater(delay));
    }

    IEnumerator HideLater(float delay)
    {
        yield return new WaitForSeconds(delay);
        Hide();
    }

    void OnDisable()
    {
        if (onDisable != null)
            onDisable(this);
    }
}
