using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prize wheel (spin and win): the free wheel while the daily free spin is available, else the gold wheel, each
/// with the configuration's prizes on its sections. A spin uses the free spin or a spin owned (else one is bought in
/// the store): the wheel turns while the spin request goes to the server and stops on the prize it drew.
/// </summary>
public class UIWheelPanel : MonoBehaviour
{
    public RectTransform wheel;

    public GameObject freeWheel;

    public GameObject goldWheel;

    public List<Text> sections;

    public Text tfSpin;

    public Text tfPrize;

    public Button spinButton;

    public Button closeButton;

    public float spinTime = 3f;

    public float spinSpeed = 720f;

    private float angle;

    private float startAngle;

    private float targetAngle;

    private float stopTimer;

    private bool waitingForPrize;

    private bool stopping;

    private int[] sectionCategories = new int[0];

    public bool ButtonsFrozen { get; private set; }

    public bool IsSpinning
    {
        get { return waitingForPrize || stopping; }
    }

    public bool IsFreeWheel { get; private set; }

    /// <summary>The section under the wheel's pointer.</summary>
    public int Section
    {
        get { return sections.Count > 0 ? Mathf.FloorToInt(Mathf.Repeat(angle, 360f) / SectionAngle) % sections.Count : -1; }
    }

    public SpinAndWinData.SpinPrize Prize { get; private set; }

    private float SectionAngle
    {
        get { return 360f / Mathf.Max(1, sections.Count); }
    }

    public void OnShow()
    {
        waitingForPrize = false;
        stopping = false;
        Prize = null;
        tfPrize.text = string.Empty;
        SetupWheel();
        SetButtons(true);
        GameAudioManager.Instance.PlaySound("menu_panel");
        UIRoot.Instance.BroadcastMessage("OnWheelPanelAppeared", SendMessageOptions.DontRequireReceiver);
    }

    public void OnHide()
    {
        waitingForPrize = false;
        stopping = false;
    }

    public void FreezeButtons()
    {
        SetButtons(false);
    }

    /// <summary>Turns the wheel shown for the spin about to be requested: the free one, or on the gold wheel one owned.</summary>
    public void StartWheel()
    {
        FreezeButtons();
        Prize = null;
        tfPrize.text = string.Empty;
        if (!IsFreeWheel)
        {
            PlayerData.Instance.UpdateDailySpinOwned(-1);
        }
        waitingForPrize = true;
        SoccerAnalyticsEvents.Instance.OnSpinAndWinSpin();
        GameAudioManager.Instance.PlaySound("menu_wheel_spin");
    }

    /// <summary>The server's answer: the wheel slows down onto a section of the prize's category, or stops if refused.</summary>
    public void OnSpinResult(soccer.spin_result result)
    {
        if (!waitingForPrize)
        {
            return;
        }
        waitingForPrize = false;
        int section = System.Array.IndexOf(sectionCategories, result.prize_category);
        if (result.prize_category < 0 || section < 0)
        {
            Debug.Log("UIWheelPanel: spin refused");
            SetupWheel();
            SetButtons(true);
            return;
        }
        startAngle = angle;
        targetAngle = (Mathf.Floor(angle / 360f) + 2f) * 360f + (section + 0.5f) * SectionAngle;
        stopTimer = 0f;
        stopping = true;
    }

