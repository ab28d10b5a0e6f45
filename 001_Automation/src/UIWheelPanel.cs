using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prize wheel (spin and win): a spin is bought in the store; once it is granted the wheel
/// turns while the spin request goes to the server, and the buttons stay frozen meanwhile.
/// </summary>
public class UIWheelPanel : MonoBehaviour
{
    public RectTransform wheel;

    public Button spinButton;

    public Button closeButton;

    public string spinProductId = "spin";

    public float spinTime = 3f;

    public float spinSpeed = 720f;

    private float spinTimer;

    public bool ButtonsFrozen { get; private set; }

    public bool IsSpinning
    {
        get { return spinTimer > 0f; }
    }

    public void OnShow()
    {
        spinTimer = 0f;
        SetButtons(true);
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void OnHide()
    {
        spinTimer = 0f;
    }

    public void FreezeButtons()
    {
        SetButtons(false);
    }

    public void StartWheel()
    {
        FreezeButtons();
        spinTimer = spinTime;
        GameAudioManager.Instance.PlaySound("menu_wheel_spin");
    }

    public void Signal_OnSpinRelease()
    {
        if (ButtonsFrozen)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        SoccerInApps.Instance.PurchaseProduct(spinProductId);
    }

    public void Signal_OnInfoRelease()
    {
        UIRoot.Instance.ShowInfoWheelPanel(false);
    }

    public void Signal_OnCloseRelease()
    {
        if (ButtonsFrozen)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveWheelPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    private void Update()
    {
        if (spinTimer <= 0f)
        {
            return;
        }
        float dt = Time.unscaledDeltaTime;
        spinTimer -= dt;
        if (wheel != null)
        {
            wheel.Rotate(0f, 0f, -spinSpeed * Mathf.Clamp01(spinTimer / spinTime) * dt);
        }
        if (spinTimer <= 0f)
        {
            SetButtons(true);
        }
    }

    private void SetButtons(bool enabled)
    {
        ButtonsFrozen = !enabled;
        if (spinButton != null)
        {
            spinButton.interactable = enabled;
        }
        if (closeButton != null)
        {
            closeButton.interactable = enabled;
        }
    }
}
