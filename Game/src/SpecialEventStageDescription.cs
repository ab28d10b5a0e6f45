using System;

/// <summary>
/// A stage of a special event as the configuration describes it; stages order by position.
/// </summary>
[Serializable]
public class SpecialEventStageDescription : IComparable<SpecialEventStageDescription>
{
    public int stageId;

    public int stagePosition;

    public SpecialEventCup cup = SpecialEventCup.None;

    public string prizeId;

    public string rewardId;

    public bool HasCup
    {
        get { return cup != SpecialEventCup.None; }
    }

    public int CompareTo(SpecialEventStageDescription other)
    {
        if (other == null)
        {
            return 1;
        }
        return stagePosition.CompareTo(other.stagePosition);
    }
}