    public void Signal_OnSpinRelease()
    {
        if (ButtonsFrozen)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        SetupWheel();
        if (GameManager.FreeSpinAvailable || PlayerData.Instance.GetDailySpinLeft() > 0)
        {
            StartWheel();
            ServerConnection.Instance.SpinRequest();
        }
        else
        {
            SoccerInApps.Instance.PurchaseProduct(SoccerInApps.Instance.GetSpinProductId());
        }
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
        SoccerAnalyticsEvents.Instance.OnSpinAndWinDismissed();
        UIRoot.Instance.BroadcastMessage("OnStartRemoveWheelPanel", SendMessageOptions.DontRequireReceiver);
        UIRoot.Instance.RemoveWheelPanel();
        UIRoot.Instance.BroadcastMessage("OnWheelPanelRemoved", SendMessageOptions.DontRequireReceiver);
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    private void Update()
    {
        if (!IsSpinning)
        {
            return;
        }
        float dt = Time.unscaledDeltaTime;
        if (waitingForPrize)
        {
            angle += spinSpeed * dt;
        }
        else
        {
            stopTimer += dt;
            float t = Mathf.Clamp01(stopTimer / spinTime);
            angle = Mathf.Lerp(startAngle, targetAngle, 1f - (1f - t) * (1f - t));
            if (t >= 1f)
            {
                stopping = false;
                ShowPrize();
            }
        }
        wheel.localEulerAngles = new Vector3(0f, 0f, -angle);
    }

    /// <summary>The prize under the pointer once the wheel stops: shown, a spin won added to those owned; the wheel keeps
    /// its sections until the next spin or showing, the Spin button's text follows the next spin's state.</summary>
    private void ShowPrize()
    {
        Prize = PrizeOf(sectionCategories[Section]);
        tfPrize.text = LocalizationManager.Instance.GetLocaleString("spin_prize_feedback_descr") + "\n" + PrizeText(Prize);
        if (Prize.type != "coins" && Prize.type != "cash")
        {
            PlayerData.Instance.UpdateDailySpinOwned(Prize.amount);
        }
        SoccerAnalyticsEvents.Instance.OnSpinAndWinPrize(!IsFreeWheel, Prize.type, Prize.amount);
        UIManager.Instance.BroadcastMessage("UpdateInterface", SendMessageOptions.DontRequireReceiver);
        Debug.Log("UIWheelPanel: the wheel stopped on section " + Section + ": " + PrizeText(Prize));
        SetSpinText();
        SetButtons(true);
    }

    /// <summary>The free or the gold wheel, its categories laid round its sections from the first section's random one.</summary>
    private void SetupWheel()
    {
        ConfigurationManager config = ConfigurationManager.Instance;
        IsFreeWheel = GameManager.FreeSpinAvailable;
        freeWheel.SetActive(IsFreeWheel);
        goldWheel.SetActive(!IsFreeWheel);
        int categories = (IsFreeWheel ? config.SpinPrizeFreeMaxCat : config.SpinPrizeMaxCat) + 1;
        int first = IsFreeWheel ? Random.Range(config.WheelItemOnFirstSectionFreeRandomMin, config.WheelItemOnFirstSectionFreeRandomMax + 1)
            : Random.Range(config.WheelItemOnFirstSectionRandomMin, config.WheelItemOnFirstSectionRandomMax + 1);
        sectionCategories = new int[sections.Count];
        for (int i = 0; i < sections.Count; i++)
        {
            sectionCategories[i] = categories > 0 ? (first + i) % categories : -1;
            SpinAndWinData.SpinPrize prize = PrizeOf(sectionCategories[i]);
            sections[i].text = prize != null ? PrizeText(prize) : string.Empty;
        }
        SetSpinText();
    }

    private void SetSpinText()
    {
        bool price = !GameManager.FreeSpinAvailable && PlayerData.Instance.GetDailySpinLeft() <= 0 && ConfigurationManager.Instance.ShowGoldSpinPrice();
        tfSpin.text = price ? LocalizationManager.Instance.GetLocaleString("spin_button_price").Replace("$", SoccerInApps.Instance.GetPriceString(SoccerInApps.Instance.GetSpinProductId()))
            : LocalizationManager.Instance.GetLocaleString("spin_title_button");
    }

    private SpinAndWinData.SpinPrize PrizeOf(int category)
    {
        List<SpinAndWinData.SpinPrize> prizes = IsFreeWheel ? ConfigurationManager.Instance.GetSpinPrizesFree() : ConfigurationManager.Instance.GetSpinPrizes();
        return prizes.Find(p => p.cat == category);
    }

    private static string PrizeText(SpinAndWinData.SpinPrize prize)
    {
        return prize.amount + " " + prize.type;
    }

    private void SetButtons(bool enabled)
    {
        ButtonsFrozen = !enabled;
        spinButton.interactable = enabled;
        closeButton.interactable = enabled;
    }
}
