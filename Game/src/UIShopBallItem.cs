/*
 * A deal cell stores its index, price, currency and the ball found by the product id. It mirrors
 * them into the name, amount, price, currency icon, sold-out overlay and button state. SetupDeal
 * runs UpdateDeal first, then optionally reloads the icon and plays the entrance animation; the
 * icon needs Ball, which is why UpdateDeal must come first. Buying checks whether the player can
 * afford the price in the deal's currency. If not, the shop scrolls to the matching currency area;
 * if so, the purchase request is sent by deal index.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A deal card of the shop: a ball (cards of it) at a price in coins or cash; buying sends the
/// deal card's purchase request; a sold-out card cannot be bought.
/// </summary>
public class UIShopBallItem : UIShopPurchaseItem
{
    public ParticleSystem starParticle;

    public Image icon;

    public Text tfName;

    public Text tfAmount;

    public Text tfPrice;

    public Image currencyIcon;

    public GameObject soldOut;

    public Button buyButton;

    public Animator anim;

    public int DealIdx { get; private set; }

    public bool CanBeBought { get; private set; }

    public int Price { get; private set; }

    public string Currency { get; private set; }

    public BallObj Ball { get; private set; }

    public void SetupDeal(int idx, ProductData data, bool canBeBought, int price, string currency, bool animate, bool updateIcon)
    {
        UpdateDeal(idx, data, canBeBought, price, currency);
        if (updateIcon)
        {
            UpdateIcon();
        }
        if (animate)
        {
            AnimateEntrance();
        }
    }

    public void UpdateDeal(int idx, ProductData data, bool canBeBought, int price, string currency)
    {
        DealIdx = idx;
        // Signal_OnBuyRelease refuses to act while this is null.
        currentData = data;
        CanBeBought = canBeBought;
        Price = price;
        Currency = currency;
        // A missing BallsManager or an unknown product leaves Ball null, so the name and icon keep
        // their previous content.
        Ball = Manager<BallsManager>.Get() != null ? Manager<BallsManager>.Get().GetBall(data.productId) : null;
        if (tfName != null && Ball != null)
        {
            tfName.text = Ball.BallData.BallName;
        }
        if (tfAmount != null)
        {
            tfAmount.text = "x" + data.amount;
        }
        if (tfPrice != null)
        {
            tfPrice.text = price.ToString();
        }
        if (currencyIcon != null && Manager<UIData>.Get() != null)
        {
            // Any currency string other than "cash" gets the soft currency icon.
            currencyIcon.sprite = currency == "cash" ? Manager<UIData>.Get().hardCurrencyBaseIcon : Manager<UIData>.Get().softCurrencyBaseIcon;
        }
        if (soldOut != null)
        {
            soldOut.SetActive(!canBeBought);
        }
        if (buyButton != null)
        {
            buyButton.interactable = canBeBought;
        }
    }

    public bool IsSameObj(BallObj ball)
    {
        // Matches by ID, so two BallObj instances with the same ID count as the same; null on
        // either side gives false.
        return Ball != null && ball != null && Ball.ID == ball.ID;
    }

    public void UpdateIcon()
    {
        if (icon == null || Ball == null)
        {
            return;
        }
        // The ball's Tag is used as the Resources path. A failed load keeps the current sprite.
        Sprite sprite = Resources.Load<Sprite>(Ball.BallData.Tag);
        if (sprite != null)
        {
            icon.sprite = sprite;
        }
    }

    public void AnimateEntrance()
    {
        if (anim != null)
        {
            // Starting at normalized time 0 replays the animation even while it is already
            // playing.
            anim.Play("Entrance", 0, 0f);
        }
    }

    public void Idle()
    {
        if (anim != null)
        {
            anim.Play("Idle", 0, 0f);
        }
    }

    public override void Signal_OnBuyRelease()
    {
        if (!CanBeBought || currentData == null)
        {
            return;
        }
        // Same rule as the icon: only "cash" maps to Cash, and everything else is Coins.
        CostData.CurrencyType type = Currency == "cash" ? CostData.CurrencyType.Cash : CostData.CurrencyType.Coins;
        if (!PlayerData.Instance.CanAfford(type, Price))
        {
            // Example: a 500-coin deal with 300 coins owned scrolls the shop to "Coins" over 0.3 s
            // instead of buying.
            UIRoot.Instance.ShopScrollerPage.shopScroller.AnimateTo(type == CostData.CurrencyType.Coins ? "Coins" : "Cash", 0.3f);
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        Manager<DealsManager>.Get().BuyDealCardRequest(DealIdx);
    }
}
