/*
 * Holds one prize set with its tag and prize list, addressed by index. Out-of-range indexes are
 * ignored: SetPrizeCollected then does nothing and GetPrizeData returns null.
 */
using System.Collections.Generic;

public class LuckyShotPrize
{
    public enum PrizeTagType
    {
        DailyFree,
        PaidWithCash
    }

    public int prizeSetId;
    public PrizeTagType prizeTag;
    public List<PrizeData> prizes;

    public LuckyShotPrize(int prizeSetId, PrizeTagType prizeTag, List<PrizeData> prizes)
    {
        this.prizeSetId = prizeSetId;
        this.prizeTag = prizeTag;
        // A null list becomes an empty one, so the index checks never dereference null.
        this.prizes = prizes ?? new List<PrizeData>();
    }

    public void SetPrizeCollected(int index, bool collected)
    {
        if (index >= 0 && index < prizes.Count)
        {
            prizes[index].collected = collected;
        }
    }

    public PrizeData GetPrizeData(int index)
    {
        if (index >= 0 && index < prizes.Count)
        {
            return prizes[index];
        }
        return null;
    }
}
