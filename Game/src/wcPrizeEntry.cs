/*
 * Pooled list row for a prize table. SetValues unboxes a wcPrizeEntryData, fills in the rank and
 * both prize texts, picks a cash or coin icon for each column and records the row's index.
 */
using UnityEngine;
using UnityEngine.UI;

public class wcPrizeEntry : PoolingSliderEntry {

    public struct wcPrizeEntryData
    {
        public string rank;
        public string top100;
        public string others;
        public bool isTop100Cash;
        public bool isOthersCash;

        public wcPrizeEntryData(string rank, string top100, string others, bool isTop100Cash, bool isOthersCash)
        {
            this.rank = rank;
            this.top100 = top100;
            this.others = others;
            this.isTop100Cash = isTop100Cash;
            this.isOthersCash = isOthersCash;
        }
    }

    [SerializeField]
    private Text rank;
    [SerializeField]
    private Text top100;
    [SerializeField]
    private Text others;
    [SerializeField]
    private Image top100Icon;
    [SerializeField]
    private Image othersIcon;
    public Sprite cashSprite;
    public Sprite coinSprite;

    public override void SetValues(object obj, int index)
    {
        // The argument must be a boxed wcPrizeEntryData; any other type throws
        // InvalidCastException.
        wcPrizeEntryData data = (wcPrizeEntryData)obj;
        // The rank gets a leading "#", so "3" shows as "#3".
        rank.text = "#" + data.rank;
        top100.text = data.top100;
        others.text = data.others;

        if (data.isTop100Cash)
            top100Icon.sprite = cashSprite;
        else
            top100Icon.sprite = coinSprite;

        if (data.isOthersCash)
            othersIcon.sprite = cashSprite;
        else
            othersIcon.sprite = coinSprite;

        // Stores the position the caller passed in, so the pooled row knows which data item it
        // currently shows.
        Index = index;
    }
}
