/*
 * Plain data for one special event, covering names, assets, entry rules, notification timings and
 * its stages, with a lookup of a stage by id.
 */
using System;
using System.Collections.Generic;

public class SpecialEventDescription
{
    public int id;
    public string nameId;
    public string otherNameId;
    public string assetBundlePackageName;
    public string cupTypeName;
    public string cupVariantName;
    public int myCupItemId;
    public int numberOfLifes;
    public string ticketProductId;
    public int minEntryLevel;
    public string startPushTextId;
    public string endPushTextId;
    public string afterEndPushTextId;
    /// <summary>
    /// This date and startDate are nullable, so either may be absent.
    /// </summary>
    public DateTime? startNotifCustomDate;
    public string startNotifTime;
    public DateTime? startDate;
    public int hoursBeforeBotCanDisplayCup;
    public int startNotifMaxDelaySec;
    public int beforeEndNotifHours;
    public int beforeEndMaxPrevSecs;
    public int afterEndNotifHours;
    public int afterEndDelaySecs;
    public string customEventTag;
    public string customEventTagFallback;
    public string extraDataPackageName;
    public string customEventTitle;
    public string scoreboardId;
    public List<SpecialEventStageDescription> stages;
    public bool isEndless;
    public bool hasFixedLength;
    public int waitingResultsMinRandomTime;
    public int waitingResultsMaxRandomTime;
    public string enterPopupDescription;
    public string customEnterLabel;

    public SpecialEventStageDescription GetStageById(int stageId)
    {
        // A description with no stages list yields null for any id, not an exception.
        if (stages == null)
        {
            return null;
        }
        // Returns the first stage whose stageId matches, or null when none does; duplicate ids
        // resolve to the earliest.
        return stages.Find(s => s.stageId == stageId);
    }
}
