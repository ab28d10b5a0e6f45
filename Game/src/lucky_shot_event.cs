/// <summary>
/// Achievement event type: a lucky shot was played (its hit ring and prize in the data).
/// </summary>
public class lucky_shot_event
{
}
