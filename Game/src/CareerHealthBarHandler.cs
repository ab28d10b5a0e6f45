using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The career's health (lives) bar: it sits on the anchor of the page that shows it and, while
/// updating, fills with the lives left in the running mini game.
/// </summary>
public class CareerHealthBarHandler : MonoBehaviour
{
    public Image fill;

    public Text tfLives;

    public bool HealthUpdateEnabled { get; private set; }

    public RectTransform Anchor { get; private set; }

    public void Attach(RectTransform anchor, Vector3 offset)
    {
        Anchor = anchor;
        transform.SetParent(anchor, false);
        transform.localPosition = offset;
        gameObject.SetActive(true);
    }

    public void EnableHealthUpdate(bool enable)
    {
        HealthUpdateEnabled = enable;
        if (enable)
        {
            Refresh();
        }
    }

    private void Update()
    {
        if (HealthUpdateEnabled)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        Soccer.GameplayManager gameplay = Manager<Soccer.GameplayManager>.Get();
        if (gameplay == null || gameplay.GetStateData() == null || gameplay.GetStateData().miniGameData == null)
        {
            return;
        }
        MiniGameData data = gameplay.GetStateData().miniGameData;
        float max = Mathf.Max(1f, data.lifesLimit);
        if (fill != null)
        {
            fill.fillAmount = Mathf.Clamp01(data.lifesRemaining / max);
        }
        if (tfLives != null)
        {
            tfLives.text = data.lifesRemaining.ToString();
        }
    }
}
