/// <summary>
/// Plain data for one event notice: ids, text keys, timing anchor, level range and pages.
/// </summary>
public class EventNoticeData
{
    public int eventId;
    public int id;
    public string descriptionId;
    public string titleId;
    public float timeQuantity;
    public EventNoticeTimeAnchor timeAnchor;
    public int minLevel;
    public int maxLevel;
    public string[] pages;
}
