/*
 * Shows one currency prize: Setup picks the hard or soft sprite and glow colours, sets the
 * starting quantity and caches the icon's Animation. While that animation plays, Update counts the
 * shown quantity down to zero, then shows the full prize quantity in the finished colour;
 * TogglePrizeRecivingAnim starts that sequence or jumps straight to its end.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UICurrencyItem : MonoBehaviour 
{
	public UnityEngine.UI.Image icon;
	public UnityEngine.UI.Text quantity;
	public UnityEngine.UI.Image glow;
    public UnityEngine.UI.Image spark;
    public GameObject shine;

    public Color glowColorSoft;
    public Color glowColorHard;

    public Color finishedAnimTextColor;

    public Sprite hardCurrency;
    public Sprite softCurrency;

    [HideInInspector]
    public PlayerData.CurrencyPrize currency;

    private int currentQuantity;

    private Animation anim;

    private float timePassed;
    

    /// <summary>
    /// Must run before the first Update, which reads anim, assigned only here.
    /// </summary>
    public void Setup(PlayerData.CurrencyPrize prize)
    {
        currency = prize;

        if (currency.isHardCurrency)
        {
            icon.sprite = hardCurrency;
            glow.color = glowColorHard;
            spark.color = glowColorHard;
        }
        else
        {
            icon.sprite = softCurrency;
            glow.color = glowColorSoft;
            spark.color = glowColorSoft;
        }

        currentQuantity = currency.quantity;
        quantity.text = currentQuantity.ToString();

        anim = icon.GetComponent<Animation>();

        timePassed = 0f;
    }

	/// <summary>
	/// Soft prizes keep a fraction of 1 - deltaTime * 3 per frame, truncated to int: 100 at 0.016
	/// seconds becomes 95, and 1 becomes 0, so the count reaches zero. Hard prizes lose one every
	/// 0.05 seconds, or 0.15 for prizes of 5 or less.
	/// </summary>
	void Update()
    {
        if (anim.isPlaying)
        {
            if (!currency.isHardCurrency)
                currentQuantity = (int)Mathf.Lerp(currentQuantity, 0, Time.deltaTime * 3f);
            else
            {
                timePassed += Time.deltaTime;
                float timeToChange = 0.05f;

                if (currency.quantity <= 5)
                    timeToChange = 0.15f;

                if (timePassed >= timeToChange)
                {
                    timePassed = 0f;
                    currentQuantity--;
                }
            }

            if (currentQuantity > 0)
                quantity.text = currentQuantity.ToString();

            // The colour check makes this final write happen once.
            if (currentQuantity <= 0 && quantity.color != finishedAnimTextColor)
            {
                quantity.text = currency.quantity.ToString();
                quantity.color = finishedAnimTextColor;
                quantity.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            }
        }
	}

    /// <summary>
    /// Stops and resets the icon animation before either branch.
    /// </summary>
    public void TogglePrizeRecivingAnim(bool value)
    {
        Animation a = icon.GetComponent<Animation>();
        a.Stop();
        GameUtils.Reset(a);

        if (value)
        {
            a.Play();
        }
        else
        {
            quantity.color = finishedAnimTextColor;
            quantity.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            glow.gameObject.SetActive(false);
            shine.gameObject.SetActive(false);
            quantity.text = currency.quantity + string.Empty;
        }
    }
}
