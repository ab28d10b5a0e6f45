/// <summary>
/// Where a notice's timing is anchored: at the event's start or end.
/// </summary>
public enum EventNoticeTimeAnchor
{
    AfterStart,
    BeforeEnd,
    AfterEnd
}
