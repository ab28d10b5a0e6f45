using System.Collections.Generic;

/// <summary>
/// The per-promotion flags the configuration adds to the promotion system's own data.
/// </summary>
public class PromoExtraData
{
    public class Info
    {
        public bool hasBubble;
        public bool blocksTierPromo;
        public bool isTimeframePromo;
        public bool isPomPromo;

        public Info(bool hasBubble, bool blocksTierPromo, bool isTimeframePromo, bool isPomPromo)
        {
            this.hasBubble = hasBubble;
            this.blocksTierPromo = blocksTierPromo;
            this.isTimeframePromo = isTimeframePromo;
            this.isPomPromo = isPomPromo;
        }
    }

    private Dictionary<string, Info> data = new Dictionary<string, Info>();

    public void Setup(Dictionary<string, Info> newData)
    {
        data = newData ?? new Dictionary<string, Info>();
    }

    public Info GetInfo(string promoId)
    {
        Info info;
        return promoId != null && data.TryGetValue(promoId, out info) ? info : null;
    }

    /// <summary>
    /// Promotions with no entry have a bubble.
    /// </summary>
    public bool HasBubble(string promoId)
    {
        Info info = GetInfo(promoId);
        return info == null || info.hasBubble;
    }

    /// <summary>
    /// Promotions with no entry block the tier promotion.
    /// </summary>
    public bool BlocksTierPromo(string promoId)
    {
        Info info = GetInfo(promoId);
        return info == null || info.blocksTierPromo;
    }

    public bool IsTimeframePromo(string promoId)
    {
        Info info = GetInfo(promoId);
        return info != null && info.isTimeframePromo;
    }

    public bool IsPomPromo(string promoId)
    {
        Info info = GetInfo(promoId);
        return info != null && info.isPomPromo;
    }
}
